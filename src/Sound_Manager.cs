using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sound effects, apart from the music (Music_Player). Init runs once per process.
/// </summary>
public static class Sound_Manager {

    private static AudioSource audioSource;
    private static Dictionary<Sound, AudioClip> clips;
    private static bool soundsEnabled = true;

    public static void Init() {
        GameObject soundGO = new GameObject();
        soundGO.name = "Sound_Manager";
        soundGO.AddComponent<Dont_Destroy_On_Load>();
        audioSource = soundGO.AddComponent<AudioSource>();

        clips = new Dictionary<Sound, AudioClip>();
        foreach (Sound sound in System.Enum.GetValues(typeof(Sound))) {
            clips[sound] = (AudioClip)Resource_Loader.Load("Sounds/" + sound);
        }
    }

    /// <summary>
    /// The source is 2D, so the position does not change how a sound is heard. The volume is read
    /// from Options at each call, so a changed setting applies at once.
    /// </summary>
    public static void PlaySound(Sound sound, Vector3 position) {
        if (!soundsEnabled) return;
        audioSource.PlayOneShot(clips[sound], Options.GetAudio(Options.AudioType.Sound));
    }

    public static void DisableAllSounds() {
        soundsEnabled = false;
    }

    public static void EnableAllSounds() {
        soundsEnabled = true;
    }
}

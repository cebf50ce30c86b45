/*
 * Plays a fixed playlist of six music clips one after another on an AudioSource added at start,
 * looping back to the first. A coroutine waits out each clip's length in real time, without
 * counting paused time, then starts the next clip and a new wait. The static methods act on the
 * single instance set in Start, so they need Start to have run; only Resume checks for that.
 */
using UnityEngine;
using System.Collections;
using myNameSpace;

public class Music_Player : MonoBehaviour
{
	private static Music_Player instance;

	private AudioClip[] musicList;
	private AudioSource aSource;
	private AudioClip clip;
	private IEnumerator coroutine;
	private bool paused;

	private void Start()
	{
		instance = this;
		musicList = new AudioClip[]{
			(AudioClip)Resource_Loader.Load("Music/progress"),
			(AudioClip)Resource_Loader.Load("Music/sunshine"),
			(AudioClip)Resource_Loader.Load("Music/lifesFantastic"),
			(AudioClip)Resource_Loader.Load("Music/technology"),
			(AudioClip)Resource_Loader.Load("Music/positive"),
			(AudioClip)Resource_Loader.Load("Music/lightHeartedMelody")
		};
		aSource = gameObject.AddComponent<AudioSource>();
		transform.position = Vector3.zero;
		clip = musicList[0];
		aSource.clip = clip;
		aSource.priority = 255;
		aSource.panLevel = 0.5f;
		aSource.volume = 1f;
		aSource.loop = false;
		aSource.Play();
		// Replaces the volume of 1 set above with the player's music setting.
		RefreshVolume();
		// The coroutine is kept so SkipSong and Stop can cancel the pending switch.
		coroutine = NextSong(clip.length);
		StartCoroutine(coroutine);
	}

	public Music_Player()
	{
	}

	private void NextSong()
	{
		// Moves to the clip after the current one and wraps around; with six clips, index 5 goes
		// to 0.
		int nextIndex = (System.Array.IndexOf<AudioClip>(musicList, clip) + 1) % musicList.Length;
		clip = musicList[nextIndex];
		aSource.clip = clip;
		aSource.Play();
		coroutine = NextSong(clip.length);
		StartCoroutine(coroutine);
	}

	private IEnumerator NextSong(float time)
	{
		yield return StartCoroutine(WaitForRealSeconds(time));
		NextSong();
	}

	private IEnumerator WaitForRealSeconds(float time)
	{
		// Real time is used so the playlist keeps pace regardless of Time.timeScale.
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + time)
		{
			if (paused) {
				// Pushing the deadline back by each paused frame keeps a paused clip from being
				// cut off when it resumes.
				time += Time.unscaledDeltaTime;
			}
			yield return null;
		}
	}

	public static void RefreshVolume()
	{
		instance.aSource.volume = Options.GetAudio(Options.AudioType.Music);
	}

	public static void SkipSong()
	{
		instance.StopCoroutine(instance.coroutine);
		instance.aSource.Stop();
		instance.NextSong();
	}

	public static void Stop()
	{
		instance.StopCoroutine(instance.coroutine);
		instance.aSource.Stop();
	}

	public static void ResumeStopped()
	{
		// Plays the clip after the one that was stopped, not the stopped one again.
		instance.NextSong();
	}

	public static void Pause()
	{
		instance.paused = true;
		instance.aSource.Pause();
	}

	public static void Resume()
	{
		if (instance == null) { return; }    //in case Start() hasn't been called yet
		if (instance.paused) {
			instance.paused = false;
			instance.aSource.Play();
		}
	}
}

/*
 * On Awake, looks for a file named reset or reset.txt in the data folder, deletes it and forces
 * 1024x768 windowed, saving this to PlayerPrefs and Options.
 */
using System.IO;
using UnityEngine;

public class CheckVideoReset : MonoBehaviour {
    private void Awake() {
        string[] possibleReset = new string[] {
            "reset",
            "reset.txt"
        };
        foreach (string str in possibleReset) {
            if (File.Exists(Application.dataPath + "/" + str)) {
                File.Delete(Application.dataPath + "/" + str);
                PlayerPrefs.SetInt("ResolutionWidth", 1024);
                PlayerPrefs.SetInt("ResolutionHeight", 768);
                Options.SetBool("Fullscreen", false);
                Screen.SetResolution(1024, 768, false);
                // Only the first match is handled; a second file stays until the next launch.
                break;
            }
        }
    }
}

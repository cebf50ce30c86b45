/*
 * Loads a level via the LoadingScreen scene. Load stores the target name and optional callback
 * statically; Loader's Start in that scene opens the target; LevelLoaded, called from
 * Loader_Callback, runs the callback once and then clears it.
 */
using UnityEngine;

public class Loader : MonoBehaviour {

	public delegate void LoadDelegate(string level);

	public static string loadLevel;
	public static LoadDelegate loadDelegate;

	void Start () {
		Application.LoadLevel (loadLevel);
	}

	public static void Load (string level) {
		Load (level, null);
	}

	public static void Load (string level, LoadDelegate _loadDelegate) {
		loadLevel = level;
		loadDelegate = _loadDelegate;
        Application.LoadLevel("LoadingScreen");
	}

	public static void LevelLoaded () {
		if (loadDelegate != null) {
			loadDelegate (loadLevel);
			loadDelegate = null;
		}
	}
}

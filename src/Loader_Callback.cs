using UnityEngine;

public class Loader_Callback : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Placed in the target scene so that the callback passed to Loader.Load runs once that
		// scene has started.
		Loader.LevelLoaded();
	}
}

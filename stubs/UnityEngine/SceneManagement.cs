// Stand-in for the Unity engine: scenes. The scenes are not written; the host registers a builder
// for each name (stand-in-only RegisterScene), and a load runs it at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        // Every root object, those kept by DontDestroyOnLoad too.
        public GameObject[] GetRootGameObjects()
        {
            return EngineLoop.Live().FindAll(go => go.transform.parent == null).ToArray();
        }
    }

    public static class SceneManager
    {
        internal static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string activeScene = "";

        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        // Destroys every root object not kept by DontDestroyOnLoad, then runs the builder.
        public static void LoadScene(string sceneName)
        {
            if (builders.ContainsKey(sceneName)) EngineLoop.pendingScene = sceneName;
            else Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
        }

        public static Scene GetActiveScene() { return new Scene { name = activeScene }; }
    }
}

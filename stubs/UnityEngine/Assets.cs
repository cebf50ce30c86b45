// Stand-in for the Unity engine: Resources, Application, PlayerPrefs, Debug, TextAsset and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Loads the files under Application.dataPath + "/Resources/" by path without extension.
    public static class Resources
    {
        internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load<Object>(path); }

        public static T Load<T>(string path) where T : Object
        {
            string full = Path.Combine(Application.dataPath, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Sorted(Directory.GetFiles(dir, Path.GetFileName(full) + ".*")))
            {
                T asset = Asset(file, typeof(T)) as T;
                if (asset != null) return asset;
            }
            return null;
        }

        public static Object[] LoadAll(string path) { return LoadAll<Object>(path); }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            string dir = Path.Combine(Application.dataPath, "Resources", path);
            if (Directory.Exists(dir))
                foreach (string file in Sorted(Directory.GetFiles(dir, "*", SearchOption.AllDirectories)))
                {
                    T asset = Asset(file, typeof(T)) as T;
                    if (asset != null) list.Add(asset);
                }
            return list.ToArray();
        }

        static string[] Sorted(string[] files)
        {
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        // One asset per file and type: .txt/.bytes/.fnt a TextAsset, .png a Texture2D (or a Sprite when
        // a Sprite is asked for), .prefab a blank GameObject, .mat a Material, .ogg/.wav an AudioClip.
        static Object Asset(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            bool sprite = type == typeof(Sprite) && ext == ".png";
            string key = file + (sprite ? ":sprite" : "");
            Object asset;
            if (cache.TryGetValue(key, out asset)) return asset;
            string name = Path.GetFileNameWithoutExtension(file);
            switch (ext)
            {
                case ".txt": case ".bytes": case ".fnt": asset = new TextAsset(File.ReadAllText(file)); break;
                case ".png":
                    Texture2D tex = new Texture2D(2, 2);
                    tex.LoadImage(File.ReadAllBytes(file));
                    tex.name = name;
                    asset = sprite ? Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : (Object)tex;
                    break;
                case ".prefab": asset = new GameObject(name, false, true); break;
                // Material and sound files are not read, so materials and clips come out blank,
                // unlike Unity, which loads their stored settings and samples.
                case ".mat": asset = new Material(); break;
                case ".ogg": case ".wav": asset = new AudioClip(); break;
                default: return null;
            }
            asset.name = name;
            cache[key] = asset;
            return asset;
        }
    }

    public class TextAsset : Object
    {
        readonly string text_;

        internal TextAsset(string text) { text_ = text; }

        public string text { get { return text_; } }
    }

    public enum RuntimePlatform { LinuxPlayer = 13 }

    public static class Application
    {
        // Stand-in-only: set by Quit.
        public static bool quitRequested;

        /// <summary>
        /// Settable here, and it defaults to an Assets folder under the working directory; in
        /// Unity, dataPath is read-only and set by the player.
        /// </summary>
        public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        /// <summary>
        /// Always the Linux player, whatever machine runs this, unlike Unity, which reports the
        /// platform it runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string loadedLevelName { get { return SceneManager.activeScene; } }

        public static void LoadLevel(string name) { SceneManager.LoadScene(name); }

        /// <summary>
        /// Unlike Unity's player, this does not end the process; it only sets quitRequested and
        /// logs a line.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("Application.Quit");
        }

        /// <summary>
        /// Only logs the address; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static string GetString(string key, string defaultValue) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void Save() { }
        internal static void DeleteAll() { values.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message ?? "Null"); }
        public static void LogWarning(object message) { Console.Error.WriteLine(message ?? "Null"); }
        public static void LogError(object message) { Console.Error.WriteLine(message ?? "Null"); }
        public static void LogError(object message, Object context) { LogError(message); }
    }

    // There is no network here: every request ends at once with an error.
    public sealed class WWW
    {
        public WWW(string url) { }

        public string error { get { return "no network"; } }
        public string text { get { return ""; } }

        public void LoadImageIntoTexture(Texture2D tex) { }
    }
}

/*
 * Caches Resources.Load results by path in one shared dictionary, so each path reaches
 * Resources.Load once; the overloads differ only in how the cached object is returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Resource_Loader {
	
    public static Dictionary<string, object> loaded = new Dictionary<string, object>();

    public static T Load<T>(string what) {
        if (!loaded.ContainsKey(what)) {
            loaded[what] = Resources.Load(what);
        }

        // A missing asset is cached as null, and null fails the type test, so the method logs a
        // warning and returns default(T).
        if (loaded[what] is T) {
            return (T)loaded[what];
        }
        Debug.LogWarning("Invalid Type: " + typeof(T) + "; " + what);
        return default(T);
    }

    public static object Load(string what) {
        if (!loaded.ContainsKey(what)) {
            loaded[what] = Resources.Load(what);
        }

        return loaded[what];
    }
    public static Transform Load(string what, Transform _null) {
        if (!loaded.ContainsKey(what)) {
            loaded[what] = Resources.Load(what);
        }

        return ((GameObject) loaded[what]).transform;
    }
}

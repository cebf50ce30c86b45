using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Calls callback every frame until it returns true. Pausing skips the calls but keeps the object
/// and its list entry.
/// </summary>
public class FunctionUpdater : MonoBehaviour {
    // Callback delegate definition
    public delegate bool Callback();
    
    // Generic list - This will store all Functions created
    public static List<FunctionUpdater> FuncList = new List<FunctionUpdater>();
    
    private string name;
    private bool active;
    public Callback callback;

    // New func
    public static FunctionUpdater NewFunc(Callback callback, string _name = "") {
        GameObject gameObject = new GameObject();
        gameObject.name = "FunctionUpdater Object";

        FunctionUpdater funcUpdater = gameObject.AddComponent<FunctionUpdater>();
        funcUpdater.setFunc(callback, _name);

        // Add this To list
        FuncList.Add(funcUpdater);
        // Returned so the caller can pause, resume or destroy this instance directly instead of
        // going by name.
        return funcUpdater;
    }

    // Removes func in list - Will be used in case it didnt destroy itself
    public static void RemoveFunc(FunctionUpdater funcUpdater) {
        FuncList.Remove(funcUpdater);
    }

    // Removes func and destroys object
    public static void DestroyFunc(FunctionUpdater funcUpdater) {
        // Accepts null, so callers can pass a handle that was never assigned.
        if (funcUpdater != null) {
            funcUpdater.destroySelf();
        }
    }

    // Stops the first func with this name
    public static void StopFunc(string _name) {
        for (int i = 0; i < FuncList.Count; i++) {
            if (FuncList[i].name == _name) {
                FuncList[i].destroySelf();
                return;
            }
        }
    }

    // Local method
    public void setFunc(Callback _callback, string _name) {
        callback = _callback;
        name = _name;
        active = true;
    }

    /// <summary>
    /// A paused func stays in FuncList and can still be stopped by name.
    /// </summary>
    public void PauseFunc() {
        active = false;
    }

    public void ResumeFunc() {
        active = true;
    }

    void Update() {
        if (!active) return;

        if (callback()) {
            // *** VERY IMPORTANT - This will clear the Func Object when finished!
            destroySelf();
        }
    }

    // Keeps the list free of entries whose object was destroyed elsewhere
    void OnDestroy() {
        RemoveFunc(this);
    }

    // Destroy this Func
    public void destroySelf() {
        RemoveFunc(this);
        if (gameObject != null) {
            Destroy(gameObject);
        }
    }
}

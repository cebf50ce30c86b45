using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One-shot timer that calls callback once after the given unscaled seconds, then destroys its own
/// GameObject.
/// </summary>
public class FunctionTimer : MonoBehaviour {
    // Callback delegate definition
    public delegate void Callback();
    
    // Generic list - This will store all timers created
    public static List<FunctionTimer> TimerList = new List<FunctionTimer>();
    
    private float timer;
    private string name;
    private bool active;
    public Callback callback;

    public static void NewTimer(Callback callback, float _timer) {
        // All unnamed timers share the empty name, so StopTimer with an empty name stops the
        // oldest of them.
        NewTimer(callback, _timer, string.Empty);
    }
    
    // New timer
    public static void NewTimer(Callback callback, float _timer, string _name) {
        GameObject gameObject = new GameObject();
        gameObject.name = "FunctionTimer Object";

        FunctionTimer funcTimer = gameObject.AddComponent<FunctionTimer>();
        funcTimer.setTimer(callback, _timer, _name);

        // Add this timer to list
        TimerList.Add(funcTimer);
    }

    // Removes timer from list
    public static void RemoveTimer(FunctionTimer funcTimer) {
        TimerList.Remove(funcTimer);
    }

    // Stops the first timer with this name
    public static void StopTimer(string _name) {
        for (int i = 0; i < TimerList.Count; i++) {
            if (TimerList[i].name == _name) {
                TimerList[i].destroySelf();
                return;
            }
        }
    }

    // Local method
    public void setTimer(Callback _callback, float _timer, string _name) {
        callback = _callback;
        timer = _timer;
        name = _name;
        active = true;
    }

    void Update() {
        if (!active) return;

        // Decrease timer with time interval since last cycle
        timer -= Time.unscaledDeltaTime;

        // A zero or negative delay fires on the first Update, not inside NewTimer.
        if (timer <= 0) {
            callback();

            // *** VERY IMPORTANT - This will clear the Timer Object when finished!
            destroySelf();
        }
    }

    // Destroy this timer
    public void destroySelf() {
        // Removing from the list first keeps StopTimer from finding this timer while Destroy is
        // still pending until the end of the frame.
        RemoveTimer(this);
        Destroy(gameObject);
    }
}

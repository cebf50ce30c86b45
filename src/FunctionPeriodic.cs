using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Calls callback every interval of unscaled seconds until destroyFunc returns true. Each timer
/// lives on its own GameObject.
/// </summary>
public class FunctionPeriodic : MonoBehaviour {
    // Callback delegate definition
    public delegate void Callback();
    public delegate bool DelDestroy();

    // Generic list - This will store all timers created
    public static List<FunctionPeriodic> TimerList = new List<FunctionPeriodic>();
    
    private float timer;
    private float baseTimer;
    private string name;
    private bool active;
    public Callback callback;
    public DelDestroy destroyFunc;

    public static void NewFunc(Callback callback, DelDestroy destroyFunc, float _timer) {
        // Unnamed timers all share the empty name, so StopTimer with an empty name stops the
        // oldest of them.
        NewFunc(callback, destroyFunc, _timer, string.Empty);
    }
    
    // New timer
    public static void NewFunc(Callback callback, DelDestroy destroyFunc, float _timer, string _name) {
        GameObject gameObject = new GameObject();
        gameObject.name = "FunctionPeriodic Object";

        FunctionPeriodic funcTimer = gameObject.AddComponent<FunctionPeriodic>();
        funcTimer.setTimer(callback, destroyFunc, _timer, _name);

        // Add this timer to list
        TimerList.Add(funcTimer);
    }

    // Removes timer from list
    public static void RemoveTimer(FunctionPeriodic funcTimer) {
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
    public void setTimer(Callback _callback, DelDestroy _destroyFunc, float _timer, string _name) {
        callback = _callback;
        destroyFunc = _destroyFunc;
        baseTimer = _timer;
        // The first call comes after one full interval, not at creation.
        timer = baseTimer;
        name = _name;
        active = true;
    }

    void Update() {
        if (!active) return;

        // Decrease timer with time interval since last cycle
        timer -= Time.unscaledDeltaTime;

        if (timer <= 0) {
            callback();
            // destroyFunc is checked after the call, so callback always runs at least once. Adding
            // the interval keeps the overshoot: a 1s timer that is 0.2s late next fires 0.8s
            // later. It fires at most once per frame.
            if (destroyFunc()) {
                // *** VERY IMPORTANT - This will clear the Timer Object when finished!
                destroySelf();
            }
            else
                timer += baseTimer;
        }
    }

    // Destroy this timer
    public void destroySelf() {
        RemoveTimer(this);
        Destroy(gameObject);
    }
}

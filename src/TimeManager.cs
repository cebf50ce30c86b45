/*
 * Measures real time between TimeManager_Updater frames and runs one optional per-frame callback.
 * getDeltaTimeUnpaused gives a frame delta that keeps advancing while the game is paused.
 */
using UnityEngine;

public static class TimeManager {
  public static float lastTime = 0;
  public static float lastDelta;
  public static MyUtils.DelVoid updateFunc;


  public static void Init_Static() {
    updateFunc = null;
  }

  public static void Update() {
    // Uses realtimeSinceStartup, so the delta ignores timeScale.
    lastDelta = Time.realtimeSinceStartup - lastTime;
    lastTime = Time.realtimeSinceStartup;
    if (updateFunc != null) {
      updateFunc();
    }
  }

  public static float getDeltaTimeUnpaused() {
    if (Time.timeScale == 0) {
      return Time.unscaledDeltaTime;
    } else {
      // Caps the delta at 1/20 s; for example, a 0.2 s hitch returns 0.05.
      if (lastDelta > 1f / 20) {
        return 1f / 20;
      } else {
        return lastDelta;
      }
    }
  }
}

/*
 * Each frame, runs any queued main-thread delegate once and then advances TimeManager.
 */
using UnityEngine;
public class TimeManager_Updater : MonoBehaviour {
  public static MyUtils.DelVoid mainThreadCaller;
  void Update() {
    if (mainThreadCaller != null) {
      MyUtils.DelVoid tmpMainThreadCaller = mainThreadCaller;
      // Cleared before the call, so a delegate that queues another runs it on the next frame.
      mainThreadCaller = null;
      tmpMainThreadCaller();
    }
    TimeManager.Update();
  }
}

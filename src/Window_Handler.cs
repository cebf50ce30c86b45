using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Window order on the game canvas, which it sits on. The last child of a parent is drawn in front.
/// </summary>
public class Window_Handler : MonoBehaviour {

    /// <summary>
    /// The game canvas, which UICanvas keeps windows inside. Set in Awake.
    /// </summary>
    public static RectTransform canvasRect;

    private void Awake() {
        canvasRect = (RectTransform)transform;
    }

    public static void SendToTop(Transform window) {
        window.SetAsLastSibling();
    }

    /// <summary>
    /// Puts to sleep, or wakes, the building of the front-most crafter, lab or waste disposal
    /// window, and redraws that window. Waking can be refused (workers, reputation).
    /// </summary>
    public static void KeySleep() {
        List<Transform> windows = new List<Transform>();
        foreach (Transform window in canvasRect) { windows.Add(window); }
        for (int i = windows.Count - 1; i >= 0; i--) {
            // TryGetComponent, as GetComponent would add the window type where it is missing.
            if (windows[i].TryGetComponent(out Window_Crafter crafter)) { ToggleSleep(crafter.building); crafter.Refresh(); return; }
            if (windows[i].TryGetComponent(out Window_Lab lab)) { ToggleSleep(lab.building); lab.Refresh(); return; }
            if (windows[i].TryGetComponent(out Window_WasteDisposal disposal)) { ToggleSleep(disposal.building); disposal.Refresh(); return; }
        }
    }

    private static void ToggleSleep(Building building) {
        if (building.IsSleeping()) { building.TryWake(); }
        else { building.Sleep(); }
    }
}

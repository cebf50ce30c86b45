using UnityEngine;

/// <summary>
/// Warning text at the mouse that hides itself after the given seconds. One shared object on the
/// game canvas.
/// </summary>
public class Tooltip_UI_Warning : MonoBehaviour {

    private static Tooltip_UI_Warning instance;

    private float hideTimer;

    private void Awake() {
        instance = this;
        gameObject.SetActive(false);
    }

    private void Update() {
        Tooltip_UI.FollowMouse(transform, Vector3.zero);
        // Unscaled, so a warning also goes away while the game is paused.
        hideTimer -= Time.unscaledDeltaTime;
        if (hideTimer <= 0f) gameObject.SetActive(false);
    }

    /// <summary>
    /// A new warning replaces the one showing and restarts the time.
    /// </summary>
    public static void ShowWarning(string text, float seconds) {
        instance.hideTimer = seconds;
        Tooltip_UI.Show(instance.transform, text, Vector3.zero);
    }
}

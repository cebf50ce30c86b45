using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scales the canvas it sits on by Options.UIScaling: 0 ("Auto") fits 1080 rows of UI to the
/// screen height, 1 to 10 give 0.6 to 1.5.
/// </summary>
public class UIScaler : MonoBehaviour {

    private static List<UIScaler> instanceList = new List<UIScaler>();

    private void Awake() {
        instanceList.Add(this);
        Apply();
    }

    private void OnDestroy() {
        instanceList.Remove(this);
    }

    public static void RefreshScaling() {
        foreach (UIScaler scaler in instanceList) { scaler.Apply(); }
    }

    private void Apply() {
        float scale = Options.UIScaling == 0 ? Screen.height / 1080f : 0.5f + Options.UIScaling * 0.1f;
        RectTransform canvas = (RectTransform)transform;
        canvas.localScale = new Vector3(scale, scale, 1);
        // The canvas still covers the screen, so its rect is the screen size in scaled units.
        canvas.sizeDelta = new Vector2(Screen.width / scale, Screen.height / scale);
    }
}

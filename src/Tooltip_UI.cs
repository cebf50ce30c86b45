using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text tooltip shown while the mouse is over a Button_UI. One shared object on the game canvas;
/// the route-drag hint beside it, "Tooltip_UI_DragRoute", is a second Tooltip_UI that GameHandler
/// drives through the instance calls. The static helpers at the end serve every Tooltip_* class.
/// </summary>
public class Tooltip_UI : MonoBehaviour {

    public delegate string GetTooltipStringFunc();

    private static Tooltip_UI instance;

    private void Awake() {
        // Both tooltips carry this class; the shared one is added to the canvas first.
        if (instance == null) instance = this;
        HideTip_Instance();
    }

    private void Update() {
        FollowMouse(transform, Vector3.zero);
    }

    public void ShowTip_Instance(string text) {
        Show(transform, text, Vector3.zero);
    }

    public void HideTip_Instance() {
        gameObject.SetActive(false);
    }

    public static void AddTip(Button_UI button, string text) {
        AddTip(button.transform, text);
    }

    public static void AddTip(Transform target, string text) {
        AddHover(target, () => instance.ShowTip_Instance(text), HideTip);
    }

    /// <summary>
    /// The text is asked for each time the tip shows, so it is current.
    /// </summary>
    public static void AddTip(Transform target, GetTooltipStringFunc getText) {
        AddHover(target, () => instance.ShowTip_Instance(getText()), HideTip);
    }

    public static void HideTip() {
        instance.HideTip_Instance();
    }

    public static Transform GetTransformParent() {
        return instance.transform.parent;
    }

    /// <summary>
    /// Runs show and hide as the mouse enters and leaves target, through its Button_UI (added where
    /// missing). A later tooltip on the same target replaces this one.
    /// </summary>
    public static void AddHover(Transform target, MyUtils.DelVoid show, MyUtils.DelVoid hide) {
        Button_UI button = target.GetComponent<Button_UI>();
        if (button == null) button = target.gameObject.AddComponent<Button_UI>();
        button.MouseOverOnceTooltipFunc = show;
        button.MouseOutOnceTooltipFunc = hide;
    }

    /// <summary>
    /// Activates a tooltip object, writes text into its "Text" child and puts it at the mouse.
    /// </summary>
    public static void Show(Transform tooltip, string text, Vector3 offset) {
        tooltip.gameObject.SetActive(true);
        tooltip.Find("Text").GetComponent<Text>().text = text;
        FollowMouse(tooltip, offset);
    }

    public static void FollowMouse(Transform tooltip, Vector3 offset) {
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(tooltip.parent.GetComponent<RectTransform>(), Input.mousePosition, UICanvas.uiCanvas.worldCamera, out localPoint);
        tooltip.GetComponent<RectTransform>().anchoredPosition = localPoint + (Vector2)offset;
    }

    /// <summary>
    /// Joins the non-empty parts into lines.
    /// </summary>
    public static string JoinLines(params string[] parts) {
        List<string> lines = new List<string>();
        foreach (string part in parts) {
            if (!string.IsNullOrEmpty(part)) lines.Add(part);
        }
        return string.Join("\n", lines.ToArray());
    }
}

using UnityEngine;

/// <summary>
/// Button for a world sprite with a collider, driven by the OnMouse messages.
/// </summary>
public class Button_Sprite : MonoBehaviour {

    public MyUtils.DelVoid ClickFunc;
    public MyUtils.DelVoid MouseOverOnceFunc;
    public MyUtils.DelVoid MouseOutOnceFunc;
    /// <summary>
    /// A click also runs MouseOutOnceFunc, for sprites whose click ends what the hover showed.
    /// </summary>
    public bool triggerMouseOutFuncOnClick;

    private void OnMouseEnter() {
        if (MouseOverOnceFunc != null) MouseOverOnceFunc();
    }

    private void OnMouseExit() {
        if (MouseOutOnceFunc != null) MouseOutOnceFunc();
    }

    /// <summary>
    /// Unity sends the OnMouse messages through any UI in front of the sprite, so a click over UI
    /// is dropped here.
    /// </summary>
    private void OnMouseUpAsButton() {
        if (UICanvas.IsPointerOverGameObject()) return;
        if (ClickFunc != null) ClickFunc();
        if (triggerMouseOutFuncOnClick) OnMouseExit();
    }
}

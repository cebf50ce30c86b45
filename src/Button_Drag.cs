using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A window's drag handle, at "Title/DragArea": while the pointer is held down on it, the window
/// follows the mouse.
/// </summary>
public class Button_Drag : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public MyUtils.DelVoid MouseDownOnceFunc;
    /// <summary>
    /// The canvas whose camera converts the mouse position. Left null (Misc_PickOption), the canvas
    /// is taken as a screen overlay.
    /// </summary>
    public Canvas myCanvas;

    private bool dragging;
    private Vector2 lastMousePoint;

    public void OnPointerDown(PointerEventData eventData) {
        dragging = true;
        lastMousePoint = GetMousePoint();
        if (MouseDownOnceFunc != null) MouseDownOnceFunc();
    }

    public void OnPointerUp(PointerEventData eventData) {
        dragging = false;
    }

    private void Update() {
        if (!dragging) return;
        Vector2 mousePoint = GetMousePoint();
        GetWindow().anchoredPosition += mousePoint - lastMousePoint;
        lastMousePoint = mousePoint;
    }

    private RectTransform GetWindow() {
        return transform.parent.parent.GetComponent<RectTransform>();
    }

    /// <summary>
    /// The mouse in the coordinates of the window's parent, where its anchoredPosition lives.
    /// </summary>
    private Vector2 GetMousePoint() {
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(GetWindow().parent.GetComponent<RectTransform>(), Input.mousePosition, myCanvas != null ? myCanvas.worldCamera : null, out localPoint);
        return localPoint;
    }
}

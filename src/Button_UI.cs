using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// uGUI button driven by the event system: ClickFunc on click, the once-funcs on pointer enter and
/// exit.
/// </summary>
public class Button_UI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {

    public MyUtils.DelVoid ClickFunc;
    public MyUtils.DelVoid MouseOverOnceFunc;
    public MyUtils.DelVoid MouseOutOnceFunc;
    /// <summary>
    /// Set only by the Tooltip_* classes. A window that adds its tooltips again on every refresh
    /// replaces the old one, and callers that assign the funcs above keep the tooltip.
    /// </summary>
    public MyUtils.DelVoid MouseOverOnceTooltipFunc;
    public MyUtils.DelVoid MouseOutOnceTooltipFunc;

    public void OnPointerEnter(PointerEventData eventData) {
        if (MouseOverOnceFunc != null) MouseOverOnceFunc();
        if (MouseOverOnceTooltipFunc != null) MouseOverOnceTooltipFunc();
    }

    public void OnPointerExit(PointerEventData eventData) {
        Manual_OnPointerExit();
    }

    /// <summary>
    /// The exit logic, for a button about to be destroyed under the pointer, which gets no exit event.
    /// </summary>
    public void Manual_OnPointerExit() {
        if (MouseOutOnceFunc != null) MouseOutOnceFunc();
        if (MouseOutOnceTooltipFunc != null) MouseOutOnceTooltipFunc();
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (ClickFunc != null) ClickFunc();
    }
}

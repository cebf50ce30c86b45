using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On/off button. A click flips it and runs OnToggle or OnUntoggle; the child "Check" shows the
/// state.
/// </summary>
public class Button_Toggle : MonoBehaviour, IPointerClickHandler {

    public MyUtils.DelVoid OnToggle;
    public MyUtils.DelVoid OnUntoggle;

    private bool toggled;

    public void OnPointerClick(PointerEventData eventData) {
        Set_Manual_Toggle(!toggled);
        if (toggled) {
            if (OnToggle != null) OnToggle();
        } else {
            if (OnUntoggle != null) OnUntoggle();
        }
    }

    /// <summary>
    /// Shows a state without running the callbacks, for displaying the current option values.
    /// </summary>
    public void Set_Manual_Toggle(bool on) {
        toggled = on;
        transform.Find("Check").gameObject.SetActive(on);
    }
}

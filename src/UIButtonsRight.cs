/*
 * Wires the six buttons under the "SideDown" child so each opens its window, and gives each a
 * hover tooltip, some of which show a hotkey from Options. Awake stores the component in the
 * static instance and its transform in the static trans. HideAllButtons therefore only works once
 * Awake has run. Hiding deactivates the button GameObjects; the click handlers set here stay
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIButtonsRight : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last UIButtonsRight to wake is the one HideAllButtons acts on.
    /// </summary>
    private static UIButtonsRight instance;

    public static Transform trans;

    private void Awake()
    {
        instance = this;
        trans = transform;

        // The hotkey text is read once while building this string, so a later change to
        // Options.K_Contracts does not update the tooltip.
        Tooltip_UI.AddTip(transform.Find("SideDown").Find("Contracts"), "Contracts [" + Options.K_Contracts + "]");
        transform.Find("SideDown").Find("Contracts").GetComponent<Button_UI>().ClickFunc = delegate () {
            Window_AvailableContracts.Show();
            // Show is followed by SendToTop so that a window that is already open is also raised
            // above the others.
            Window_AvailableContracts.SendToTop();

        };

        Tooltip_UI.AddTip(transform.Find("SideDown").Find("RouteList"), "Route List [" + Options.K_RouteList + "]");
        transform.Find("SideDown").Find("RouteList").GetComponent<Button_UI>().ClickFunc = delegate () {
            Window_RouteList.Show();
            Window_RouteList.SendToTop();
        };

        Tooltip_UI.AddTip(transform.Find("SideDown").Find("NewRoute"), "Create Route");
        transform.Find("SideDown").Find("NewRoute").GetComponent<Button_UI>().ClickFunc = delegate () {
            // Only this button calls Show without SendToTop.
            Window_NewRoute.Show();
        };

        Tooltip_UI.AddTip(transform.Find("SideDown").Find("Main"), "Main [" + Options.K_Main + "]");
        transform.Find("SideDown").Find("Main").GetComponent<Button_UI>().ClickFunc = delegate () {
            Window_Main.Show();
            Window_Main.SendToTop();
        };

        Tooltip_UI.AddTip(transform.Find("SideDown").Find("Charts"), "Charts");
        transform.Find("SideDown").Find("Charts").GetComponent<Button_UI>().ClickFunc = delegate () {
            Window_Charts.Show();
            Window_Charts.SendToTop();
        };

        Tooltip_UI.AddTip(transform.Find("SideDown").Find("Info"), "Info");
        transform.Find("SideDown").Find("Info").GetComponent<Button_UI>().ClickFunc = delegate () {
            Window_Info.Show();
            Window_Info.SendToTop();
        };
    }

    public static void HideAllButtons()
    {
        // Throws a NullReferenceException if called before any Awake has set instance.
        instance.HideAllButtons_Instance();
    }

    private void HideAllButtons_Instance()
    {
        // Each Find below returns null if the child is missing, and the SetActive call on it would
        // then throw.
        Transform sideDown=transform.Find("SideDown");

        sideDown.Find("Contracts").gameObject.SetActive(false);
        sideDown.Find("RouteList").gameObject.SetActive(false);
        sideDown.Find("Main").gameObject.SetActive(false);
        sideDown.Find("NewRoute").gameObject.SetActive(false);
        sideDown.Find("Charts").gameObject.SetActive(false);
        sideDown.Find("Info").gameObject.SetActive(false);
    }
}

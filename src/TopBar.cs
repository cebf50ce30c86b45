using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// Top panel: treasury, the day's net so far, the last day's and the five-day net, the time, and
/// the warning that the treasury is shrinking.
/// </summary>
public class TopBar : MonoBehaviour {

    private static TopBar instance;

    private void Awake() {
        instance = this;
        HideTreasuryDecreasingWarning();
        Event_Speaker.Add_Listener(Event_Callback, "TopBar");
    }

    public void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
            case Event_Trigger.First_Tick_Late:
            case Event_Trigger.Time_Tick:
            case Event_Trigger.Money_Changed:
                // The editor has no economy, as in TopLeftBar.
                if (GameHandler.isInEditorMode) return;
                UpdateAll();
                break;
        }
    }

    private void UpdateAll() {
        transform.Find("Money").GetComponent<Text>().text = Money.GetAmount() + " / " + Building_Main.treasuryMax;
        transform.Find("TreasuryBar").localScale = new Vector3(Money.GetTreasuryUsage(), 1, 1);
        transform.Find("Net").GetComponent<Text>().text = Money.GetNet().ToString("+0;-0;0");
        transform.Find("LastDayNet").GetComponent<Text>().text = Money.GetLastDayNet().ToString("+0;-0;0");
        transform.Find("AvgNet").GetComponent<Text>().text = Money.GetLastAvgDaysNet().ToString("+0;-0;0");
        transform.Find("Time").GetComponent<Text>().text = Clock.GetTime();
    }

    public static void ShowTreasuryDecreasingWarning() {
        instance.transform.Find("TreasuryDecreasingWarning").gameObject.SetActive(true);
    }

    public static void HideTreasuryDecreasingWarning() {
        instance.transform.Find("TreasuryDecreasingWarning").gameObject.SetActive(false);
    }
}

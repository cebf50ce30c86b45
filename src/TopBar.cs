/*
 * Keeps the top panel in step with the economy and the clock through Event_Speaker. Tick and money
 * events rewrite the money, net and time texts and the treasury bar, and speed changes swap the
 * pause, play and fast button sprites. The buttons only forward clicks to Clock, and the static
 * warning calls reach the panel through the instance set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// Top panel: treasury, the day's net so far, the last day's and the five-day net, the time, and
/// the warning that the treasury is shrinking, and the pause, play and fast buttons.
/// </summary>
public class TopBar : MonoBehaviour {

    private static TopBar instance;

    private void Awake() {
        // Must come first, since the hide call right after goes through the static instance.
        instance = this;
        HideTreasuryDecreasingWarning();
        transform.Find("PauseBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
            Clock.TryTogglePause();
        };
        transform.Find("PlayBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
            Clock.TimeKey(1);
        };
        transform.Find("FastBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
            Clock.TimeKey(2);
        };
        // Clock.Init broadcast the starting speed before this panel listened.
        UpdateSpeedButtons();
        Event_Speaker.Add_Listener(Event_Callback, "TopBar");
    }

    public void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
            // First_Tick_Late gives the texts their first values; until an event arrives they keep
            // what the prefab holds.
            case Event_Trigger.First_Tick_Late:
            case Event_Trigger.Time_Tick:
            case Event_Trigger.Money_Changed:
                // The editor has no economy, as in TopLeftBar.
                if (GameHandler.isInEditorMode) return;
                UpdateAll();
                break;
            case Event_Trigger.Clock_Speed_Changed:
                UpdateSpeedButtons();
                break;
        }
    }

    private void UpdateAll() {
        transform.Find("Money").GetComponent<Text>().text = Money.GetAmount() + " / " + Building_Main.treasuryMax;
        // Only x is scaled, so the bar's length follows the treasury usage while its height stays.
        transform.Find("TreasuryBar").localScale = new Vector3(Money.GetTreasuryUsage(), 1, 1);
        // The three format sections give each case its sign: 12 shows as "+12", -5 as "-5" and
        // zero as plain "0".
        transform.Find("Net").GetComponent<Text>().text = Money.GetNet().ToString("+0;-0;0");
        transform.Find("LastDayNet").GetComponent<Text>().text = Money.GetLastDayNet().ToString("+0;-0;0");
        transform.Find("AvgNet").GetComponent<Text>().text = Money.GetLastAvgDaysNet().ToString("+0;-0;0");
        transform.Find("Time").GetComponent<Text>().text = Clock.GetTime();
    }

    private void UpdateSpeedButtons() {
        // Each button shows its selected sprite only when Clock.speed equals its own speed, so at
        // most one is highlighted.
        transform.Find("PauseBtn").GetComponent<Image>().sprite = Clock.speed == Clock.Speed.Paused ? SpriteHolder.i.clock_PauseBtn_Selected : SpriteHolder.i.clock_PauseBtn;
        transform.Find("PlayBtn").GetComponent<Image>().sprite = Clock.speed == Clock.Speed.Normal ? SpriteHolder.i.clock_PlayBtn_Selected : SpriteHolder.i.clock_PlayBtn;
        transform.Find("FastBtn").GetComponent<Image>().sprite = Clock.speed == Clock.Speed.Fast ? SpriteHolder.i.clock_FastBtn_Selected : SpriteHolder.i.clock_FastBtn;
    }

    public static void ShowTreasuryDecreasingWarning() {
        instance.transform.Find("TreasuryDecreasingWarning").gameObject.SetActive(true);
    }

    public static void HideTreasuryDecreasingWarning() {
        instance.transform.Find("TreasuryDecreasingWarning").gameObject.SetActive(false);
    }
}

/*
 * Keeps one hidden money and reputation panel that fills itself only while open. Awake stores the
 * single instance and hides it. Show activates the panel and calls Refresh, which rewrites the
 * totals and rebuilds both charts as one prefab row per day, each with a bar scaled by SetBar.
 * While the panel is active, the listener refreshes it again at the late new-day broadcast and on
 * every money change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// Money and reputation history of the last days, drawn as rows of text and bars.
/// </summary>
public class Window_Charts : MonoBehaviour {

    /// <summary>
    /// Number of past days requested from Money and GameStats for the two charts.
    /// </summary>
    private const int HISTORY_DAYS = 10;
    /// <summary>
    /// Full bar length in UI units, reached when a value equals its maximum.
    /// </summary>
    private const float BAR_WIDTH = 100f;
    private const float BAR_HEIGHT = 14f;

    /// <summary>
    /// Set in Awake. The static Show and SendToTop go through it, so Awake must have run first.
    /// </summary>
    private static Window_Charts instance;

    public Transform pfWindow_Charts_Item;

    private void Awake() {
        instance = this;
        Window_Storage.SetupWindow(transform, Hide_Instance);
        Event_Speaker.Add_Listener(Event_Callback, "Window_Charts");
        Hide_Instance();
    }

    public void Event_Callback(Event_Trigger trigger, object obj) {
        // A hidden panel skips the work; Show refreshes it on opening instead.
        if (!gameObject.activeSelf) {
            return;
        }
        switch (trigger) {
            // Money and GameStats store the closed day during New_Day_Before and New_Day.
            case Event_Trigger.New_Day_Late:
            case Event_Trigger.Money_Changed:
                Refresh();
                break;
        }
    }

    private void Refresh() {
        transform.Find("Money").GetComponent<Text>().text = "" + Money.GetAmount();
        transform.Find("Treasury").Find("Text").GetComponent<Text>().text = Mathf.RoundToInt(Money.GetTreasuryUsage() * 100) + "%";
        SetBar(transform.Find("Treasury").Find("Bar"), Money.GetAmount(), Building_Main.treasuryMax);
        transform.Find("LastDayNet").GetComponent<Text>().text = "" + Money.GetLastDayNet();
        transform.Find("AvgDaysNet").GetComponent<Text>().text = "" + Money.GetLastAvgDaysNet();
        transform.Find("AvgReputation").GetComponent<Text>().text = "" + GameStats.GetAverageReputation();

        Transform container = transform.Find("MoneyChart").Find("Container");
        foreach (Transform child in container) { Destroy(child.gameObject); }
        List<Money.Money_Day> moneyHistory = Money.GetHistory(HISTORY_DAYS);
        int highest = Money.GetHighestEndAmt(HISTORY_DAYS);
        transform.Find("MoneyChart").Find("Highest").GetComponent<Text>().text = "" + highest;
        // Example: with Clock.date 20 and ten entries, the rows read Day 10 through Day 19.
        for (int i = 0; i < moneyHistory.Count; i++) {
            // The last entry is the day that closed most recently, yesterday.
            AddRow(container, i, Clock.date - moneyHistory.Count + i, moneyHistory[i].endAmt, highest);
        }

        container = transform.Find("ReputationChart").Find("Container");
        foreach (Transform child in container) { Destroy(child.gameObject); }
        List<GameStats.Single> statsHistory = GameStats.GetHistory(HISTORY_DAYS);
        for (int i = 0; i < statsHistory.Count; i++) {
            // Happiness is drawn against a fixed scale of 100, while money uses the highest end
            // amount.
            AddRow(container, i, statsHistory[i].date, statsHistory[i].workerHappiness, 100);
        }
    }

    private void AddRow(Transform container, int index, int day, int value, int max) {
        Transform row = Instantiate(pfWindow_Charts_Item);
        row.SetParent(container, false);
        // Rows stack downward by index, 20 units apart.
        row.localPosition = new Vector3(0, -20 * index, 0);
        row.Find("Day").GetComponent<Text>().text = "Day " + day;
        row.Find("Value").GetComponent<Text>().text = "" + value;
        SetBar(row.Find("Bar"), value, max);
    }

    /// <summary>
    /// Width is BAR_WIDTH * value / max, so a value of 50 out of 200 gives 25. A max of zero or
    /// below gives an empty bar instead of dividing by it. Window_Info draws its bars through this
    /// as well.
    /// </summary>
    public static void SetBar(Transform bar, int value, int max) {
        bar.GetComponent<RectTransform>().sizeDelta = new Vector2(max > 0 ? BAR_WIDTH * value / max : 0f, BAR_HEIGHT);
    }

    public static void Show() {
        instance.gameObject.SetActive(true);
        instance.Refresh();
    }
    public static void SendToTop() {
        Window_Handler.SendToTop(instance.transform);
    }
    private void Hide_Instance() {
        gameObject.SetActive(false);
    }
}

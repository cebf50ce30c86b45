/*
 * Lists each storage goods type with its global supply and demand, shown as numbers and as two
 * bars. Show_Instance activates the panel, rebuilds one row per type, keeps the types and rows in
 * index-matched arrays and fills them through UpdateValues. While the panel is active, the
 * listener calls UpdateValues again on Time_Tick_10 and at the late new-day broadcast, which
 * rereads GameState and rescales the bars.
 */
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// Supply and demand of every storage goods type, averaged over the last five days.
/// </summary>
public class Window_Info : MonoBehaviour {

    /// <summary>
    /// Set in Awake and used by the static Show and SendToTop.
    /// </summary>
    private static Window_Info instance;

    /// <summary>
    /// Parallel to rows, so rows[i] shows goodsTypes[i]. Both are set only in Show_Instance, and
    /// UpdateValues relies on them.
    /// </summary>
    private GoodsType[] goodsTypes;
    private Transform[] rows;

    private void Awake() {
        instance = this;
        Window_Storage.SetupWindow(transform, Hide_Instance);
        Event_Speaker.Add_Listener(Event_Callback, "Window_Info");
        Hide_Instance();
    }

    public void Event_Callback(Event_Trigger trigger, object obj) {
        if (!gameObject.activeSelf) {
            return;
        }
        switch (trigger) {
            // Today's counts are part of the average, so it moves during the day too.
            case Event_Trigger.Time_Tick_10:
            case Event_Trigger.New_Day_Late:
                UpdateValues();
                break;
        }
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
        Transform container = transform.Find("Container").Find("Container");
        foreach (Transform child in container) { Destroy(child.gameObject); }
        goodsTypes = Goods.GetAllGoodTypes_Storage();
        rows = new Transform[goodsTypes.Length];
        for (int i = 0; i < goodsTypes.Length; i++) {
            Transform row = Instantiate(GameHandler.instance.pfWindow_Info_SupplyDemandItem);
            row.SetParent(container, false);
            row.localPosition = new Vector3(0, -30 * i, 0);
            row.Find("Sprite").GetComponent<Image>().sprite = Goods.GetSprite(goodsTypes[i]);
            row.Find("Name").GetComponent<Text>().text = goodsTypes[i].NameReadable;
            rows[i] = row;
        }
        RectTransform containerRect = container.GetComponent<RectTransform>();
        // The container grows 30 units per row to match the row spacing, so 12 types give a height
        // of 360.
        containerRect.sizeDelta = new Vector2(containerRect.sizeDelta.x, 30 * goodsTypes.Length);
        UpdateValues();
    }

    private void UpdateValues() {
        int[] supply = new int[goodsTypes.Length];
        int[] demand = new int[goodsTypes.Length];
        // Both bars share one scale, the largest supply or demand of any goods type.
        int max = 0;
        for (int i = 0; i < goodsTypes.Length; i++) {
            supply[i] = GameState.GetGlobalSupply(goodsTypes[i]);
            demand[i] = GameState.GetGlobalDemand(goodsTypes[i]);
            // Example: supplies up to 40 and a top demand of 80 give a max of 80, so a supply of
            // 40 draws a half-width bar and that demand a full one. If every value is 0, max stays
            // 0 and every bar is empty.
            max = Mathf.Max(max, Mathf.Max(supply[i], demand[i]));
        }
        for (int i = 0; i < goodsTypes.Length; i++) {
            rows[i].Find("Supply").GetComponent<Text>().text = "" + supply[i];
            rows[i].Find("Demand").GetComponent<Text>().text = "" + demand[i];
            Window_Charts.SetBar(rows[i].Find("SupplyBar"), supply[i], max);
            Window_Charts.SetBar(rows[i].Find("DemandBar"), demand[i], max);
        }
    }

    public static void Show() {
        // Each opening rebuilds the rows, which picks up the current storage goods types.
        instance.Show_Instance();
    }
    public static void SendToTop() {
        Window_Handler.SendToTop(instance.transform);
    }
    private void Hide_Instance() {
        gameObject.SetActive(false);
    }
}

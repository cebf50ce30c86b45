/*
 * Shows one window per AirshipStorage with its carried goods, tier, upgrade button and a summary
 * of its route. The static Show reuses the window stored in instanceDic for that airship, or
 * instantiates the prefab and calls MyAwake. MyAwake wires dragging and closing, registers an
 * event listener and fills the contents. Refresh rebuilds all contents through Show_Instance.
 * Hide_Instance undoes Show by removing the dictionary entry, unregistering the listener and
 * destroying the window. Init_Static must run before the first Show, because instanceDic starts
 * null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

public class Window_AirshipStorage : MonoBehaviour
{
    /// <summary>
    /// One entry per airship, so calling Show twice for the same airship raises the existing window
    /// instead of opening a second one.
    /// </summary>
    public static Dictionary<AirshipStorage,Window_AirshipStorage> instanceDic;

    public static Transform pfWindow_AirshipStorage
    {
        get { return GameHandler.instance.pfWindow_AirshipStorage; }
    }

    public static void Init_Static()
    {
        instanceDic = new Dictionary<AirshipStorage, Window_AirshipStorage>();
    }

    private AirshipStorage airship;
    
    private GameObject waitingForGoods;

    public void MyAwake(AirshipStorage airship)
    {
        // Parenting with worldPositionStays false keeps the prefab's local layout. Center must
        // come after parenting so that the position is in canvas space.
        transform.SetParent(UICanvas.uiCanvas.transform, false);
        UICanvas.Center(transform);

        transform.Find("Title").Find("DragArea").GetComponent<Button_Drag>().MouseDownOnceFunc = delegate () {
            Window_Handler.SendToTop(transform);
        };

        transform.Find("CloseBtn").GetComponent<Button_UI>().ClickFunc = () =>
        {
            // Clears the close button's hover state before the window is destroyed.
            transform.Find("CloseBtn").GetComponent<Button_UI>().Manual_OnPointerExit();
            Hide_Instance();
        };

        transform.Find("Title").Find("DragArea").GetComponent<Button_Drag>().myCanvas = UICanvas.uiCanvas;

        waitingForGoods = transform.Find("WaitingForGoods").gameObject;
        waitingForGoods.SetActive(false);

        // The same key string is passed to Remove_Listener in Hide_Instance.
        Event_Speaker.Add_Listener(Event_Callback, "Window_AirshipStorage");

        Show_Instance(airship);
    }

    public void MoveWindowOffset(Vector2 offset)
    {
        UICanvas.CenterOffset(transform, offset);
    }

    public void Event_Callback(Event_Trigger trigger, object obj)
    {
        // Windows that are inactive ignore every event.
        if (!gameObject.activeSelf)
            return;

        switch (trigger)
        {
            case Event_Trigger.AirshipStorage_GrabGoods:
            case Event_Trigger.AirshipStorage_DropGoods:
            case Event_Trigger.AirshipStorage_Upgraded:
                {
                    // obj is typed object, so this is a reference comparison: only events for this
                    // window's airship trigger a refresh.
                    if (obj == airship)
                    {
                        Refresh();
                    }
                }
                break;
            case Event_Trigger.Building_Demolished:
                {
                    if (obj == airship)
                    {
                        Hide_Instance();
                    }
                }
                break;
            case Event_Trigger.Time_Tick:
                {
                    // On each tick the "WaitingForGoods" marker follows airship.isMini.
                    if(airship!=null)
                    waitingForGoods.SetActive(airship.isMini);
                }
                break;
        }
    }

    private void Show_Instance(AirshipStorage airship)
    {
        this.airship = airship;

        Transform contanier = transform.Find("GoodsContainer");

        // Destroyed items stay until the end of the frame, so for that frame the new items sit
        // alongside them.
        foreach (Transform t in contanier)
        {
            GameObject.Destroy(t.gameObject);
        }

        int row = 0;
        int col = 0;

        GoodsType[] goods_arr = Goods.GetAllGoodTypes_Storage();

        for (int i = 0; i < goods_arr.Length; i++)
        {
            Transform goods = GameObject.Instantiate(GameHandler.instance.pfWindow_AirshipStorage_GoodsItem);
            goods.SetParent(contanier, false);
            // Lays the goods out in a grid of 5 columns, 70 units apart, with rows 30 units down.
            // Item 7 gets col 2 and row 1, which gives (140, -30).
            goods.localPosition = new Vector3(col * 70, -30 * row, 0f);

            Tooltip_UI.AddTip(goods.Find("Sprite").gameObject.AddComponent<Button_UI>(), goods_arr[i].NameReadable);

            goods.Find("Sprite").GetComponent<Image>().sprite = Goods.GetSprite(goods_arr[i]);
            goods.Find("Count").GetComponent<Text>().text = "" + airship.GetCarryingAmount(goods_arr[i]);
            // Goods with a count of zero are drawn at 30% opacity.
            goods.Find("Count").GetComponent<Text>().color = new Color(1, 1, 1, (airship.GetCarryingAmount(goods_arr[i]) > 0) ? 1f : .3f);

            col++;
            if (col == 5)
            {
                row++;
                col = 0;
            }
        }



        // Handlers are assigned with =, so each refresh replaces the previous ones instead of
        // stacking them.
        transform.Find("NewRouteBtn").GetComponent<Button_UI>().ClickFunc = () =>
        {
            Window_NewRouteAirshipStorage.Show(airship);
            Hide_Instance();
        };

        //Storage
        int storage = airship.GetStorageMax();

        transform.Find("StorageMaxText").GetComponent<Text>().text = storage.ToString();

        // Each click changes the maximum by 5 and then rebuilds the window to show the new value.
        transform.Find("AddMaxBtn").GetComponent<Button_UI>().ClickFunc = () =>
        {
            airship.AddStorageMax(5);
            Refresh();
        };

        transform.Find("DelMaxBtn").GetComponent<Button_UI>().ClickFunc = () =>
        {
            airship.DelStorageMax(5);
            Refresh();
        };

        transform.Find("StorageMaxText").gameObject.SetActive(false);
        transform.Find("AddMaxBtn").gameObject.SetActive(false);
        transform.Find("DelMaxBtn").gameObject.SetActive(false);

        transform.Find("Tier").GetComponent<Text>().text="Tier "+airship.GetTierString();

        // The button is only visible when an upgrade is possible apart from cost. TryUpgrade
        // decides cost, and the window rebuilds when the AirshipStorage_Upgraded event for this
        // airship arrives.
        transform.Find("UpgradeBtn").gameObject.SetActive(airship.CanUpgradeIgnoreCosts());
        transform.Find("UpgradeBtn").GetComponent<Button_UI>().ClickFunc = () =>
        {
            if (airship.TryUpgrade())
            {
                Tooltip_Cost.HideTip();
            }
        };

        // The cost tooltip is added again on every rebuild, so it always shows the current tier's
        // upgrade cost.
        Tooltip_Cost.AddTip(transform.Find("UpgradeBtn"), airship.GetUpgradeCost(), default(Vector3), false, null);

        //Route
        Transform routeInspector = transform.Find("RouteInspector");

        // Without a route the inspector is hidden and the same button is labeled for creating a
        // route instead of editing one.
        if (!airship.HasRoute())
        {
            routeInspector.gameObject.SetActive(false);
            transform.Find("NewRouteBtn").Find("Text").GetComponent<Text>().text = "NEW ROUTE";
        }
        else
        {
            routeInspector.gameObject.SetActive(true);
            transform.Find("NewRouteBtn").Find("Text").GetComponent<Text>().text = "EDIT ROUTE";

            Structs.RouteInfo r = airship.GetRouteInfo();

            routeInspector.Find("From").GetComponent<Text>().text = r.from.Name;
            routeInspector.Find("To").GetComponent<Text>().text = r.to.Name;

            // There are five fixed slots, Good1 to Good5. With two route goods, Good1 and Good2
            // are filled and Good3 to Good5 are hidden. Goods beyond the fifth are not shown.
            for (int i = 0; i < 5; i++)
            {
                Goods nullableGoods = (r.goodsList.GetList().Length > i) ? r.goodsList[i] : null;
                Transform goodT = routeInspector.Find("Good" + (i + 1));

                if (nullableGoods == null)
                {
                    goodT.gameObject.SetActive(false);
                    continue;
                }

                goodT.gameObject.SetActive(true);
                goodT.Find("Text").GetComponent<Text>().text = "" + r.goodsList[i].type;
                goodT.Find("Icon").GetComponent<Image>().sprite = r.goodsList[i].GetSprite();
            }
        }
    }

    public void SendToTop()
    {
        Window_Handler.SendToTop(transform);
    }

    public static Window_AirshipStorage Show(AirshipStorage airship)
    {

        // An open window is refreshed rather than rebuilt from the prefab. Both branches end with
        // SendToTop.
        if (instanceDic.TryGetValue(airship, out Window_AirshipStorage instance))
        {
            instance.Refresh();
        }
        else
        {
            instance = GameObject.Instantiate(pfWindow_AirshipStorage).gameObject.GetComponent<Window_AirshipStorage>();
            instanceDic[airship] = instance;

            instance.MyAwake(airship);
        }

        instance.SendToTop();
        return instance;
    }

    private void Hide_Instance()
    {
        // Removing the entry means the next Show for this airship creates a fresh window.
        instanceDic.Remove(airship);
        Event_Speaker.Remove_Listener(Event_Callback, "Window_AirshipStorage");
        Destroy(gameObject);
    }

    public void Refresh()
    {
        Show_Instance(airship);
    }
}

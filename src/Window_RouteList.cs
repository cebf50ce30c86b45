/*
 * Keeps one window listing every worker route. Awake stores the single instance, wires drag and
 * close through Window_Storage.SetupWindow and starts hidden; Show activates it and rebuilds all
 * rows from WorkerRoute.instanceList. While it is active, route events rebuild it too, so the
 * worker buttons only change the route and let the resulting event redraw the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// Every worker route: its buildings, goods, workers and tier. Clicking a building name moves the
/// camera to that building.
/// </summary>
public class Window_RouteList : MonoBehaviour {

    /// <summary>
    /// Set in Awake; Show and SendToTop read it, so they need Awake to have run first.
    /// </summary>
    private static Window_RouteList instance;

    public Transform pfWindow_RouteList_Item;

    private void Awake() {
        instance = this;
        Window_Storage.SetupWindow(transform, Hide_Instance);
        Event_Speaker.Add_Listener(Event_Callback, "Window_RouteList");
        // Hiding leaves the listener registered; Event_Callback then skips events until Show
        // reactivates the window.
        Hide_Instance();
    }

    public void Event_Callback(Event_Trigger trigger, object obj) {
        if (!gameObject.activeSelf) {
            return;
        }
        switch (trigger) {
            case Event_Trigger.WorkerRoute_Added:
            case Event_Trigger.WorkerRoute_ChangedWorkers:
            case Event_Trigger.WorkerRoute_Removed:
            case Event_Trigger.WorkerRoute_Upgraded:
            case Event_Trigger.WorkerRoute_ChangedGoods:
                Refresh();
                break;
        }
    }

    private void Refresh() {
        Transform container = transform.Find("Container").Find("Container");
        // Destroy waits until the end of the frame, so the old rows are still children while the
        // new ones are added.
        foreach (Transform child in container) { Destroy(child.gameObject); }
        List<WorkerRoute> routes = WorkerRoute.instanceList;
        for (int i = 0; i < routes.Count; i++) {
            WorkerRoute workerRoute = routes[i];
            Transform routeItem = Instantiate(pfWindow_RouteList_Item);
            routeItem.SetParent(container, false);
            // Rows stack downward 20 apart: the third route (i = 2) sits at y = -40.
            routeItem.localPosition = new Vector3(0, -20 * i, 0);
            routeItem.Find("From").GetComponent<Text>().text = workerRoute.from.Name;
            // workerRoute is declared inside the loop, so each row's lambdas keep their own route
            // rather than the last one.
            routeItem.Find("From").GetComponent<Button_UI>().ClickFunc = () => {
                GameHandler.MoveCamera(workerRoute.from.GetCenterWorldPosition(), 40f);
            };
            routeItem.Find("To").GetComponent<Text>().text = workerRoute.to.Name;
            routeItem.Find("To").GetComponent<Button_UI>().ClickFunc = () => {
                GameHandler.MoveCamera(workerRoute.to.GetCenterWorldPosition(), 40f);
            };
            // Five goods slots, as in the building windows' route rows.
            for (int j = 0; j < 5; j++) {
                Image goodsImage = routeItem.Find("Goods" + (j + 1)).GetComponent<Image>();
                // A route with two goods fills Goods1 and Goods2 and leaves Goods3 to Goods5 grey
                // without a sprite.
                goodsImage.sprite = j < workerRoute.goodsList.Count ? workerRoute.goodsList[j].GetSprite() : null;
                goodsImage.color = j < workerRoute.goodsList.Count ? new Color(1, 1, 1) : new Color(.4f, .4f, .4f, 1);
            }
            routeItem.Find("Workers").GetComponent<Text>().text = "" + workerRoute.GetWorkerCount();
            routeItem.Find("WorkerIcon").GetComponent<Image>().sprite = workerRoute.GetWorkerIcon();
            // GetTierInt counts from 0, so 0 shows as Tier 1.
            routeItem.Find("Tier").GetComponent<Text>().text = "Tier " + (workerRoute.GetTierInt() + 1);
            routeItem.Find("AddWorkerBtn").GetComponent<Button_UI>().ClickFunc = () => {
                workerRoute.AddWorker();
            };
            // Removing the last worker deletes the route.
            routeItem.Find("DelWorkerBtn").GetComponent<Button_UI>().ClickFunc = () => {
                workerRoute.DelWorker(true);
            };
        }
        // The container is the scroll content, so its height follows the row count.
        RectTransform containerRect = container.GetComponent<RectTransform>();
        // Five routes give a content height of 100.
        containerRect.sizeDelta = new Vector2(containerRect.sizeDelta.x, 20 * routes.Count);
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

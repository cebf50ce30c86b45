using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// Panel for one Building_Storage, rebuilt on each Refresh and closed when its building is
/// demolished. Its static helpers build what every building window shows (title, tier, upgrade,
/// sleep, worker routes, goods rows), so Window_Port, Window_Delivery, Window_House,
/// Window_Marketplace and Window_Construction are this window plus their own rows.
/// </summary>
public class Window_Storage : MonoBehaviour {
	public static Dictionary<Building_Storage, Window_Storage> instanceDic;
	/// <summary>
	/// Must run before Show, which reads instanceDic.
	/// </summary>
	public static void Init_Static() {
		instanceDic = new Dictionary<Building_Storage, Window_Storage>();
	}

	public Building_Storage building;
	MyUtils.DelVoid updateRows;

	public void MyAwake(Building_Storage building) {
		SetupWindow(transform, Hide_Instance);
		Event_Speaker.Add_Listener(Event_Callback, "Window_Storage");
		Show_Instance(building);
	}

	public void Event_Callback(Event_Trigger trigger, object obj) {
		Event_Callback_Building(trigger, obj, building, Refresh, updateRows, Hide_Instance);
	}

	private void Show_Instance(Building_Storage building) {
		this.building = building;
		updateRows = ShowStorage(transform, GameHandler.instance.pfWindow_Storage_GoodsItem, building, Goods.GetAllGoodTypes_Storage());
		updateRows?.Invoke();
		ShowBuilding(transform, building, Refresh);
	}

	public void SendToTop() { Window_Handler.SendToTop(transform); }

	/// <summary>
	/// A building has at most one window; showing it again refreshes and raises it.
	/// </summary>
	public static void Show(Building_Storage building) {
		if (instanceDic.TryGetValue(building, out Window_Storage instance)) { instance.Refresh(); }
		else {
			instance = Instantiate(GameHandler.instance.pfWindow_Storage).gameObject.GetComponent<Window_Storage>();
			instanceDic[building] = instance;
			instance.MyAwake(building);
		}
		instance.SendToTop();
	}

	private void Hide_Instance() {
		instanceDic.Remove(building);
		Event_Speaker.Remove_Listener(Event_Callback, "Window_Storage");
		Destroy(gameObject);
	}

	public void Refresh() { Show_Instance(building); }

	#region building windows
	/// <summary>
	/// Puts a new window under the canvas, centred, raised by its drag area and closed by its
	/// CloseBtn.
	/// </summary>
	public static void SetupWindow(Transform window, MyUtils.DelVoid hide) {
		window.SetParent(UICanvas.uiCanvas.transform, false);
		SetupSceneWindow(window, hide);
	}

	/// <summary>
	/// SetupWindow for a window placed in the scene, which stays where it is.
	/// </summary>
	public static void SetupSceneWindow(Transform window, MyUtils.DelVoid hide) {
		UICanvas.Center(window);
		window.Find("Title").Find("DragArea").GetComponent<Button_Drag>().MouseDownOnceFunc = delegate () {
			Window_Handler.SendToTop(window);
		};
		window.Find("Title").Find("DragArea").GetComponent<Button_Drag>().myCanvas = UICanvas.uiCanvas;
		window.Find("CloseBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			// Clears the button's hover state before the window is destroyed under the cursor.
			window.Find("CloseBtn").GetComponent<Button_UI>().Manual_OnPointerExit();
			hide();
		};
	}

	/// <summary>
	/// The events every building window listens to: changes to the building or its routes
	/// rebuild it, each tick redraws its counts, and the building's demolition closes it.
	/// </summary>
	public static void Event_Callback_Building(Event_Trigger trigger, object obj, Building building, MyUtils.DelVoid refresh, MyUtils.DelVoid updateRows, MyUtils.DelVoid hide) {
		switch (trigger) {
			case Event_Trigger.Building_Upgraded:
			case Event_Trigger.Building_Constructed:
			case Event_Trigger.Building_Sleep:
			case Event_Trigger.Building_WakeUp:
			case Event_Trigger.WorkerRoute_Added:
			case Event_Trigger.WorkerRoute_ChangedWorkers:
			case Event_Trigger.WorkerRoute_Removed:
			case Event_Trigger.WorkerRoute_Upgraded:
			case Event_Trigger.WorkerRoute_ChangedGoods:
				refresh(); break;
			case Event_Trigger.Time_Tick:
				updateRows?.Invoke(); break;
			case Event_Trigger.Building_Demolished:
				if (obj == building) { hide(); }
				break;
		}
	}

	/// <summary>
	/// Title, tier, upgrade, sleep and the building's worker routes, as Window_Lab shows them.
	/// </summary>
	public static void ShowBuilding(Transform window, Building building, MyUtils.DelVoid refresh) {
		window.Find("Title").GetComponent<Text>().text = "" + building.Name;
		window.Find("Tier").GetComponent<Text>().text = "Tier " + building.GetTierString();
		ShowUpgradeAndSleep(window, building, refresh);
		ShowRoutes(window, building);
		// The elements under the cursor may have been replaced.
		UICanvas.RefreshMousePointer();
	}

	public static void ShowUpgradeAndSleep(Transform window, Building building, MyUtils.DelVoid refresh) {
		Transform upgradeBtn = window.Find("UpgradeBtn");
		upgradeBtn.gameObject.SetActive(building.CanUpgradeIgnoreCosts());
		upgradeBtn.GetComponent<Button_UI>().ClickFunc = delegate () {
			if (building.TryUpgrade()) { Tooltip_Cost.HideTip(); }
		};
		Tooltip_Cost.AddTip(upgradeBtn, building.GetUpgradeCost());

		Transform sleepBtn = window.Find("SleepBtn");
		bool sleeping = building.IsSleeping();
		sleepBtn.Find("Text").GetComponent<Text>().text = sleeping ? "RESUME" : "SLEEP";
		sleepBtn.Find("SleepIcon").gameObject.SetActive(sleeping);
		sleepBtn.GetComponent<Button_UI>().ClickFunc = delegate () {
			if (sleeping) {
				// Waking can fail, so the cost tip goes only once the building is awake.
				building.TryWake();
				if (!building.IsSleeping()) { Tooltip_Cost.HideTip(); }
			}
			else {
				building.Sleep();
				Tooltip_UI.HideTip();
			}
			refresh();
		};
		// Resuming takes the building's workers back.
		if (sleeping) { Tooltip_Cost.AddTip(sleepBtn, new Structs.Cost(0, building.GetWorkerCost(), new Goods[0])); }
		else { Tooltip_UI.AddTip(sleepBtn, "Frees up Workers and lowers expenses"); }
	}

	/// <summary>
	/// Rows are 20 high; the scrollbar appears from the fifth route on.
	/// </summary>
	public static void ShowRoutes(Transform window, Building building) {
		List<WorkerRoute> routes = WorkerRoute.GetWorkerRoutesContainingSortInputOutput(building);
		Transform container = window.Find("RouteContainer").Find("Container");
		ShowRows(container, GameHandler.instance.pfWindow_Crafter_RouteItem, routes, "Route", 1, 20, (routeItem, workerRoute) => ShowRoute(routeItem, workerRoute, building));
		container.GetComponent<RectTransform>().sizeDelta = new Vector3(295, 20 * routes.Count);
		window.Find("Scrollbar").gameObject.SetActive(routes.Count > 4);
	}

	/// <summary>
	/// One row per goods type in GoodsContainer, counting what the building stores out of its
	/// maximum. The returned delegate redraws the counts.
	/// </summary>
	public static MyUtils.DelVoid ShowStorage(Transform window, Transform pfGoodsItem, Building building, IList<GoodsType> goodsTypes) {
		return ShowRows(window.Find("GoodsContainer"), pfGoodsItem, goodsTypes, "Goods", 5, 30, (item, goodsType) =>
			ShowGoods(item, goodsType, () => building.GetStorageCount(goodsType) + "/" + building.GetStorageMax(goodsType)));
	}

	/// <summary>
	/// Replaces the container's rows with one pfItem per entry, perLine to a line 70 apart and lines
	/// lineHeight apart, named name1, name2... fill sets a row up and returns what redraws it, or null.
	/// </summary>
	public static MyUtils.DelVoid ShowRows<T>(Transform container, Transform pfItem, IList<T> list, string name, int perLine, int lineHeight, Func<Transform, T, MyUtils.DelVoid> fill) {
		foreach (Transform child in container) { Destroy(child.gameObject); }
		MyUtils.DelVoid update = null;
		for (int i = 0; i < list.Count; i++) {
			Transform item = Instantiate(pfItem);
			item.SetParent(container, false);
			item.localPosition = new Vector3(70 * (i % perLine), -lineHeight * (i / perLine), 0);
			item.name = name + (i + 1);
			update += fill(item, list[i]);
		}
		return update;
	}

	/// <summary>
	/// A row's goods sprite with its name as tip; the returned delegate writes count into Count.
	/// </summary>
	public static MyUtils.DelVoid ShowGoods(Transform item, GoodsType goodsType, Func<string> count) {
		Tooltip_UI.AddTip(item.Find("Sprite").gameObject.AddComponent<Button_UI>(), goodsType.NameReadable);
		item.Find("Sprite").GetComponent<Image>().sprite = Goods.GetSprite(goodsType);
		Text countText = item.Find("Count").GetComponent<Text>();
		return delegate () { countText.text = count(); };
	}

	/// <summary>
	/// Outgoing routes point one way in orange, incoming ones the other in blue; the label names
	/// the building at the other end. Worker and goods changes rebuild the window through their
	/// events.
	/// </summary>
	private static MyUtils.DelVoid ShowRoute(Transform routeItem, WorkerRoute workerRoute, Building building) {
		bool outgoing = workerRoute.from == building;
		routeItem.Find("Arrow").localEulerAngles = new Vector3(0, 0, outgoing ? 90 : -90);
		routeItem.Find("Arrow").GetComponent<Image>().color = outgoing ? new Color(.8235294f, .5529412f, .1294118f) : new Color(.1843137f, .3960784f, 1);
		routeItem.Find("Building").GetComponent<Text>().text = outgoing ? workerRoute.to.Name : workerRoute.from.Name;
		// Five slots, grey when the route doesn't use them.
		for (int j = 0; j < 5; j++) {
			Image goodsImage = routeItem.Find("Goods" + (j + 1)).GetComponent<Image>();
			goodsImage.sprite = j < workerRoute.goodsList.Count ? workerRoute.goodsList[j].GetSprite() : null;
			goodsImage.color = j < workerRoute.goodsList.Count ? new Color(1, 1, 1) : new Color(.4f, .4f, .4f, 1);
		}
		routeItem.Find("Workers").GetComponent<Text>().text = "" + workerRoute.GetWorkerCount();
		routeItem.Find("WorkerIcon").GetComponent<Image>().sprite = workerRoute.GetWorkerIcon();
		// Removing the last worker deletes the route, so the button then shows the close icon.
		if (workerRoute.GetWorkerCount() == 1) { routeItem.Find("DelWorkerBtn").GetComponent<Image>().sprite = SpriteHolder.i.closeBtn; }
		routeItem.Find("AddWorkerBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			workerRoute.AddWorker();
		};
		routeItem.Find("DelWorkerBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			workerRoute.DelWorker(true);
			Tooltip_UI.HideTip();
		};
		routeItem.Find("UpgradeBtn").gameObject.SetActive(workerRoute.CanUpgradeIgnoreCosts());
		routeItem.Find("UpgradeBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			if (workerRoute.TryUpgrade()) { Tooltip_Cost.HideTip(); }
		};
		Tooltip_Cost.AddTip(routeItem.Find("UpgradeBtn"), workerRoute.GetUpgradeCost(), title: "Upgrade Route");
		Tooltip_Cost.AddTip(routeItem.Find("AddWorkerBtn"), workerRoute.GetSingleWorkerCost(), title: "Add Worker");
		Tooltip_UI.AddTip(routeItem.Find("DelWorkerBtn"), workerRoute.GetWorkerCount() > 1 ? "Remove Worker" : "Delete route");
		routeItem.Find("EditGoodsBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			Window_NewRoute.Show(workerRoute);
		};
		routeItem.Find("CenterBuilding").GetComponent<Button_UI>().ClickFunc = delegate () {
			GameHandler.MoveCamera((outgoing ? workerRoute.to : workerRoute.from).GetCenterWorldPosition(), 40f);
		};
		return null;
	}
	#endregion
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// Goods picker for a new worker route, or for the goods of an existing one. A single object in the
/// scene, hidden until Show. It also holds the route-editing helpers that Window_NewRouteConfirm,
/// Window_NewRouteAirshipStorage and Window_ShipTrading use.
/// </summary>
public class Window_NewRoute : MonoBehaviour {

	private static Window_NewRoute instance;

	public Transform pfWindow_NewRoute_GoodsItem;

	private Building from;
	private Building to;
	private List<Goods> goodsList;
	private int workers;
	/// <summary>
	/// The route whose goods are edited; null while making a new route.
	/// </summary>
	private WorkerRoute workerRoute;

	private void Awake() {
		instance = this;
		Window_Storage.SetupSceneWindow(transform, Hide_Instance);
		transform.Find("Workers").Find("AddWorkerBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			workers++;
			Refresh();
		};
		transform.Find("Workers").Find("DelWorkerBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			if (workers > 1) workers--;
			Refresh();
		};
		transform.Find("ConfirmBtn").GetComponent<Button_UI>().ClickFunc = Confirm;
		Event_Speaker.Add_Listener(Event_Callback, "Window_NewRoute");   // Don't remove
		gameObject.SetActive(false);
	}

	public void Event_Callback(Event_Trigger trigger, object obj) {
		if (!gameObject.activeSelf) return;
		switch (trigger) {
			case Event_Trigger.WorkerRoute_Removed:
				if (obj == workerRoute) Hide_Instance();
				break;
			case Event_Trigger.Building_Demolished:
				if (obj == from || obj == to) Hide_Instance();
				break;
		}
	}

	private void Show_Instance(Building from, Building to, List<Goods> goodsList, WorkerRoute workerRoute) {
		this.from = from;
		this.to = to;
		this.workerRoute = workerRoute;
		// A copy, so the route and the caller's list only change on Confirm.
		this.goodsList = CopyGoods(goodsList);
		workers = 1;
		gameObject.SetActive(true);
		Refresh();
		Window_Handler.SendToTop(transform);
	}

	private void Refresh() {
		transform.Find("Title").GetComponent<Text>().text = workerRoute == null ? "NEW ROUTE" : "EDIT ROUTE";
		// An existing route keeps its buildings; only its goods change.
		if (workerRoute == null) {
			ShowRouteEnds(transform, from, to, delegate (Building building) {
				if (CanBeFrom(building)) from = building;
				Refresh();
			}, delegate (Building building) {
				if (CanBeTo(building)) to = building;
				Refresh();
			});
		} else {
			ShowRouteEnds(transform, from, to, null, null);
		}
		if (from != null && to != null) GameState.PrintRouteGhost(from, to);
		else GameState.HideRouteGhost();

		ShowGoodsGrid(transform.Find("GoodsContainer"), pfWindow_NewRoute_GoodsItem, goodsList, Refresh, null);
		ShowGoodsSlots(transform, goodsList, Refresh);

		transform.Find("Workers").gameObject.SetActive(workerRoute == null);
		transform.Find("Workers").Find("Text").GetComponent<Text>().text = "" + workers;
		transform.Find("ConfirmBtn").Find("Text").GetComponent<Text>().text = workerRoute == null ? "CREATE" : "SAVE";
	}

	private void Confirm() {
		if (!IsRouteComplete(from, to, goodsList)) return;
		if (workerRoute != null) {
			workerRoute.SetGoodsList(goodsList);
		} else {
			if (from.islandId != to.islandId) {
				Tooltip_UI_Warning.ShowWarning("'From' and 'To' must be on the same Island, use a Ship to transport between Ports", 2.5f);
				return;
			}
			// The constructor hires the first worker.
			new WorkerRoute(from, to, goodsList, WorkerRoute.Type.Normal, true, true, WorkerRoute.Tier.Worker).AddWorker(workers - 1);
		}
		Hide_Instance();
	}

	/// <summary>
	/// Also drops a building pick still waiting, so the next world click opens windows again.
	/// </summary>
	private void Hide_Instance() {
		gameObject.SetActive(false);
		GameState.HideRouteGhost();
		GameState.SetSelectBuilding(null);
	}

	#region static
	public static void Show() {
		instance.Show_Instance(null, null, null, null);
	}
	public static void Show(Building from, Building to, List<Goods> goods) {
		instance.Show_Instance(from, to, goods, null);
	}
	public static void Show(WorkerRoute workerRoute) {
		instance.Show_Instance(workerRoute.from, workerRoute.to, workerRoute.goodsList, workerRoute);
	}
	#endregion

	#region Route editing, shared with Window_NewRouteConfirm, Window_NewRouteAirshipStorage and Window_ShipTrading
	/// <summary>
	/// FromBtn and ToBtn under parent name the chosen buildings. A click hands the next building
	/// clicked in the world to setFrom or setTo instead of opening its window; a null setter leaves
	/// that end fixed.
	/// </summary>
	public static void ShowRouteEnds(Transform parent, Building from, Building to, MyUtils.DelVoid_Building setFrom, MyUtils.DelVoid_Building setTo) {
		ShowRouteEnd(parent.Find("FromBtn"), from, setFrom);
		ShowRouteEnd(parent.Find("ToBtn"), to, setTo);
	}
	private static void ShowRouteEnd(Transform btn, Building building, MyUtils.DelVoid_Building setBuilding) {
		Text text = btn.Find("Text").GetComponent<Text>();
		text.text = building == null ? "SELECT" : building.Name;
		btn.GetComponent<Button_UI>().ClickFunc = setBuilding == null ? (MyUtils.DelVoid)null : delegate () {
			text.text = "CLICK A BUILDING";
			GameState.SetSelectBuilding(delegate (Building picked) {
				GameState.SetSelectBuilding(null);
				setBuilding(picked);
			});
		};
	}

	/// <summary>
	/// The warnings of GameHandler's route drag.
	/// </summary>
	public static bool CanBeFrom(Building building) {
		if (building.CanHaveManualOutput()) return true;
		Tooltip_UI_Warning.ShowWarning("'From' building needs to have Output", 1.5f);
		return false;
	}
	public static bool CanBeTo(Building building) {
		if (building.CanHaveManualInput()) return true;
		Tooltip_UI_Warning.ShowWarning("'To' building needs to have Input", 2f);
		return false;
	}

	public static bool IsRouteComplete(Building from, Building to, List<Goods> goodsList) {
		if (from != null && to != null && goodsList.Count > 0) return true;
		Tooltip_UI_Warning.ShowWarning("Select 'From', 'To' and Goods", 1.5f);
		return false;
	}

	/// <summary>
	/// One unit of each, as routes carry them; empty for no list.
	/// </summary>
	public static List<Goods> CopyGoods(IEnumerable<Goods> goodsList) {
		List<Goods> copy = new List<Goods>();
		if (goodsList != null) foreach (Goods goods in goodsList) copy.Add(new Goods(goods.type, 1));
		return copy;
	}

	/// <summary>
	/// One item per storage goods type, five to a row as in Window_AirshipStorage. A click adds that
	/// type to goodsList, at most 5 and each once. getCount, when given, fills each item's Count.
	/// </summary>
	public static void ShowGoodsGrid(Transform container, Transform pfGoodsItem, List<Goods> goodsList, MyUtils.DelVoid onChanged, System.Func<GoodsType, int> getCount) {
		foreach (Transform child in container) { Destroy(child.gameObject); }
		GoodsType[] goodsTypes = Goods.GetAllGoodTypes_Storage();
		for (int i = 0; i < goodsTypes.Length; i++) {
			GoodsType goodsType = goodsTypes[i];
			Transform item = Instantiate(pfGoodsItem);
			item.SetParent(container, false);
			item.localPosition = new Vector3(70 * (i % 5), -30 * (i / 5), 0);
			item.Find("Sprite").GetComponent<Image>().sprite = Goods.GetSprite(goodsType);
			Button_UI button = item.Find("Sprite").gameObject.AddComponent<Button_UI>();
			Tooltip_UI.AddTip(button, goodsType.NameReadable);
			button.ClickFunc = delegate () {
				if (goodsList.Exists(goods => goods.type == goodsType)) return;
				if (goodsList.Count >= 5) {
					Tooltip_UI_Warning.ShowWarning("A route carries at most 5 Goods", 1.5f);
					return;
				}
				goodsList.Add(new Goods(goodsType, 1));
				onChanged();
			};
			if (getCount != null) {
				int count = getCount(goodsType);
				item.Find("Count").GetComponent<Text>().text = "" + count;
				item.Find("Count").GetComponent<Text>().color = new Color(1, 1, 1, count > 0 ? 1f : .3f);
			}
		}
	}

	/// <summary>
	/// Slots Good1 to Good5 under parent show goodsList, the unused ones hidden. A click removes
	/// that goods, unless onChanged is null.
	/// </summary>
	public static void ShowGoodsSlots(Transform parent, List<Goods> goodsList, MyUtils.DelVoid onChanged) {
		for (int i = 0; i < 5; i++) {
			Transform slot = parent.Find("Good" + (i + 1));
			slot.gameObject.SetActive(i < goodsList.Count);
			if (i >= goodsList.Count) continue;
			Goods goods = goodsList[i];
			slot.Find("Text").GetComponent<Text>().text = "" + goods.type;
			slot.Find("Icon").GetComponent<Image>().sprite = goods.GetSprite();
			slot.GetComponent<Button_UI>().ClickFunc = onChanged == null ? (MyUtils.DelVoid)null : delegate () {
				goodsList.Remove(goods);
				onChanged();
			};
		}
	}
	#endregion
}

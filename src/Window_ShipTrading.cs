using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// One window per trading ship, the twin of Window_AirshipStorage. The route between two ports is
/// edited in the window itself: the ports are picked in the world, the goods from the goods grid,
/// and SetRouteBtn hands them to the ship.
/// </summary>
public class Window_ShipTrading : MonoBehaviour {

	public static Dictionary<ShipTrading, Window_ShipTrading> instanceDic;

	public static Transform pfWindow_ShipTrading {
		get { return GameHandler.instance.pfWindow_ShipTrading; }
	}

	/// <summary>
	/// Must run before Show; until then instanceDic is null.
	/// </summary>
	public static void Init_Static() {
		instanceDic = new Dictionary<ShipTrading, Window_ShipTrading>();
	}

	private ShipTrading shipTrading;
	/// <summary>
	/// The route being edited, kept across refreshes until SetRouteBtn.
	/// </summary>
	private Building_Port from;
	private Building_Port to;
	private List<Goods> goodsList;

	public void MyAwake(ShipTrading shipTrading) {
		Window_Storage.SetupWindow(transform, Hide_Instance);

		this.shipTrading = shipTrading;
		Structs.RouteInfo r = shipTrading.GetRouteInfo();
		from = (Building_Port)r.from;
		to = (Building_Port)r.to;
		goodsList = Window_NewRoute.CopyGoods(r.goodsList?.GetList());

		// Paired with Remove_Listener in Hide_Instance.
		Event_Speaker.Add_Listener(Event_Callback, "Window_ShipTrading");

		Show_Instance();
	}

	public void Event_Callback(Event_Trigger trigger, object obj) {
		switch (trigger) {
			case Event_Trigger.ShipTrading_GrabGoods:
			case Event_Trigger.ShipTrading_DropGoods:
			case Event_Trigger.ShipTrading_Upgraded:
				if (obj == shipTrading) Refresh();
				break;
		}
	}

	/// <summary>
	/// Rebuilds the whole window, as Window_AirshipStorage does.
	/// </summary>
	private void Show_Instance() {
		transform.Find("Title").GetComponent<Text>().text = shipTrading.Name;

		// The grid shows what the ship carries; a click adds that goods to the route being edited.
		Window_NewRoute.ShowGoodsGrid(transform.Find("GoodsContainer"), GameHandler.instance.pfWindow_ShipTrading_GoodsItem, goodsList, Refresh, shipTrading.GetCarryingAmount);

		//Storage
		transform.Find("StorageMaxText").GetComponent<Text>().text = shipTrading.GetStorageMax() + "/" + shipTrading.GetStorageMaxTotal();
		transform.Find("AddMaxBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			shipTrading.AddStorageMax(5);
			Refresh();
		};
		transform.Find("DelMaxBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			shipTrading.DelStorageMax(5);
			Refresh();
		};

		transform.Find("Tier").GetComponent<Text>().text = "Tier " + shipTrading.GetTierString();
		transform.Find("UpgradeBtn").gameObject.SetActive(shipTrading.CanUpgradeIgnoreCosts());
		transform.Find("UpgradeBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			if (shipTrading.TryUpgrade()) {
				Tooltip_Cost.HideTip();
			}
		};
		Tooltip_Cost.AddTip(transform.Find("UpgradeBtn"), shipTrading.GetUpgradeCost());

		//Route
		Transform routeInspector = transform.Find("RouteInspector");
		Window_NewRoute.ShowRouteEnds(routeInspector, from, to, delegate (Building building) {
			from = AsPort(building) ?? from;
			Refresh();
		}, delegate (Building building) {
			to = AsPort(building) ?? to;
			Refresh();
		});
		Window_NewRoute.ShowGoodsSlots(routeInspector, goodsList, Refresh);
		transform.Find("SetRouteBtn").Find("Text").GetComponent<Text>().text = shipTrading.HasRoute() ? "EDIT ROUTE" : "NEW ROUTE";
		transform.Find("SetRouteBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			if (!Window_NewRoute.IsRouteComplete(from, to, goodsList)) return;
			shipTrading.Setup(from, to, new GoodsGroup(Window_NewRoute.CopyGoods(goodsList)), true, true);
			Refresh();
		};
	}

	private static Building_Port AsPort(Building building) {
		if (!(building is Building_Port)) Tooltip_UI_Warning.ShowWarning("Ships only travel between Ports", 1.5f);
		return building as Building_Port;
	}

	public void SendToTop() {
		Window_Handler.SendToTop(transform);
	}

	public static void Show(ShipTrading shipTrading) {
		// An open window for this ship is refreshed rather than duplicated.
		if (instanceDic.TryGetValue(shipTrading, out Window_ShipTrading instance)) {
			instance.Refresh();
		} else {
			instance = Instantiate(pfWindow_ShipTrading).gameObject.GetComponent<Window_ShipTrading>();
			instanceDic[shipTrading] = instance;
			instance.MyAwake(shipTrading);
		}
		instance.SendToTop();
	}

	/// <summary>
	/// Also drops a port pick still waiting, so the next world click opens windows again.
	/// </summary>
	private void Hide_Instance() {
		instanceDic.Remove(shipTrading);
		Event_Speaker.Remove_Listener(Event_Callback, "Window_ShipTrading");
		GameState.SetSelectBuilding(null);
		Destroy(gameObject);
	}

	public void Refresh() {
		Show_Instance();
	}
}

/*
 * Loads the airship's current route into local fields, lets the player change its ends and goods,
 * and writes them back only on Confirm. The goods are a copy, so leaving without Confirm changes
 * nothing on the airship.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Route editor of an airship storage, opened from its Window_AirshipStorage. A single object in
/// the scene, hidden until Show. Confirm sets the route and reopens the airship's window.
/// </summary>
public class Window_NewRouteAirshipStorage : MonoBehaviour {

	private static Window_NewRouteAirshipStorage instance;

	/// <summary>
	/// Set on each Show; Confirm and Refresh both read it.
	/// </summary>
	private AirshipStorage airship;
	private Building from;
	private Building to;
	private List<Goods> goodsList;

	private void Awake() {
		instance = this;
		Window_Storage.SetupSceneWindow(transform, Hide_Instance);
		transform.Find("ConfirmBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			// Stops here with a warning if either end or the goods are missing.
			if (!Window_NewRoute.IsRouteComplete(from, to, goodsList)) return;
			airship.Setup(from, to, new GoodsGroup(goodsList), true, true);
			Hide_Instance();
			Window_AirshipStorage.Show(airship);
		};
		gameObject.SetActive(false);
	}

	private void Show_Instance(AirshipStorage airship) {
		this.airship = airship;
		Structs.RouteInfo r = airship.GetRouteInfo();
		from = r.from;
		to = r.to;
		// With no goods group the ?. yields null, and CopyGoods then returns an empty list.
		goodsList = Window_NewRoute.CopyGoods(r.goodsList?.GetList());
		gameObject.SetActive(true);
		Refresh();
		Window_Handler.SendToTop(transform);
	}

	private void Refresh() {
		transform.Find("Title").GetComponent<Text>().text = airship.Name;
		Window_NewRoute.ShowRouteEnds(transform, from, to, delegate (Building building) {
			if (Window_NewRoute.CanBeFrom(building)) from = building;
			Refresh();
		}, delegate (Building building) {
			if (Window_NewRoute.CanBeTo(building)) to = building;
			Refresh();
		});
		if (from != null && to != null) GameState.PrintRouteGhost(from, to);
		else GameState.HideRouteGhost();

		// No count function is passed, so the items show no stock numbers.
		Window_NewRoute.ShowGoodsGrid(transform.Find("GoodsContainer"), GameHandler.instance.pfWindow_AirshipStorage_GoodsItem, goodsList, Refresh, null);
		Window_NewRoute.ShowGoodsSlots(transform, goodsList, Refresh);
	}

	private void Hide_Instance() {
		gameObject.SetActive(false);
		GameState.HideRouteGhost();
		// Cancels a building pick still waiting from FromBtn or ToBtn.
		GameState.SetSelectBuilding(null);
	}

	public static void Show(AirshipStorage airship) {
		instance.Show_Instance(airship);
	}
}

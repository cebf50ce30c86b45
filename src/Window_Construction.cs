/*
 * Opens at most one construction panel per building and tracks it in instanceDic. Show_Instance
 * rebuilds the goods rows and one row per entry in the shared airship list, joins their redraw
 * delegates into updateRows and draws them once. Window_Storage's shared building callback then
 * uses Refresh, updateRows and Hide_Instance to redraw the panel or close it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// Panel for one Building_Construction: its construction goods and one row per construction
/// airship, idle or busy.
/// </summary>
public class Window_Construction : MonoBehaviour {
	/// <summary>
	/// Keyed by building. Hide_Instance removes the entry, so the next Show builds a fresh window.
	/// </summary>
	public static Dictionary<Building_Construction, Window_Construction> instanceDic;

	/// <summary>
	/// Must run before Show, which reads instanceDic.
	/// </summary>
	public static void Init_Static() {
		instanceDic = new Dictionary<Building_Construction, Window_Construction>();
	}

	public Building_Construction building;
	MyUtils.DelVoid updateRows;

	public void MyAwake(Building_Construction building) {
		Window_Storage.SetupWindow(transform, Hide_Instance);
		Event_Speaker.Add_Listener(Event_Callback, "Window_Construction");
		Show_Instance(building);
	}

	public void Event_Callback(Event_Trigger trigger, object obj) {
		Window_Storage.Event_Callback_Building(trigger, obj, building, Refresh, updateRows, Hide_Instance);
	}

	private void Show_Instance(Building_Construction building) {
		this.building = building;
		updateRows = Window_Storage.ShowStorage(transform, GameHandler.instance.pfWindow_Construction_GoodsItem, building, Goods.GetAllConstructionTypes());
		// The airship list is static on Building_Construction, so every construction panel lists
		// the same airships. Each row's delegate captures its Text and airship and rewrites Idle
		// or Busy whenever updateRows runs.
		updateRows += Window_Storage.ShowRows(transform.Find("AirshipContainer"), GameHandler.instance.pfWindow_Construction_AirshipItem, Building_Construction.airshipList, "Airship", 1, 30, (item, airship) => {
			Text state = item.Find("Text").GetComponent<Text>();
			return delegate () { state.text = airship.IsIdle() ? "Idle" : "Busy"; };
		});
		// Draws the first values; later redraws come through the callback.
		updateRows?.Invoke();
		Window_Storage.ShowBuilding(transform, building, Refresh);
	}

	public void SendToTop() { Window_Handler.SendToTop(transform); }

	/// <summary>
	/// A building has at most one window; showing it again refreshes and raises it.
	/// </summary>
	public static void Show(Building_Construction building) {
		if (instanceDic.TryGetValue(building, out Window_Construction instance)) { instance.Refresh(); }
		else {
			instance = Instantiate(GameHandler.instance.pfWindow_Construction).gameObject.GetComponent<Window_Construction>();
			instanceDic[building] = instance;
			instance.MyAwake(building);
		}
		instance.SendToTop();
	}

	private void Hide_Instance() {
		instanceDic.Remove(building);
		// Unregisters before destroying, so the listener no longer reaches this window.
		Event_Speaker.Remove_Listener(Event_Callback, "Window_Construction");
		Destroy(gameObject);
	}

	public void Refresh() { Show_Instance(building); }
}

using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// Panel for one Building_Port: like Window_Storage, a row per storable good.
/// </summary>
public class Window_Port : MonoBehaviour {
	public static Dictionary<Building_Port, Window_Port> instanceDic;

	/// <summary>
	/// Must run before Show, which reads instanceDic.
	/// </summary>
	public static void Init_Static() {
		instanceDic = new Dictionary<Building_Port, Window_Port>();
	}

	public Building_Port building;
	MyUtils.DelVoid updateRows;

	public void MyAwake(Building_Port building) {
		Window_Storage.SetupWindow(transform, Hide_Instance);
		Event_Speaker.Add_Listener(Event_Callback, "Window_Port");
		Show_Instance(building);
	}

	public void Event_Callback(Event_Trigger trigger, object obj) {
		Window_Storage.Event_Callback_Building(trigger, obj, building, Refresh, updateRows, Hide_Instance);
	}

	private void Show_Instance(Building_Port building) {
		this.building = building;
		updateRows = Window_Storage.ShowStorage(transform, GameHandler.instance.pfWindow_Port_GoodsItem, building, Goods.GetAllGoodTypes_Storage());
		updateRows?.Invoke();
		Window_Storage.ShowBuilding(transform, building, Refresh);
	}

	public void SendToTop() { Window_Handler.SendToTop(transform); }

	/// <summary>
	/// A building has at most one window; showing it again refreshes and raises it.
	/// </summary>
	public static void Show(Building_Port building) {
		if (instanceDic.TryGetValue(building, out Window_Port instance)) { instance.Refresh(); }
		else {
			instance = Instantiate(GameHandler.instance.pfWindow_Port).gameObject.GetComponent<Window_Port>();
			instanceDic[building] = instance;
			instance.MyAwake(building);
		}
		instance.SendToTop();
	}

	private void Hide_Instance() {
		instanceDic.Remove(building);
		Event_Speaker.Remove_Listener(Event_Callback, "Window_Port");
		Destroy(gameObject);
	}

	public void Refresh() { Show_Instance(building); }
}

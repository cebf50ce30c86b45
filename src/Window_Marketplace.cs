using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// Panel for one Building_Marketplace: its stock of need goods and its transporters, idle out of
/// all.
/// </summary>
public class Window_Marketplace : MonoBehaviour {
	public static Dictionary<Building_Marketplace, Window_Marketplace> instanceDic;

	/// <summary>
	/// Must run before Show, which reads instanceDic.
	/// </summary>
	public static void Init_Static() {
		instanceDic = new Dictionary<Building_Marketplace, Window_Marketplace>();
	}

	public Building_Marketplace building;
	MyUtils.DelVoid updateRows;

	public void MyAwake(Building_Marketplace building) {
		Window_Storage.SetupWindow(transform, Hide_Instance);
		Event_Speaker.Add_Listener(Event_Callback, "Window_Marketplace");
		Show_Instance(building);
	}

	public void Event_Callback(Event_Trigger trigger, object obj) {
		Window_Storage.Event_Callback_Building(trigger, obj, building, Refresh, updateRows, Hide_Instance);
	}

	private void Show_Instance(Building_Marketplace building) {
		this.building = building;
		Text transporters = transform.Find("Transporters").GetComponent<Text>();
		updateRows = Window_Storage.ShowStorage(transform, GameHandler.instance.pfWindow_Marketplace_GoodsItem, building, GoodsType.allNeedsTypes);
		updateRows += delegate () {
			transporters.text = building.idleTransporters + "/" + (building.idleTransporters + building.unitList.Count);
		};
		updateRows?.Invoke();
		Window_Storage.ShowBuilding(transform, building, Refresh);
	}

	public void SendToTop() { Window_Handler.SendToTop(transform); }

	/// <summary>
	/// A building has at most one window; showing it again refreshes and raises it.
	/// </summary>
	public static void Show(Building_Marketplace building) {
		if (instanceDic.TryGetValue(building, out Window_Marketplace instance)) { instance.Refresh(); }
		else {
			instance = Instantiate(GameHandler.instance.pfWindow_Marketplace).gameObject.GetComponent<Window_Marketplace>();
			instanceDic[building] = instance;
			instance.MyAwake(building);
		}
		instance.SendToTop();
	}

	private void Hide_Instance() {
		instanceDic.Remove(building);
		Event_Speaker.Remove_Listener(Event_Callback, "Window_Marketplace");
		Destroy(gameObject);
	}

	public void Refresh() { Show_Instance(building); }
}

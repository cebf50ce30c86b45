using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// Panel for one Building_Delivery. The building keeps no goods, so its rows are today's
/// contracts, each counting the goods delivered out of those ordered.
/// </summary>
public class Window_Delivery : MonoBehaviour {
	public static Dictionary<Building_Delivery, Window_Delivery> instanceDic;

	/// <summary>
	/// Must run before Show, which reads instanceDic.
	/// </summary>
	public static void Init_Static() {
		instanceDic = new Dictionary<Building_Delivery, Window_Delivery>();
	}

	public Building_Delivery building;
	MyUtils.DelVoid updateRows;

	public void MyAwake(Building_Delivery building) {
		Window_Storage.SetupWindow(transform, Hide_Instance);
		Event_Speaker.Add_Listener(Event_Callback, "Window_Delivery");
		Show_Instance(building);
	}

	public void Event_Callback(Event_Trigger trigger, object obj) {
		Window_Storage.Event_Callback_Building(trigger, obj, building, Refresh, updateRows, Hide_Instance);
		// New_Day makes today's contracts; the late broadcast comes after it.
		if (trigger == Event_Trigger.New_Day_Late) { Refresh(); }
	}

	private void Show_Instance(Building_Delivery building) {
		this.building = building;
		updateRows = Window_Storage.ShowRows(transform.Find("GoodsContainer"), GameHandler.instance.pfWindow_Delivery_GoodsItem, Contract.activeContractList, "Contract", 5, 30, (item, contract) =>
			Window_Storage.ShowGoods(item, contract.GetGoodsType(), () => contract.GetGoodsGrabbed().amt + "/" + contract.GetGoods().amt));
		updateRows?.Invoke();
		Window_Storage.ShowBuilding(transform, building, Refresh);
	}

	public void SendToTop() { Window_Handler.SendToTop(transform); }

	/// <summary>
	/// A building has at most one window; showing it again refreshes and raises it.
	/// </summary>
	public static void Show(Building_Delivery building) {
		if (instanceDic.TryGetValue(building, out Window_Delivery instance)) { instance.Refresh(); }
		else {
			instance = Instantiate(GameHandler.instance.pfWindow_Delivery).gameObject.GetComponent<Window_Delivery>();
			instanceDic[building] = instance;
			instance.MyAwake(building);
		}
		instance.SendToTop();
	}

	private void Hide_Instance() {
		instanceDic.Remove(building);
		Event_Speaker.Remove_Listener(Event_Callback, "Window_Delivery");
		Destroy(gameObject);
	}

	public void Refresh() { Show_Instance(building); }
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// Panel for one Building_House: its workers, its stock of need goods and, per need, the share of
/// the wait left before it next consumes.
/// </summary>
public class Window_House : MonoBehaviour {
	public static Dictionary<Building_House, Window_House> instanceDic;

	/// <summary>
	/// Must run before Show, which reads instanceDic.
	/// </summary>
	public static void Init_Static() {
		instanceDic = new Dictionary<Building_House, Window_House>();
	}

	public Building_House building;
	MyUtils.DelVoid updateRows;

	public void MyAwake(Building_House building) {
		Window_Storage.SetupWindow(transform, Hide_Instance);
		Event_Speaker.Add_Listener(Event_Callback, "Window_House");
		Show_Instance(building);
	}

	public void Event_Callback(Event_Trigger trigger, object obj) {
		Window_Storage.Event_Callback_Building(trigger, obj, building, Refresh, updateRows, Hide_Instance);
	}

	private void Show_Instance(Building_House building) {
		this.building = building;
		transform.Find("WorkerIcon").GetComponent<Image>().sprite = building.GetIconSprite();
		Text workers = transform.Find("Workers").GetComponent<Text>();
		GameObject starving = transform.Find("Starving").gameObject;
		updateRows = Window_Storage.ShowStorage(transform, GameHandler.instance.pfWindow_House_GoodsItem, building, building.GetNeedsGoodsType());
		updateRows += Window_Storage.ShowRows(transform.Find("NeedsContainer"), GameHandler.instance.pfWindow_House_NeedsItem, building.needs, "Need", 1, 30, (item, need) =>
			Window_Storage.ShowGoods(item, need.need.goodsType, () => Mathf.RoundToInt(need.GetPercent() * 100) + "%"));
		updateRows += delegate () {
			workers.text = building.workerCount + "/" + building.workerCountMax;
			starving.SetActive(building.IsStarving());
		};
		updateRows?.Invoke();
		Window_Storage.ShowBuilding(transform, building, Refresh);
	}

	public void SendToTop() { Window_Handler.SendToTop(transform); }

	/// <summary>
	/// A building has at most one window; showing it again refreshes and raises it.
	/// </summary>
	public static void Show(Building_House building) {
		if (instanceDic.TryGetValue(building, out Window_House instance)) { instance.Refresh(); }
		else {
			instance = Instantiate(GameHandler.instance.pfWindow_House).gameObject.GetComponent<Window_House>();
			instanceDic[building] = instance;
			instance.MyAwake(building);
		}
		instance.SendToTop();
	}

	private void Hide_Instance() {
		instanceDic.Remove(building);
		Event_Speaker.Remove_Listener(Event_Callback, "Window_House");
		Destroy(gameObject);
	}

	public void Refresh() { Show_Instance(building); }
}

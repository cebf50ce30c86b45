using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// Panel for one Building_Crafter, rebuilt on each Refresh and closed when its building is
/// demolished. Window_Lab and Window_WasteDisposal are its specialised copies.
/// </summary>
public class Window_Crafter : MonoBehaviour {
	public static Dictionary<Building_Crafter, Window_Crafter> instanceDic;
	public static Transform pfWindow_Crafter {
		get { return GameHandler.instance.pfWindow_Crafter; }
	}

	/// <summary>
	/// Must run before Show, which reads instanceDic.
	/// </summary>
	public static void Init_Static() {
		instanceDic = new Dictionary<Building_Crafter, Window_Crafter>();
	}

	public Building_Crafter building;
	// Storage_Changed only marks the counts dirty; the next Time_Tick redraws them once.
	MyUtils.DelVoid updateStorage; bool refreshStorage;
	Transform speedContainer;
	FunctionUpdater sleepFuncUpdater;

	public void MyAwake(Building_Crafter building) {
		Window_Storage.SetupWindow(transform, Hide_Instance);
		speedContainer = transform.Find("Speed");
		Event_Speaker.Add_Listener(Event_Callback, "Window_Crafter");

		Color color = new Color(1, 1, 1, 1);
		float alpha = 1f; float alphaChanger = 2;
		Image sleepIcon = transform.Find("SleepBtn").Find("SleepIcon").Find("IconBack").GetComponent<Image>();
		sleepFuncUpdater = FunctionUpdater.NewFunc(delegate () {
			// The alpha ping-pongs between 0 and 1; at a bound the direction flips and the step is undone.
			alpha += alphaChanger * Time.deltaTime;
			if (alpha <= 0 || alpha >= 1) {
				alphaChanger *= -1;
				alpha += alphaChanger * Time.deltaTime;
			}
			color.a = alpha;
			sleepIcon.color = color;
			return false;
		}, "Crafter_SleepIcon");
		// Show_Instance resumes it only while the building is sleeping.
		sleepFuncUpdater.PauseFunc();

		Show_Instance(building);
	}

	public void Event_Callback(Event_Trigger trigger, object obj) {
		switch (trigger) {
			case Event_Trigger.Blueprint_Assigned:
			case Event_Trigger.Blueprint_Created:
			case Event_Trigger.Blueprint_Deleted:
			case Event_Trigger.Building_Upgraded:
			case Event_Trigger.Building_Constructed:
			case Event_Trigger.WorkerRoute_Added:
			case Event_Trigger.WorkerRoute_ChangedWorkers:
			case Event_Trigger.WorkerRoute_Removed:
			case Event_Trigger.WorkerRoute_Upgraded:
			case Event_Trigger.WorkerRoute_ChangedGoods:
				Refresh(); break;
			case Event_Trigger.Storage_Changed:
				if ((Building)obj == building) { refreshStorage = true; }
				break;
			case Event_Trigger.Time_Tick:
				if (refreshStorage) { updateStorage?.Invoke(); refreshStorage = false; }
				break;
			case Event_Trigger.Building_Demolished:
				if (obj == building) { Hide_Instance(); }
				break;
			case Event_Trigger.Time_Tick_10:
				ShowSpeed(speedContainer, building.GetCraftingSpeed());
				break;
		}
	}

	private void Show_Instance(Building_Crafter building) {
		this.building = building;
		transform.Find("Title").GetComponent<Text>().text = "" + building.Name;
		Crafting.Recipe recipe = building.GetRecipe();
		updateStorage = ShowGoods(transform.Find("InputContainer"), recipe.input);
		updateStorage += ShowGoods(transform.Find("OutputContainer"), recipe.output);
		updateStorage?.Invoke();
		Window_Storage.ShowRoutes(transform, building);

		// Tier is stored zero-based and shown one-based.
		transform.Find("GoodsType").GetComponent<Text>().text = recipe.NameReadable + ", Tier " + (building.tier + 1);
		Transform blueprints = transform.Find("Blueprints");
		blueprints.Find("NewBlueprintBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			Window_BlueprintMaker.Show(recipe);
		};
		blueprints.Find("DefaultBlueprintBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			// Saved as a clone, so the recipe's default stays untouched.
			if (Crafting.HasDefaultBlueprint(recipe)) { Crafting.GetDefaultBlueprint_Clone(recipe).Save_File(); }
			else { blueprints.Find("DefaultBlueprintBtn").gameObject.SetActive(false); }
		};
		if (Assistant.IsEnabled() && !Assistant.CanShowDefaultBlueprintButton(recipe)) { blueprints.Find("DefaultBlueprintBtn").gameObject.SetActive(false); }
		Transform container = blueprints.Find("Container");
		foreach (Transform child in container) { Destroy(child.gameObject); }
		List<Crafting.Blueprint> blueprintList = Crafting.GetAllBlueprints(recipe);
		for (int i = 0; i < blueprintList.Count; i++) {
			Crafting.Blueprint blueprint = blueprintList[i];
			Transform blueprintTrans = Instantiate(GameHandler.instance.pfWindow_Crafter_BlueprintItem);
			blueprintTrans.SetParent(container, false);
			blueprintTrans.localPosition = new Vector3(0, -18 * i, 0);
			// Numbered so each row can be told apart by name.
			blueprintTrans.name = "Blueprint" + (i + 1);
			blueprintTrans.Find("Button").GetComponent<Button_UI>().ClickFunc = delegate () {
				building.SetBlueprint(blueprint);
			};
			blueprintTrans.Find("Speed").GetComponent<Text>().text = Crafting.GetBlueprintSpeedNumber_Rounded(blueprint).ToString();
			blueprintTrans.Find("Selected").gameObject.SetActive(blueprint == building.GetBlueprint());
			blueprintTrans.Find("Text").GetComponent<Text>().text = blueprint.Name;
			blueprintTrans.Find("EditBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
				Window_BlueprintMaker.Edit(blueprint);
			};
			blueprintTrans.Find("DeleteBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
				Question_Dialog.Show("Delete Blueprint?", delegate () {
					// Checked on confirming: a blueprint some crafter runs stays.
					foreach (Building_Crafter crafter in Building_Crafter.instanceList) {
						if (crafter.GetBlueprint() == blueprint) {
							Tooltip_UI_Warning.ShowWarning("Blueprint is in use by a Building, cannot delete!", 1.5f);
							return;
						}
					}
					Crafting.DeleteBlueprint(blueprint);
				});
			};
		}

		ShowSpeed(speedContainer, building.GetCraftingSpeed());
		Tooltip_UI.AddTip(transform.Find("SpeedBtn"), "Outputs per Day");
		Window_Storage.ShowUpgradeAndSleep(transform, building, Refresh);
		if (building.IsSleeping()) { sleepFuncUpdater.ResumeFunc(); }
		else { sleepFuncUpdater.PauseFunc(); }
		UICanvas.RefreshMousePointer();
	}

	/// <summary>
	/// One row per recipe item, showing its stored count out of its maximum. The returned delegate
	/// redraws the counts.
	/// </summary>
	private MyUtils.DelVoid ShowGoods(Transform container, List<Crafting.Recipe.Item> items) {
		return Window_Storage.ShowRows(container, GameHandler.instance.pfWindow_Crafter_GoodsItem, items, "Goods", 1, 40, (itemTrans, item) => {
			GoodsType goodsType = item.goods.type;
			return Window_Storage.ShowGoods(itemTrans, goodsType, () => building.GetStorageCount(goodsType) + "/" + building.GetStorageMax(goodsType));
		});
	}

	/// <summary>
	/// Speed rows run right to left, 40 apart; none while speed is null. Window_BlueprintMaker
	/// shows its blueprint's speed through this too.
	/// </summary>
	public static void ShowSpeed(Transform speedContainer, Crafting.BlueprintSpeed speed) {
		foreach (Transform child in speedContainer) { Destroy(child.gameObject); }
		if (speed == null) return;
		for (int i = 0; i < speed.goodsType.Length; i++) {
			RectTransform itemTrans = (RectTransform)Instantiate(GameHandler.instance.pfWindow_Crafter_SpeedItem);
			itemTrans.SetParent(speedContainer, false);
			itemTrans.anchoredPosition = new Vector2(-40 * i, 0);
			itemTrans.Find("Sprite").GetComponent<Image>().sprite = Goods.GetSprite(speed.goodsType[i]);
			itemTrans.Find("Count").GetComponent<Text>().text = speed.speed[i].ToString();
		}
	}

	public void SendToTop() { Window_Handler.SendToTop(transform); }

	/// <summary>
	/// A building has at most one window; showing it again refreshes and raises it.
	/// </summary>
	public static void Show(Building_Crafter building) {
		if (instanceDic.TryGetValue(building, out Window_Crafter instance)) { instance.Refresh(); }
		else {
			instance = Instantiate(pfWindow_Crafter).gameObject.GetComponent<Window_Crafter>();
			instanceDic[building] = instance;
			instance.MyAwake(building);
		}
		instance.SendToTop();
	}

	private void Hide_Instance() {
		instanceDic.Remove(building);
		Event_Speaker.Remove_Listener(Event_Callback, "Window_Crafter");
		FunctionUpdater.DestroyFunc(sleepFuncUpdater);
		Destroy(gameObject);
	}

	public void Refresh() { Show_Instance(building); }
}

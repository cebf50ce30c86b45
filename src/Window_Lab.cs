/*
 * Shows one UI window per lab building and keeps it in sync with game events. Windows are kept in
 * a static dictionary keyed by building, so opening a lab that already has a window refreshes that
 * window instead of creating a second one. Show instantiates the prefab and calls MyAwake, which
 * wires drag and close, registers the event listener, builds the pulsing sleep-icon updater, then
 * calls Show_Instance. Show_Instance destroys and re-creates every dynamic row (goods, routes,
 * blueprints, speed) and rebinds all buttons, and Refresh simply reruns it. Init_Static must run
 * before any static lookup, because instanceDic starts out null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

public class Window_Lab : MonoBehaviour {
	/// <summary>
	/// Holds every open window, keyed by its building. Entries are added in Show and removed only
	/// in Hide_Instance, so a key is present exactly while that window exists.
	/// </summary>
	public static Dictionary<Building_Lab, Window_Lab> instanceDic;
	public static Transform pfWindow_Lab {
		get { return GameHandler.instance.pfWindow_Lab; }
	}

	public static void Init_Static() {
		instanceDic = new Dictionary<Building_Lab, Window_Lab>();
	}

	public Building_Lab building;
	MyUtils.DelVoid refreshProgress;
	/// <summary>
	/// updateStorage is a multicast delegate rebuilt by Show_Instance, with one entry per input and
	/// output label. refreshStorage is a dirty flag: Storage_Changed only sets it, and the next
	/// Time_Tick applies it once, so a burst of storage changes costs one label update per tick.
	/// </summary>
	MyUtils.DelVoid updateStorage; bool refreshStorage;
	Transform speedContainer;
	FunctionUpdater sleepFuncUpdater;
	/// <summary>
	/// Call this once, right after instantiating the prefab. It ends by filling the window through
	/// Show_Instance.
	/// </summary>
	public void MyAwake(Building_Lab building) {
		transform.SetParent(UICanvas.uiCanvas.transform, false);
		UICanvas.Center(transform);
		transform.Find("Title").Find("DragArea").GetComponent<Button_Drag>().MouseDownOnceFunc = delegate(){
			Window_Handler.SendToTop(transform);
		};
		transform.Find("CloseBtn").GetComponent<Button_UI>().ClickFunc = delegate(){
			transform.Find("CloseBtn").GetComponent<Button_UI>().Manual_OnPointerExit();
			Hide_Instance();
		};
		transform.Find("Title").Find("DragArea").GetComponent<Button_Drag>().myCanvas = UICanvas.uiCanvas;
		speedContainer = transform.Find("Speed");
		// The same callback and key are passed to Remove_Listener in Hide_Instance; both must
		// match for the listener to be removed.
		Event_Speaker.Add_Listener(Event_Callback, "Window_Lab");

		Color color = new Color(1,1,1,1);
		// Alpha moves 2 units per second, so one fade between 1 and 0 takes about half a second.
		// When a step reaches or passes a bound, the direction flips and the step is re-applied in
		// the new direction. Example: 0.99 plus 2×0.016 gives 1.022, the direction flips, and
		// 1.022 minus 0.032 gives 0.99.
		float alpha = 1f; float alphaChanger = 2;
		Image sleepIcon = transform.Find("SleepBtn").Find("SleepIcon").Find("IconBack").GetComponent<Image>();
		sleepFuncUpdater = FunctionUpdater.NewFunc(
			delegate () {
				alpha += alphaChanger * Time.deltaTime;
				if (alpha <= 0 || alpha >= 1) {
					alphaChanger *= -1;
					alpha += alphaChanger * Time.deltaTime;
				}
				color.a = alpha;
				sleepIcon.color = color;
				return false;
			}, "Crafter_SleepIcon");
		// Starts paused; Show_Instance resumes it only while the building is sleeping.
		sleepFuncUpdater.PauseFunc();

		Show_Instance(building);
	}

	public void Event_Callback(Event_Trigger trigger, object obj) {
		switch (trigger) {
			case Event_Trigger.Blueprint_Assigned:
			case Event_Trigger.Blueprint_Created:
			case Event_Trigger.Blueprint_Deleted:
			case Event_Trigger.Recipe_Assigned:
			case Event_Trigger.Building_Upgraded:
			case Event_Trigger.Building_Constructed:
			case Event_Trigger.WorkerRoute_Added:
			case Event_Trigger.WorkerRoute_ChangedWorkers:
			case Event_Trigger.WorkerRoute_Removed:
			case Event_Trigger.WorkerRoute_Upgraded:
			case Event_Trigger.WorkerRoute_ChangedGoods:
				Refresh(); break;
			case Event_Trigger.Storage_Changed:
				// The cast throws if a non-Building object arrives with this trigger. The
				// comparison is by reference against this window's building.
				if ((Building)obj == building) { refreshStorage = true; }
				break;
			case Event_Trigger.Time_Tick:
				// Progress refresh runs every tick, but storage labels update only when flagged.
				if (refreshStorage) { updateStorage?.Invoke(); refreshStorage = false; }
				refreshProgress?.Invoke();
				break;
			case Event_Trigger.Building_Demolished:
				if (obj == building) { Hide_Instance(); }
				break;
			// The speed display is rebuilt on the slower tick rather than every tick.
			case Event_Trigger.Time_Tick_10:
				UpdateSpeed();
				break;
		}
	}
	private void Show_Instance(Building_Lab building) {
		this.building = building;
		transform.Find("Title").GetComponent<Text>().text = "" + building.Name;
		Transform container = transform.Find("InputContainer");
		foreach (Transform child in container) { Destroy(child.gameObject); }
		// Cleared before rebuilding, so delegates that point at labels destroyed above do not pile
		// up across refreshes.
		updateStorage = null;
		Crafting.Recipe recipe = building.GetRecipe();
		if (recipe != null) {
			int row=0,column=0;
			for (int i=0;i<recipe.input.Count;i++){
				Crafting.Recipe.Item item = recipe.input[i];
				Transform itemTrans = Instantiate(GameHandler.instance.pfWindow_Lab_GoodsItem);
				itemTrans.SetParent(container, false);
				// Inputs fill a grid of three rows per column, 30 px apart, with columns 80 px
				// apart. Example: the fourth input (i=3) wraps to row 0, column 1, at (80, 0).
				itemTrans.localPosition = new Vector3(80*column,-30*row,0);
				Tooltip_UI.AddTip(itemTrans.Find("Sprite").gameObject.AddComponent<Button_UI>(), item.goods.type.NameReadable);
				itemTrans.Find("Sprite").GetComponent<Image>().sprite = Goods.GetSprite(item.goods.type);
				// Fresh locals on each iteration, so each closure updates its own label with its
				// own goods type.
				Text goodsCount = itemTrans.Find("Count").GetComponent<Text>(); GoodsType goodsType = item.goods.type;
				updateStorage += delegate() {
					goodsCount.text = building.GetStorageCount(goodsType).ToString();
				};
				row++; if (row >= 3) { row = 0; column++; }
			}
		}

		container = transform.Find("OutputContainer");
		foreach (Transform child in container) { Destroy(child.gameObject); }
		if (recipe != null){
			for (int i=0;i<recipe.output.Count;i++){
				Crafting.Recipe.Item item = recipe.output[i];
				Transform itemTrans = Instantiate(GameHandler.instance.pfWindow_Lab_GoodsItem);
				itemTrans.SetParent(container, false);
				// Outputs stack in a single column 40 px apart and show count/max instead of a
				// bare count.
				itemTrans.localPosition = new Vector3(0,-40*i,0);
				Tooltip_UI.AddTip(itemTrans.Find("Sprite").gameObject.AddComponent<Button_UI>(), item.goods.type.NameReadable);
				itemTrans.Find("Sprite").GetComponent<Image>().sprite = Goods.GetSprite(item.goods.type);
				Text goodsCount = itemTrans.Find("Count").GetComponent<Text>(); GoodsType goodsType = item.goods.type;
				updateStorage += delegate() {
					goodsCount.text = building.GetStorageCount(goodsType)+"/"+building.GetStorageMax(goodsType);
				};
			}
		}
		// Run once now so counts appear without waiting for a storage change and a tick.
		updateStorage?.Invoke();

		container = transform.Find("RouteContainer").Find("Container");
		foreach (Transform child in container) { Destroy(child.gameObject); }
		List<WorkerRoute> routes = WorkerRoute.GetWorkerRoutesContainingSortInputOutput(building);
		for (int i=0;i<routes.Count;i++){
			WorkerRoute workerRoute = routes[i];
			Transform routeItem = Instantiate(GameHandler.instance.pfWindow_Lab_RouteItem);
			routeItem.SetParent(container, false);
			routeItem.localPosition = new Vector3(0, -20 * i, 0);
			// Rows for routes leaving this building get a 90° arrow and one color; incoming rows
			// get -90° and another color. The name shown is always the building at the other end.
			routeItem.Find("Arrow").localEulerAngles = new Vector3(0, 0, workerRoute.from == building ? 90 : -90);
			routeItem.Find("Arrow").GetComponent<Image>().color = workerRoute.from == building ? new Color(.8235294f,.5529412f,.1294118f) : new Color(.1843137f,.3960784f,1);
			routeItem.Find("Building").GetComponent<Text>().text = workerRoute.from == building ? workerRoute.to.Name : workerRoute.from.Name;
			// All five goods slots are first reset to empty grey, then the route's goods overwrite
			// the first slots in order.
			for (int j=0;j<5;j++){
				routeItem.Find("Goods" + (j + 1)).GetComponent<Image>().sprite = null;
				routeItem.Find("Goods" + (j + 1)).GetComponent<Image>().color = new Color(.4f,.4f,.4f,1);
			}
			for (int j=0;j<workerRoute.goodsList.Count;j++){
				routeItem.Find("Goods" + (j + 1)).GetComponent<Image>().sprite = workerRoute.goodsList[j].GetSprite();
				routeItem.Find("Goods" + (j + 1)).GetComponent<Image>().color = new Color(1,1,1);
			}
			routeItem.Find("Workers").GetComponent<Text>().text = ""+workerRoute.GetWorkerCount();
			routeItem.Find("WorkerIcon").GetComponent<Image>().sprite = workerRoute.GetWorkerIcon();
			// With exactly one worker, the remove button gets the close sprite, matching the
			// "Delete route" tooltip set below.
			if (workerRoute.GetWorkerCount() == 1) { routeItem.Find("DelWorkerBtn").GetComponent<Image>().sprite = SpriteHolder.i.closeBtn; }
			routeItem.Find("AddWorkerBtn").GetComponent<Button_UI>().ClickFunc = delegate(){
				workerRoute.AddWorker();
			};
			routeItem.Find("DelWorkerBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
				workerRoute.DelWorker(true);
				// The sprite is updated in place after removal; at zero workers the tooltip is
				// hidden.
				if (workerRoute.GetWorkerCount() == 1) {
					routeItem.Find("DelWorkerBtn").GetComponent<Image>().sprite = SpriteHolder.i.closeBtn;
				}
				if (workerRoute.GetWorkerCount() <= 0) { Tooltip_UI.HideTip(); }
			};
			routeItem.Find("UpgradeBtn").gameObject.SetActive(workerRoute.CanUpgradeIgnoreCosts());
			routeItem.Find("UpgradeBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
				if (workerRoute.TryUpgrade()) {
					Tooltip_Cost.HideTip();
				}
			};
			Tooltip_Cost.AddTip(routeItem.Find("UpgradeBtn"), workerRoute.GetUpgradeCost(),title: "Upgrade Route");
			Tooltip_Cost.AddTip(routeItem.Find("AddWorkerBtn"), workerRoute.GetSingleWorkerCost(),title: "Add Worker");
			Tooltip_UI.AddTip(routeItem.Find("DelWorkerBtn"), workerRoute.GetWorkerCount() > 1 ? "Remove Worker" : "Delete route");
			routeItem.Find("EditGoodsBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
				Window_NewRoute.Show(workerRoute);
			};
			routeItem.Find("CenterBuilding").GetComponent<Button_UI>().ClickFunc = delegate () {
				GameHandler.MoveCamera((workerRoute.from == building ? workerRoute.to : workerRoute.from).GetCenterWorldPosition(), 40f);
			};
		}
		// Content height is 20 px per route row, so the scroll area matches the rows. Example: 6
		// routes give 120 px, and the scrollbar shows because there are more than four.
		container.GetComponent<RectTransform>().sizeDelta = new Vector3(295, 0 + 20 * routes.Count);
		transform.Find("Scrollbar").gameObject.SetActive(routes.Count > 4);

		container = transform.Find("Blueprints").Find("Container");
		foreach (Transform child in container) { Destroy(child.gameObject); }
		if (recipe != null) {
			// The tier is stored zero-based and displayed one-based.
			transform.Find("GoodsType").GetComponent<Text>().text = building.researchSingle + ", Tier " + (building.tier + 1);
			transform.Find("Blueprints").Find("NewBlueprintBtn").gameObject.SetActive(true);
			transform.Find("Blueprints").Find("DefaultBlueprintBtn").gameObject.SetActive(true);
			transform.Find("Blueprints").Find("NewBlueprintBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
				Window_BlueprintMaker.Show(recipe, null);
			};
			List<Crafting.Blueprint> blueprintList = Crafting.GetAllBlueprints(recipe);
			transform.Find("Blueprints").Find("DefaultBlueprintBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
				// Saves a clone of the recipe's default blueprint when one exists; otherwise the
				// button hides itself.
				if (Crafting.HasDefaultBlueprint(recipe)) {
					Crafting.Blueprint defaultBP = Crafting.GetDefaultBlueprint_Clone(recipe);
					defaultBP.Save_File();
				}
				else transform.Find("Blueprints").Find("DefaultBlueprintBtn").gameObject.SetActive(false);
			};
			// While the assistant is enabled, it can hide the default-blueprint button for this
			// recipe.
			if (Assistant.IsEnabled() && !Assistant.CanShowDefaultBlueprintButton(recipe)) { transform.Find("Blueprints").Find("DefaultBlueprintBtn").gameObject.SetActive(false); }
			for (int i=0;i<blueprintList.Count;i++){
				Transform blueprintTrans = Instantiate(GameHandler.instance.pfWindow_Lab_BlueprintItem);
				blueprintTrans.SetParent(container,false);
				blueprintTrans.localPosition = new Vector3(0,-18*i,0);
				Crafting.Blueprint blueprint = blueprintList[i];
				blueprintTrans.Find("Button").GetComponent<Button_UI>().ClickFunc = delegate () {
					building.SetBlueprint(blueprint);
				};
				blueprintTrans.Find("Speed").GetComponent<Text>().text = Crafting.GetBlueprintSpeedNumber_Rounded(blueprint).ToString();
				// The selection marker uses reference equality with the building's current
				// blueprint.
				blueprintTrans.Find("Selected").gameObject.SetActive(blueprint == building.GetBlueprint());
				blueprintTrans.Find("Text").GetComponent<Text>().text = blueprint.Name;
				blueprintTrans.Find("EditBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
					Window_BlueprintMaker.Edit(blueprint);
				};
				blueprintTrans.Find("DeleteBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
					Question_Dialog.Show("Delete Blueprint?", delegate () {
						// The in-use check runs when the dialog is confirmed, not when the row was
						// built, so it sees the current assignments of all labs. If any lab uses
						// the blueprint, nothing is deleted.
						foreach(Building_Lab lab in Building_Lab.instanceList) {
							if (lab.GetBlueprint() == blueprint) {
								Tooltip_UI_Warning.ShowWarning("Blueprint is in use by a Building, cannot delete!", 1.5f);
								return;
							}
						}
						Crafting.DeleteBlueprint(blueprint);
					}, null);
				};
			}
		}
		else {
			transform.Find("GoodsType").GetComponent<Text>().text = "-";
			transform.Find("Blueprints").Find("NewBlueprintBtn").gameObject.SetActive(false);
			transform.Find("Blueprints").Find("DefaultBlueprintBtn").gameObject.SetActive(false);
		}
		UpdateSpeed();
		Tooltip_UI.AddTip(transform.Find("SpeedBtn"), "Outputs per Day");
		transform.Find("UpgradeBtn").gameObject.SetActive(building.CanUpgradeIgnoreCosts());
		transform.Find("UpgradeBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			if (building.TryUpgrade()) { Tooltip_Cost.HideTip(); }
		};
		Tooltip_Cost.AddTip(transform.Find("UpgradeBtn"), building.GetUpgradeCost());

		transform.Find("PickResearchBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			Window_PickResearch.Show(building);
			Window_PickResearch.SendToTop();
		};

		// The label, click action, pulsing icon and tooltip all switch on the current sleep state.
		// Each click ends with Refresh so the button flips to the other state.
		if (building.IsSleeping()) {
			transform.Find("SleepBtn").Find("Text").GetComponent<Text>().text = "RESUME";
			transform.Find("SleepBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
				building.TryWake();
				if (!building.IsSleeping()) { Tooltip_Cost.HideTip(); }
				Refresh();
			};
			transform.Find("SleepBtn").Find("SleepIcon").gameObject.SetActive(true);
			sleepFuncUpdater.ResumeFunc();
			// The wake tooltip shows a cost made of the awake worker cost and an empty goods list.
			Tooltip_Cost.AddTip(transform.Find("SleepBtn"), new Structs.Cost(0, building.GetWorkerCostAwake(), new Goods[0]));
		}
		else {
			transform.Find("SleepBtn").Find("Text").GetComponent<Text>().text = "SLEEP";
			transform.Find("SleepBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
				building.Sleep();
				Tooltip_UI.HideTip();
				Refresh();
			};
			transform.Find("SleepBtn").Find("SleepIcon").gameObject.SetActive(false);
			sleepFuncUpdater.PauseFunc();
			Tooltip_UI.AddTip(transform.Find("SleepBtn"), "Frees up Workers and lowers expenses");
		}

		// Called after rebuilding, since the UI elements under the pointer may have been replaced.
		UICanvas.RefreshMousePointer();

		// Notifies the assistant on every show and every refresh.
		Assistant.Trigger(Assistant.TriggerType.Window_Lab_Show, null);
	}

	public void SendToTop() { Window_Handler.SendToTop(transform); }

	/// <summary>
	/// Rebuilds the speed items from right to left in 40 px steps. goodsType and speed are parallel
	/// arrays read at the same index. A null speed leaves the container empty.
	/// </summary>
	private void UpdateSpeed() {
		foreach (Transform child in speedContainer) { Destroy(child.gameObject); }
		Crafting.BlueprintSpeed speed = building.GetCraftingSpeed();
		if (speed != null) {
			for (int i = 0; i < speed.goodsType.Length; i++) {
				RectTransform itemTrans = (RectTransform)Instantiate(GameHandler.instance.pfWindow_Crafter_SpeedItem);
				itemTrans.SetParent(speedContainer, false);
				itemTrans.anchoredPosition = new Vector2(-40 * i, 0);
				itemTrans.Find("Sprite").GetComponent<Image>().sprite = Goods.GetSprite(speed.goodsType[i]);
				itemTrans.Find("Count").GetComponent<Text>().text = speed.speed[i].ToString();
			}
		}
	}
	#region static
	/// <summary>
	/// Registers the new instance before MyAwake, so the dictionary already holds it while
	/// Show_Instance runs. Both branches end by raising the window to the front.
	/// </summary>
	public static void Show(Building_Lab building) {
		if (instanceDic.TryGetValue(building, out Window_Lab instance)){ instance.Refresh(); }
		else {
			instance = Instantiate(pfWindow_Lab).gameObject.GetComponent<Window_Lab>();
			instanceDic[building] = instance;
			instance.MyAwake(building);
		}
		instance.SendToTop();
	}
	public static Window_Lab GetWindow(Building_Lab building) {
		if (instanceDic.TryGetValue(building, out Window_Lab instance)) { return instance; }
		return null;
	}
	/// <summary>
	/// True exactly while a window for this building is registered, that is, while it is open.
	/// </summary>
	public static bool IsVisible(Building_Lab building) {
		if (instanceDic.TryGetValue(building, out Window_Lab instance)) { return true; }
		return false;
	}
	#endregion
	/// <summary>
	/// Unregisters the window, removes the listener and destroys the updater before the GameObject,
	/// so no later event or frame callback targets the destroyed window.
	/// </summary>
	private void Hide_Instance() {
		instanceDic.Remove(building);
		Event_Speaker.Remove_Listener(Event_Callback, "Window_Lab");
		FunctionUpdater.DestroyFunc(sleepFuncUpdater);
		Destroy(gameObject);
	}
	/// <summary>
	/// Rebuilds everything for the stored building; it relies on MyAwake having set that building.
	/// </summary>
	public void Refresh() { Show_Instance(building); }
}

/*
 * Shows the main building's state and turns the player's clicks into calls on Building_Main. Awake
 * hides the window and registers an event listener, and every event is ignored while the window is
 * hidden, so Show rebuilds everything. Refresh redraws the recipe rows, the slots and the queue,
 * while a clock tick redraws only the slots so that progress keeps moving. The selected slot index
 * is the one piece of state kept here, and every slot redraw rebinds SleepBtn, CancelBtn and
 * NewBlueprintBtn to that slot.
 */
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// Main building window: the six crafting slots, the crafting queue, and the airship, ship and
/// token recipes with each token's auto-crafting target. A single object in the scene, hidden until
/// Show. SleepBtn, CancelBtn and NewBlueprintBtn act on the selected slot.
/// </summary>
public class Window_Main : MonoBehaviour {

	/// <summary>
	/// Set in Awake; every static method goes through it, so they all need that Awake to have run
	/// first.
	/// </summary>
	private static Window_Main instance;

	public Transform pfWindow_Main_QueueItem;

	/// <summary>
	/// Index into Building_Main's slot list; it starts at 0, the first slot, and is kept while the
	/// window is hidden.
	/// </summary>
	private int selectedSlot;

	private void Awake() {
		instance = this;
		Window_Storage.SetupSceneWindow(transform, () => gameObject.SetActive(false));
		Event_Speaker.Add_Listener(Event_Callback, "Window_Main");   // Don't remove
		gameObject.SetActive(false);
	}

	public void Event_Callback(Event_Trigger trigger, object obj) {
		if (!gameObject.activeSelf) return;
		switch (trigger) {
			case Event_Trigger.Main_RecipeQueued:
			case Event_Trigger.Main_RecipeUnQueued:
			case Event_Trigger.Main_RecipeSet:
			case Event_Trigger.Main_RecipeCanceled:
			case Event_Trigger.Main_RecipeSleeping:
			case Event_Trigger.Main_RecipeWokeUp:
			case Event_Trigger.Main_RecipeCompletedLate:
			case Event_Trigger.Main_ButtonsEnabled:
			case Event_Trigger.Tokens_Changed:
			case Event_Trigger.Tokens_Enabled:
			case Event_Trigger.Building_Upgraded:
				Refresh();
				break;
			// A tick only changes slot progress, so the cheaper RefreshSlots is enough here.
			case Event_Trigger.Time_Tick:
				RefreshSlots();
				break;
		}
	}

	private void Refresh() {
		Transform recipes = transform.Find("Recipes");
		SetupRecipe(recipes.Find("Airship"), Crafting.main_AirshipStorage, Building_Main.airshipEnabled);
		SetupRecipe(recipes.Find("Ship"), Crafting.main_ShipTrading, Building_Main.shipEnabled);
		Crafting.Recipe[] tokenRecipes = { Crafting.main_UpgradeToken1, Crafting.main_UpgradeToken2, Crafting.main_UpgradeToken3, Crafting.main_UpgradeToken4, Crafting.main_UpgradeToken5 };
		int[] tokens = { Building_Main.token1, Building_Main.token2, Building_Main.token3, Building_Main.token4, Building_Main.token5 };
		int[] autoTokens = { Building_Main.autoToken1, Building_Main.autoToken2, Building_Main.autoToken3, Building_Main.autoToken4, Building_Main.autoToken5 };
		// The three arrays line up by index: for i = 2 the row is Token3, its recipe is
		// main_UpgradeToken3, and its counts are token3 and autoToken3.
		for (int i = 0; i < 5; i++) {
			int tokenId = i + 1;
			Transform row = recipes.Find("Token" + tokenId);
			SetupRecipe(row, tokenRecipes[i], Building_Main.CanCraftToken(tokenId));
			row.Find("Count").GetComponent<Text>().text = "" + tokens[i];
			// Building_Main keeps queueing this token while fewer than Auto are held or in slots.
			row.Find("Auto").GetComponent<Text>().text = "" + autoTokens[i];
			// Each auto button redraws the window at once after changing the target, without
			// waiting for an event.
			row.Find("AutoAddBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
				Building_Main.AutoCrafting_Token_Add(tokenId);
				Refresh();
			};
			row.Find("AutoRemBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
				Building_Main.AutoCrafting_Token_Rem(tokenId);
				Refresh();
			};
		}
		RefreshSlots();
		RefreshQueue();
	}

	private void SetupRecipe(Transform row, Crafting.Recipe recipe, bool enabled) {
		row.gameObject.SetActive(enabled);
		// A disabled row returns before the recipe is read, so its output goods are never looked
		// up.
		if (!enabled) return;
		GoodsType goodsType = recipe.GetOutputGoods()[0];
		row.Find("Icon").GetComponent<Image>().sprite = goodsType.sprite;
		// ClickFunc is assigned, not added, so each redraw replaces the old handler instead of
		// stacking another one.
		row.Find("CraftBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			Building_Main.QueueCrafting(recipe);
		};
		Tooltip_Cost.AddTip(row.Find("CraftBtn"), Building_Main.GetCost(goodsType), title: recipe.NameReadable);
	}

	private void RefreshSlots() {
		Building_Main.CrafterSingle[] crafterSingleList = Building_Main.instance.GetCrafterSingleList();
		for (int i = 0; i < crafterSingleList.Length; i++) {
			Building_Main.CrafterSingle crafterSingle = crafterSingleList[i];
			Transform slot = transform.Find("Slots").Find("Slot" + (i + 1));
			// A copy of i for the closure; the for variable is shared by all iterations, so
			// capturing i itself would hand every slot the final value.
			int index = i;
			slot.GetComponent<Button_UI>().ClickFunc = delegate () {
				SelectSlot(index);
			};
			slot.Find("Selected").gameObject.SetActive(i == selectedSlot);
			slot.Find("Locked").gameObject.SetActive(crafterSingle.locked);
			bool used = crafterSingle.IsUsed();
			slot.Find("Icon").GetComponent<Image>().sprite = used ? crafterSingle.recipe.GetOutputGoods()[0].sprite : null;
			// LOCKED is checked first, so a locked slot reads LOCKED even if it holds a recipe.
			slot.Find("Name").GetComponent<Text>().text = crafterSingle.locked ? "LOCKED" : used ? crafterSingle.recipe.NameReadable : "EMPTY";
			// Blank when the slot is empty or progressMax is 0; a progress ratio of 0.456 shows as
			// 46%.
			slot.Find("Progress").GetComponent<Text>().text = used && crafterSingle.progressMax > 0 ? Mathf.Round(crafterSingle.GetProgressPercentage() * 100f) + "%" : "";
			slot.Find("Sleeping").gameObject.SetActive(crafterSingle.IsSleeping());
		}

		// The buttons below capture this slot object, so they act on the slot that was selected at
		// the last redraw.
		Building_Main.CrafterSingle selected = Building_Main.instance.GetCrafterSingle(selectedSlot);
		transform.Find("SleepBtn").gameObject.SetActive(selected.IsUsed());
		transform.Find("SleepBtn").Find("Text").GetComponent<Text>().text = selected.IsSleeping() ? "RESUME" : "SLEEP";
		transform.Find("SleepBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			Building_Main.ToggleSleepBlueprint(selected);
		};
		transform.Find("CancelBtn").gameObject.SetActive(selected.IsUsed());
		transform.Find("CancelBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			Building_Main.CancelBlueprint(selected);
		};
		// A recipe without a blueprint waits in its slot for the first one made for it.
		transform.Find("NewBlueprintBtn").gameObject.SetActive(selected.IsUsed() && selected.blueprint == null);
		transform.Find("NewBlueprintBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			Window_BlueprintMaker.Show(selected.recipe);
		};
	}

	private void RefreshQueue() {
		Transform container = transform.Find("Queue").Find("Container");
		// The queue is rebuilt from scratch each time, so the old items are destroyed first.
		foreach (Transform child in container) { Destroy(child.gameObject); }
		// Reads the queue until GetQueuedRecipeAt returns null; with nothing queued the container
		// stays empty.
		for (int i = 0; Building_Main.GetQueuedRecipeAt(i) != null; i++) {
			Crafting.Recipe recipe = Building_Main.GetQueuedRecipeAt(i);
			int index = i;
			Transform item = Instantiate(pfWindow_Main_QueueItem);
			item.SetParent(container, false);
			item.localPosition = new Vector3(0, -20 * i, 0);
			item.Find("Icon").GetComponent<Image>().sprite = recipe.GetOutputGoods()[0].sprite;
			item.Find("Name").GetComponent<Text>().text = recipe.NameReadable;
			item.Find("CancelBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
				Building_Main.QueueCancel(index);
			};
		}
	}

	private void SelectSlot(int slotIndex) {
		selectedSlot = slotIndex;
		// While the window is hidden only the index is stored; the next Show draws it.
		if (gameObject.activeSelf) RefreshSlots();
	}

	#region static
	public static void Show() {
		instance.gameObject.SetActive(true);
		// Needed because events are dropped while the window is hidden, so it may be stale.
		instance.Refresh();
	}
	public static void SendToTop() {
		Window_Handler.SendToTop(instance.transform);
	}
	/// <summary>
	/// Building_Main selects the slot a queued recipe has just started in.
	/// </summary>
	public static void SelectSlot_Static(int slotIndex) {
		instance.SelectSlot(slotIndex);
	}
	#endregion
}

/*
 * Runs a main building that holds a static token economy and six crafting slots; static wrappers
 * forward to `instance`, the most recently constructed building. Recipes wait in a queue until
 * TryCompleteQueue moves the head into a free unlocked slot, and SetRecipe and SetBlueprint then
 * build that slot's goods needs. On each Time_Tick, slots launch airships that fetch one input
 * unit, credited in AirshipReturned. After progressMax final items, BlueprintCompleted grants the
 * reward and resets the slot. Init_Static must run before construction, and Save and Load write
 * and read one "#MAIN#"-joined string.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using myNameSpace;

public class Building_Main : Building {

	/// <summary>
	/// Reassigned by every constructor; all static wrappers except RefreshAutoTokens dereference it
	/// without a null check.
	/// </summary>
	public static Building_Main instance;
	/// <summary>
	/// Indexed 1 to 5 by the switch statements below; any other id leaves every count unchanged.
	/// </summary>
	public static int token1, token2, token3, token4, token5;																							// current available token building upgrades
	/// <summary>
	/// Auto-craft targets per token, kept within 0..10 by AutoCrafting_Token_Add and
	/// AutoCrafting_Token_Rem and read by RefreshAutoTokens_Instance.
	/// </summary>
	public static int autoToken1, autoToken2, autoToken3, autoToken4, autoToken5;
	public static bool tokenEnabled1, tokenEnabled2, tokenEnabled3, tokenEnabled4, tokenEnabled5;
	public static bool airshipEnabled, shipEnabled;
	/// <summary>
	/// Starts at 5000 in Init_Static, only grows by doubling in CheckTreasuryUpgrade, and is saved
	/// at field 7.
	/// </summary>
	public static int treasuryMax;
	public static List<Building_Main> instanceList;

	/// <summary>
	/// Always six slots; a slot's index also selects its position in GetInnerCrafterPosition and
	/// its numbered child objects "Sleeping1" to "NoGoods6".
	/// </summary>
	private CrafterSingle[] crafterSingleList;

	/// <summary>
	/// First-in, first-out list of recipes waiting for a free slot; only TryCompleteQueue takes the
	/// head and QueueCancel removes by index.
	/// </summary>
	private List<Crafting.Recipe> crafterQueue;

	/// <summary>
	/// instanceList must already exist, so Init_Static has to run first. Only slot 0 starts
	/// unlocked, and each tier research already completed replays one Upgrade so the matching slots
	/// unlock.
	/// </summary>
	public Building_Main(int x, int y, int islandId) : base(Building.Type.Main, x, y, Building.Layout.Down, islandId) {
		instanceList.Add(this);
		instance = this;
		Name = "Main";
		crafterSingleList = new CrafterSingle[6];
		for (int i = 0; i < 6; i++) crafterSingleList[i] = new CrafterSingle(i);
		crafterSingleList[0].locked = false;				// Enable first slot
		crafterQueue = new List<Crafting.Recipe>();
		SetupMaxGoods();
		// Checked in tier order so each completed research applies exactly one Upgrade, the same
		// step the ResearchCompleted event applies at runtime.
		if (Research.IsUnlocked("sTier2")) Upgrade();
		if (Research.IsUnlocked("sTier3")) Upgrade();
		if (Research.IsUnlocked("sTier4")) Upgrade();
	}


	/// <summary>
	/// amt is added as given, so a negative value lowers the count. The notifications fire even
	/// when tokenId matches no case.
	/// </summary>
	public static void AddToken(int tokenId, int amt)
	{
		switch (tokenId)
		{
			case 1: token1 += amt; break;
			case 2: token2 += amt; break;
			case 3: token3 += amt; break;
			case 4: token4 += amt; break;
			case 5: token5 += amt; break;
		}
		// Broadcast after the count changes so listeners read the new value.
		Event_Speaker.Broadcast(Event_Trigger.Tokens_Changed);
		Scenario_Event.Trigger(Scenario_Event.TriggerType.Token_Added, tokenId);
		Assistant.Trigger(Assistant.TriggerType.Token_Added, tokenId);
	}

	public static void EnableToken(int tokenId)
	{
		switch (tokenId)
		{
			default:
			case 1: 	tokenEnabled1 = true; break;
			case 2: 	tokenEnabled2 = true; break;
			case 3: 	tokenEnabled3 = true; break;
			case 4: 	tokenEnabled4 = true; break;
			case 5: 	tokenEnabled5 = true; break;
		}
		Event_Speaker.Broadcast(Event_Trigger.Tokens_Enabled);
	}

	public static bool IsTokenEnabled(int tokenId)
	{
		switch (tokenId)
		{
			default:	return tokenEnabled1;
			case 2: 	return tokenEnabled2;
			case 3: 	return tokenEnabled3;
			case 4: 	return tokenEnabled4;
			case 5: 	return tokenEnabled5;
		}
	}

	/// <summary>
	/// Every one of the five counts must cover its cost: counts (2,0,0,0,0) against cost
	/// (1,1,0,0,0) fail on token2.
	/// </summary>
	public static bool HasTokens(Structs.TokenCost tokenCost)
	{
		return token1 >= tokenCost.token1 && token2 >= tokenCost.token2 && token3 >= tokenCost.token3 && token4 >= tokenCost.token4 
			&& token5 >= tokenCost.token5;
	}

	/// <summary>
	/// Subtracts with no check, so counts can go negative; callers that need the check go through
	/// TrySpendTokens.
	/// </summary>
	public static void SpendTokens(Structs.TokenCost tokenCost)
	{
		token1 -= tokenCost.token1;
		token2 -= tokenCost.token2;
		token3 -= tokenCost.token3;
		token4 -= tokenCost.token4;
		token5 -= tokenCost.token5;
		Event_Speaker.Broadcast(Event_Trigger.Tokens_Changed);
	}

	/// <summary>
	/// Spends only after HasTokens passes; returns false and changes nothing otherwise.
	/// </summary>
	public static bool TrySpendTokens(Structs.TokenCost tokenCost)
	{
		if (HasTokens(tokenCost))
		{
			SpendTokens(tokenCost);
			return true;
		}
		else return false;
	}

	/// <summary>
	/// Increments one target and then clamps all five to 10: autoToken1 at 10 becomes 11, then 10
	/// again. RefreshAutoTokens may then queue a craft.
	/// </summary>
	public static void AutoCrafting_Token_Add(int tokenId)
	{
		switch (tokenId)
		{
			case 1: autoToken1++; break;
			case 2: autoToken2++; break;
			case 3: autoToken3++; break;
			case 4: autoToken4++; break;
			case 5: autoToken5++; break;
		}
		if (autoToken1 > 10) autoToken1 = 10;
		if (autoToken2 > 10) autoToken2 = 10;
		if (autoToken3 > 10) autoToken3 = 10;
		if (autoToken4 > 10) autoToken4 = 10;
		if (autoToken5 > 10) autoToken5 = 10;
		RefreshAutoTokens();
	}

	/// <summary>
	/// Lowering a target floors it at 0 and queues nothing new; crafts already queued or running
	/// stay, because RefreshAutoTokens only adds.
	/// </summary>
	public static void AutoCrafting_Token_Rem(int tokenId)
	{
		switch (tokenId)
		{
			case 1: autoToken1--; break;
			case 2: autoToken2--; break;
			case 3: autoToken3--; break;
			case 4: autoToken4--; break;
			case 5: autoToken5--; break;
		}
		if (autoToken1 < 0) autoToken1 = 0;
		if (autoToken2 < 0) autoToken2 = 0;
		if (autoToken3 < 0) autoToken3 = 0;
		if (autoToken4 < 0) autoToken4 = 0;
		if (autoToken5 < 0) autoToken5 = 0;
		RefreshAutoTokens();
	}

	/// <summary>
	/// A token is craftable exactly when it has been enabled.
	/// </summary>
	public static bool CanCraftToken(int tokenId)
	{
		return IsTokenEnabled(tokenId);
	}

	/// <summary>
	/// Doubles the cap at most once per call, when half the maintenance cost exceeds it:
	/// maintenanceCost 12000 gives 6000 &gt; 5000, so the cap becomes 10000.
	/// </summary>
	public static void CheckTreasuryUpgrade(int maintenanceCost, int net)
	{
		if ((float) maintenanceCost / 2f > treasuryMax)
		{
			treasuryMax *= 2;
		}
	}

	/// <summary>
	/// Resets every static field to its start value and creates a fresh instanceList, which the
	/// constructor needs before any building is made.
	/// </summary>
	public static void Init_Static()
	{
		token1 = token2 = token3 = token4 = token5 = 0;
		autoToken1 = autoToken2 = autoToken3 = autoToken4 = autoToken5 = 0;
		tokenEnabled1 = tokenEnabled2 = tokenEnabled3 = tokenEnabled4 = tokenEnabled5 = false;
		airshipEnabled = shipEnabled = false;
		treasuryMax = 5000;
		instanceList = new List<Building_Main>();
	}

	public static Crafting.Recipe GetQueuedRecipeAt(int index)
	{
		return instance.GetQueuedRecipeAt_Instance(index);
	}
	/// <summary>
	/// Returns null for an index at or past the queue length, so the UI can ask for positions that
	/// are empty.
	/// </summary>
	private Crafting.Recipe GetQueuedRecipeAt_Instance(int index)
	{
		if (crafterQueue.Count > index) return crafterQueue[index];
		else return null;
	}

	/// <summary>
	/// Returns without effect while no building has been constructed.
	/// </summary>
	public static void RefreshAutoTokens()
	{
		if (instance == null) return;
		instance.RefreshAutoTokens_Instance();
	}
	/// <summary>
	/// A token type needs crafting while held plus in-slot count is below its target. Example:
	/// autoToken2 = 3, token2 = 1, one slot on token2, so 1 + 1 &lt; 3 and one more is queued. Each
	/// call queues at most one per type, and Time_Tick calls this again so the gap closes over
	/// several ticks. Recipes still waiting in crafterQueue are not counted.
	/// </summary>
	private void RefreshAutoTokens_Instance()
	{
		if (!HasEmptySlot()) return;
		bool needs1 = false, needs2 = false, needs3 = false, needs4 = false, needs5 = false;
		int queued1 = 0, queued2 = 0, queued3 = 0, queued4 = 0, queued5 = 0;
		foreach (CrafterSingle crafterSingle in crafterSingleList)
		{
			if (crafterSingle.recipe != null && crafterSingle.recipe == Crafting.main_UpgradeToken1) queued1++;
			if (crafterSingle.recipe != null && crafterSingle.recipe == Crafting.main_UpgradeToken2) queued2++;
			if (crafterSingle.recipe != null && crafterSingle.recipe == Crafting.main_UpgradeToken3) queued3++;
			if (crafterSingle.recipe != null && crafterSingle.recipe == Crafting.main_UpgradeToken4) queued4++;
			if (crafterSingle.recipe != null && crafterSingle.recipe == Crafting.main_UpgradeToken5) queued5++;
		}
		if (token1 + queued1 < autoToken1) needs1 = true;
		if (token2 + queued2 < autoToken2) needs2 = true;
		if (token3 + queued3 < autoToken3) needs3 = true;
		if (token4 + queued4 < autoToken4) needs4 = true;
		if (token5 + queued5 < autoToken5) needs5 = true;

		// The early return already guarantees a free slot for the first check; each later queue
		// may take the last free slot, so the rest re-check HasEmptySlot.
		if (needs1) QueueCrafting_Instance(Crafting.main_UpgradeToken1);
		if (HasEmptySlot() && needs2) QueueCrafting_Instance(Crafting.main_UpgradeToken2);
		if (HasEmptySlot() && needs3) QueueCrafting_Instance(Crafting.main_UpgradeToken3);
		if (HasEmptySlot() && needs4) QueueCrafting_Instance(Crafting.main_UpgradeToken4);
		if (HasEmptySlot() && needs5) QueueCrafting_Instance(Crafting.main_UpgradeToken5);
	}

	/// <summary>
	/// A slot is free when it is unlocked and holds no recipe.
	/// </summary>
	private bool HasEmptySlot()
	{
		foreach (CrafterSingle crafterSingle in crafterSingleList)
		{
			if (!crafterSingle.locked && !crafterSingle.IsUsed()) return true;
		}
		return false;
	}

	public static void QueueCancel(int index)
	{
		instance.QueueCancel_Instance(index);
	}
	/// <summary>
	/// An index past the end is ignored, and the event fires only when a recipe was actually
	/// removed.
	/// </summary>
	private void QueueCancel_Instance(int index)
	{
		if (crafterQueue.Count > index) 
		{
			crafterQueue.RemoveAt(index);
			Event_Speaker.Broadcast(Event_Trigger.Main_RecipeUnQueued);
		}
	}

	public static void QueueCrafting(Crafting.Recipe recipe)
	{
		instance.QueueCrafting_Instance(recipe);
	}
	/// <summary>
	/// Appends, then tries to place the queue head at once; Main_RecipeQueued is broadcast only
	/// when nothing could be placed and the recipe stays waiting.
	/// </summary>
	private void QueueCrafting_Instance(Crafting.Recipe recipe)
	{
		crafterQueue.Add(recipe);
		if (!TryCompleteQueue(true)) Event_Speaker.Broadcast(Event_Trigger.Main_RecipeQueued, recipe);
	}

	/// <summary>
	/// Moves at most one recipe, the queue head, into the lowest-index unlocked free slot and
	/// returns true if it did. selectSlot is true only for user-queued recipes, so the window jumps
	/// to that slot; tick and upgrade calls pass false.
	/// </summary>
	private bool TryCompleteQueue(bool selectSlot)
	{
		if (crafterQueue.Count > 0) 
		{
			for (int i = 0; i < 6; i++) 
			{
				CrafterSingle crafterSingle = crafterSingleList[i];
				if (!crafterSingle.locked && !crafterSingle.IsUsed())
				{
					Crafting.Recipe recipe = crafterQueue[0];
					crafterQueue.RemoveAt(0);
					SetRecipe(recipe, i);
					if (selectSlot) Window_Main.SelectSlot_Static(i);
					return true;
				}
			}
		}
		return false;
	}

	public CrafterSingle GetCrafterSingle(int index)
	{
		return crafterSingleList[index];
	}

	public CrafterSingle[] GetCrafterSingleList()
	{
		return crafterSingleList;
	}

	/// <summary>
	/// The three refresh methods return early while transform is null, so they run here once the
	/// building has its scene object.
	/// </summary>
	public override void SetTransform(Transform transform)
	{
		base.SetTransform(transform);
		RefreshSleepingVisuals();
		RefreshBlueprintVisuals();
		RefreshMissingGoods();
	}

	private void RefreshSleepingVisuals()
	{
		if (transform == null) return;
		// Child objects Sleeping1 to Sleeping6 correspond to slots 0 to 5.
		transform.Find("Sleeping1").gameObject.SetActive(crafterSingleList[0].IsSleeping());
		transform.Find("Sleeping2").gameObject.SetActive(crafterSingleList[1].IsSleeping());
		transform.Find("Sleeping3").gameObject.SetActive(crafterSingleList[2].IsSleeping());
		transform.Find("Sleeping4").gameObject.SetActive(crafterSingleList[3].IsSleeping());
		transform.Find("Sleeping5").gameObject.SetActive(crafterSingleList[4].IsSleeping());
		transform.Find("Sleeping6").gameObject.SetActive(crafterSingleList[5].IsSleeping());
	}

	private void RefreshBlueprintVisuals()
	{
		if (transform == null) return;
		// The icon shows while a slot has a recipe but no blueprint yet, which lasts until a
		// matching Blueprint_Created arrives.
		transform.Find("NoBlueprintIcon1").gameObject.SetActive(crafterSingleList[0].recipe != null && crafterSingleList[0].blueprint == null);
		transform.Find("NoBlueprintIcon2").gameObject.SetActive(crafterSingleList[1].recipe != null && crafterSingleList[1].blueprint == null);
		transform.Find("NoBlueprintIcon3").gameObject.SetActive(crafterSingleList[2].recipe != null && crafterSingleList[2].blueprint == null);
		transform.Find("NoBlueprintIcon4").gameObject.SetActive(crafterSingleList[3].recipe != null && crafterSingleList[3].blueprint == null);
		transform.Find("NoBlueprintIcon5").gameObject.SetActive(crafterSingleList[4].recipe != null && crafterSingleList[4].blueprint == null);
		transform.Find("NoBlueprintIcon6").gameObject.SetActive(crafterSingleList[5].recipe != null && crafterSingleList[5].blueprint == null);
	}

	/// <summary>
	/// Shows NoGoods(i+1) only while a slot's last launch attempt found no source, with the missing
	/// type's sprite scaled by 15.
	/// </summary>
	private void RefreshMissingGoods()
	{
		if (transform == null) return;
		for (int i = 0; i < crafterSingleList.Length; i++)
		{
			CrafterSingle crafterSingle = crafterSingleList[i];
			Transform noGoods = transform.Find("NoGoods" + (i + 1));
			noGoods.gameObject.SetActive(crafterSingle.missingGoodsType != null);
			if (crafterSingle.missingGoodsType != null)
			{
				noGoods.Find("Goods").GetComponent<SpriteRenderer>().sprite = crafterSingle.missingGoodsType.sprite;
				noGoods.Find("Goods").localScale = crafterSingle.missingGoodsType.spriteScaleNormalized * 15f;
			}
		}
	}

	public override void Event_Callback(Event_Trigger trigger, object obj)
	{
		switch (trigger)
		{
			// A new blueprint is attached to every slot still waiting on a blueprint for the same
			// recipe, so several slots can start at once.
			case Event_Trigger.Blueprint_Created:
				Crafting.Blueprint blueprint = (Crafting.Blueprint) obj;
				foreach (CrafterSingle crafterSingle in crafterSingleList)
				{
					if (crafterSingle.recipe != null && crafterSingle.blueprint == null && blueprint.recipe == crafterSingle.recipe)
						SetBlueprint(blueprint, crafterSingle.index);
				}
				break;
			// Each awake slot with a free airship and units left to fetch launches at most one
			// airship per tick.
			case Event_Trigger.Time_Tick:
			for (int i = 0; i < crafterSingleList.Length; i++) {
				CrafterSingle crafterSingle = crafterSingleList[i];
				// Launch new Airship
				if (!crafterSingle.IsSleeping() && crafterSingle.availableAirships > 0 && crafterSingle.inputGoodsList.Count > 0) {
					GoodsType goodsType = crafterSingle.inputGoodsList[0];
					Building sendBuilding = null;
					int bestAmt = 0;
					// Picks the island-0 storage with the most of the wanted type, skipping the
					// first delivery building's linked storage while it holds under 10. The port
					// wins only when strictly larger: storages at 7 and 12 with the port at 12
					// send from the storage with 12.
					foreach (Building_Storage storage in Building_Storage.instanceList) {
						if (storage.islandId != 0) continue; // Wrong Island
						int amt = storage.GetStorageCount(goodsType);
						if (storage == Building_Delivery.instanceList[0].linkedStorage && amt < 10) continue;	// Leave some in the delivery building linked to the storage
						if (amt > bestAmt) {
							sendBuilding = storage;
							bestAmt = amt;
						}
					}
					if (Building_Port.instanceList[0].GetStorageCount(goodsType) > bestAmt) {
						sendBuilding = Building_Port.instanceList[0];
					}
					// The unit leaves inputGoodsList only when an airship actually launches;
					// otherwise missingGoodsType shows the icon and the same unit is tried again
					// next tick.
					if (sendBuilding != null) {
						crafterSingle.inputGoodsList.RemoveAt(0);
						// The airship carries one unit and gets slot index i, which later comes
						// back through AirshipReturned or AirshipReturnedEmptyHanded.
						AirshipMain airshipMain = AirshipMain.Spawn(sendBuilding, new Goods(goodsType, 1), i);
						crafterSingle.airships.Add(airshipMain);
						crafterSingle.availableAirships--;
						crafterSingle.missingGoodsType = null;
						RefreshMissingGoods();
					} else {
						crafterSingle.missingGoodsType = goodsType;
						RefreshMissingGoods();
					}
				}

			}

			// One queued recipe may take a slot freed this tick; the unqueued event then updates
			// the queue display.
			if (TryCompleteQueue(false)) Event_Speaker.Broadcast(Event_Trigger.Main_RecipeUnQueued);

			// Runs after the queue step so auto-token counts see any recipe just placed.
			RefreshAutoTokens_Instance();
			break;
			case Event_Trigger.ResearchCompleted:
				Research.Single research = (Research.Single) obj;
				switch (research.Name)
				{
					// Runtime counterpart of the constructor's research checks: each tier research
					// adds one Upgrade.
					case "sTier2": case "sTier3": case "sTier4": Upgrade(); break;
				}
				break;
			case Event_Trigger.Main_RecipeCanceled:
			case Event_Trigger.Main_RecipeSleeping:
			// These slot state changes only need the sleeping and blueprint icons redrawn.
			case Event_Trigger.Main_RecipeWokeUp:
				RefreshSleepingVisuals();
				RefreshBlueprintVisuals();
				break;
		}
	}

	/// <summary>
	/// The airship always leaves the slot's list, but its cargo is credited only if the slot still
	/// has a recipe; after a cancel or completion the goods are dropped. neededGoods keeps zero
	/// entries so its positions stay aligned with goodsVisual. storage is what the blueprint
	/// consumes, and storageTotal only grows and is what Save writes.
	/// </summary>
	public void AirshipReturned(int index, AirshipMain airshipMain, Goods goods) {
		crafterSingleList[index].airships.Remove(airshipMain);
		if (crafterSingleList[index].IsUsed()) {
			crafterSingleList[index].availableAirships++;
			crafterSingleList[index].neededGoods.RemoveKeepZero(goods);
			crafterSingleList[index].storage.AddGoodsMerge(goods);
			crafterSingleList[index].storageTotal.AddGoodsMerge(goods);
			crafterSingleList[index].UpdateVisual();
		}
	}

	/// <summary>
	/// The undelivered unit goes back to the front of inputGoodsList, so the next airship for this
	/// slot retries that type first.
	/// </summary>
	public void AirshipReturnedEmptyHanded(int index, AirshipMain airshipMain, Goods goods) {
		crafterSingleList[index].airships.Remove(airshipMain);
		if (crafterSingleList[index].IsUsed()) {
			crafterSingleList[index].availableAirships++;
			crafterSingleList[index].inputGoodsList.Insert(0, goods.type);
		}
	}

	/// <summary>
	/// 5 by 5 footprint, matching the 25 cells listed in GetBuildPositions.
	/// </summary>
	public override int GetWidth() {
		return 5;
	}

	public override int GetHeight() {
		return 5;
	}


	public override bool CanUpgrade() {
		return true;
	}

	/// <summary>
	/// Tier 1 unlocks slot 1, tier 2 slots 2 and 3, tier 3 slots 4 and 5; other tiers only raise
	/// the tier value. Queued recipes are then offered to the slots that just opened.
	/// </summary>
	public override void Upgrade() {
		tier++;
		switch (tier) {
		case 1:			// Upgraded to New Main Building!
			crafterSingleList[1].locked = false;
			break;
		case 2:
			crafterSingleList[2].locked = false;
			crafterSingleList[3].locked = false;
			break;
		case 3:
			crafterSingleList[4].locked = false;
			crafterSingleList[5].locked = false;
			break;
		}
		// Finish crafting queue
		for (int i = 0; i < crafterQueue.Count; i++) {
			TryCompleteQueue(false);
		}
		Event_Speaker.Broadcast (Event_Trigger.Building_Upgraded, this);
	}

	/// <summary>
	/// Sets a cap of 999 for every goods type on this building.
	/// </summary>
	private void SetupMaxGoods() {
		foreach (GoodsType goodsType in GoodsType.GetAll()) {
			dicGoodsMax[goodsType] = 999;
		}
	}

	public override Crafting.Recipe GetRecipe()	// Gets the original recipe if there are several
	{
		// Null when slot 0 is empty, even if other slots are crafting.
		return crafterSingleList[0].recipe;
	}
	/// <summary>
	/// Records the recipe and looks up an existing blueprint; if one exists, SetBlueprint starts
	/// crafting right away, otherwise the slot waits with the no-blueprint icon. CrafterSingle.Load
	/// also restores slots through this method.
	/// </summary>
	public void SetRecipe(Crafting.Recipe recipe, int index)
	{
		CrafterSingle crafterSingle = crafterSingleList[index];
		crafterSingle.recipe = recipe;
		crafterSingle.blueprint = Crafting.GetBlueprint(recipe);
        if (crafterSingle.blueprint != null) SetBlueprint(crafterSingle.blueprint, index);

		RefreshBlueprintVisuals();
		Event_Speaker.Broadcast(Event_Trigger.Main_RecipeSet, crafterSingle);

		// Auto load default blueprint
		if (Options.AutoLoadDefault && (!Assistant.IsEnabled() || Assistant.IsEnabled() && Assistant.CanAutoLoadDefaultBlueprint()))
		{
			List<Crafting.Blueprint> blueprints = Crafting.GetAllBlueprints(recipe);
			if (blueprints.Count == 0 && Crafting.HasDefaultBlueprint(recipe))
			{
				Crafting.Blueprint blueprintClone = Crafting.GetDefaultBlueprint_Clone(recipe);
				blueprintClone.Name = "Default " + blueprintClone.Name;
				blueprintClone.Save_File();
			}
		}
	}

	/// <summary>
	/// Two paths: if a blueprint instance already runs, it is replaced while airships, storage,
	/// progress, input list and visuals are kept; otherwise the slot's needs, airships and visuals
	/// are built from scratch. Both paths then wire the progress and goods callbacks.
	/// </summary>
	public void SetBlueprint(Crafting.Blueprint blueprint, int index)
	{
		CrafterSingle crafterSingle = crafterSingleList[index];
		crafterSingle.blueprint = blueprint;
		if (crafterSingle.blueprintInstance != null) {
			crafterSingle.blueprintInstance.DestroySelf(true);
			InnerCrafter_Handler.HideMain(index);
			crafterSingle.missingGoodsType = null;
			if (crafterSingle.IsSleeping()) crafterSingle.WakeUp();
			crafterSingle.blueprintInstance = new Crafting.BlueprintInstance(this, blueprint, 0, tier, true);
			Assistant.Trigger(Assistant.TriggerType.Main_Crafting_Started, blueprint.GetRecipe().GetOutputGoods()[0]);
		} else {
			// Add airships etc
			if (crafterSingle.IsSleeping()) crafterSingle.WakeUp();
			crafterSingle.blueprintInstance = new Crafting.BlueprintInstance(this, blueprint, 0, tier, true);
			Assistant.Trigger(Assistant.TriggerType.Main_Crafting_Started, blueprint.GetRecipe().GetOutputGoods()[0]);
			// Airships a slot may have out at once: tier 1 gives 3.
			crafterSingle.availableAirships = (tier + 2);
			List<GoodsType> inputGoodsTypeList = blueprint.recipe.GetCraftInputGoods();
			crafterSingle.missingGoodsType = null;
			crafterSingle.progress = 0;
			// Every input type needs progressMax units. Inputs [wood, stone] with progressMax 10
			// give neededGoods wood 10, stone 10, and a 20-entry inputGoodsList alternating wood,
			// stone, so airships fetch the types in turn.
			crafterSingle.progressMax = GetProgressMax(blueprint.GetRecipe().GetOutputGoods()[0]);

			GoodsGroup goodsGroup = new GoodsGroup();
			for (int i = 0; i < inputGoodsTypeList.Count; i++) {
				goodsGroup.AddGoodsMerge(new Goods(inputGoodsTypeList[i], crafterSingle.progressMax));
			}
			crafterSingle.neededGoods = goodsGroup;

			// Both start with the same types as neededGoods at zero amounts, and are filled by
			// returning airships.
			crafterSingle.storage = goodsGroup.GetGoodsZeroAmt();
			crafterSingle.storageTotal = goodsGroup.GetGoodsZeroAmt();

			// One visual per input plus a last entry for the output; FinalItemBuilt finds the
			// output at Length - 1.
			crafterSingle.goodsVisual = new CrafterSingle.GoodsVisual[goodsGroup.Length + 1];
			for (int j = 0; j < goodsGroup.Length; j++) {
				// Input visuals sit 4 units apart, 11 above the slot's inner crafter position; the
				// output follows at x offset 18.
				Transform visualTransform = UnityEngine.Object.Instantiate(Resource_Loader.Load("pfWorldMainGoodsInput", null), GetInnerCrafterPosition(index) + new Vector3(4f * j, 11f), Quaternion.identity);
				GoodsType goodsType = goodsGroup[j].type;
				visualTransform.Find ("Sprite").GetComponent<SpriteRenderer>().sprite = goodsType.sprite;
				visualTransform.Find ("Sprite").localScale = goodsType.spriteScaleNormalized * 13f;
				TextMesh textMesh = visualTransform.Find ("Text").GetComponent<TextMesh> ();
				visualTransform.Find ("Text").GetComponent<MeshRenderer>().sortingLayerName = "Buildings";
				visualTransform.Find ("Text").GetComponent<MeshRenderer>().sortingOrder = (10);
				crafterSingle.goodsVisual[j] = new CrafterSingle.GoodsVisual(visualTransform, textMesh, goodsType);
				crafterSingle.goodsVisual[j].textMesh.text = goodsGroup[j].amt.ToString();
			}
			// Output
			Transform outputVisual = UnityEngine.Object.Instantiate(Resource_Loader.Load("pfWorldMainGoodsOutput", null), GetInnerCrafterPosition(index) + new Vector3(18f, 11f), Quaternion.identity);
			outputVisual.Find ("Sprite").GetComponent<SpriteRenderer>().sprite = crafterSingle.recipe.GetOutputGoods()[0].sprite;
			outputVisual.Find ("Sprite").localScale = crafterSingle.recipe.GetOutputGoods()[0].spriteScaleNormalized * 13f;
			TextMesh outputTextMesh = outputVisual.Find ("Text").GetComponent<TextMesh> ();
			outputVisual.Find ("Text").GetComponent<MeshRenderer>().sortingLayerName = "Buildings";
			outputVisual.Find ("Text").GetComponent<MeshRenderer>().sortingOrder = (10);
			crafterSingle.goodsVisual[goodsGroup.Length] = new CrafterSingle.GoodsVisual(outputVisual, outputTextMesh, crafterSingle.recipe.GetOutputGoods()[0]);
			crafterSingle.goodsVisual[goodsGroup.Length].textMesh.text = "0%";

			crafterSingle.inputGoodsList = new List<GoodsType>();
			for (int n = 0; n < crafterSingle.progressMax; n++)
			{
				foreach (GoodsType goodsType in inputGoodsTypeList)
				{
					crafterSingle.inputGoodsList.Add(goodsType);
				}
			}

		}
		// The instance is limited to progressMax final items. Each one raises progress and the
		// percentage label: 3 of 10 shows "30%", and 10 of 10 triggers BlueprintCompleted. The
		// goodsVisual check stops counting once cancel or completion has cleared the slot.
		crafterSingle.blueprintInstance.SetLimited(crafterSingle.progressMax);
		crafterSingle.blueprintInstance.FinalItemBuilt = delegate(GoodsType goodsType) {
			if (crafterSingle.goodsVisual != null) {
				crafterSingle.progress++;
				crafterSingle.goodsVisual[crafterSingle.goodsVisual.Length - 1].textMesh.text = ((Mathf.Round(crafterSingle.GetProgressPercentage() * 100f)) + "%");
				if (crafterSingle.progress >= crafterSingle.progressMax) {
					BlueprintCompleted(index);
				}
			}
		};
		// These callbacks point the instance's goods handling at the slot's own storage: adding is
		// always accepted, and has or grab read and take single units from storage.
		crafterSingle.blueprintInstance.CustomCanAddGoods = ((GoodsType goodsType) => {
			return true;
		});
		crafterSingle.blueprintInstance.CustomAddGoods = ((GoodsType goodsType) => {
			crafterSingle.storage.AddGoodsMerge(new Goods(goodsType, 1));
			crafterSingle.storageTotal.AddGoodsMerge(new Goods(goodsType, 1));
		});
		crafterSingle.blueprintInstance.CustomHasGoods = ((GoodsType goodsType) => {
			return crafterSingle.storage.GetAmount(goodsType) > 0;
		});
		crafterSingle.blueprintInstance.CustomGrabGoods = ((GoodsType goodsType) => {
			crafterSingle.storage.Remove(new Goods(goodsType, 1));
		});

		InnerCrafter_Handler.ShowMain(index);

		RefreshBlueprintVisuals();

		Event_Speaker.Broadcast(Event_Trigger.Blueprint_Assigned, this);
	}

	/// <summary>
	/// Final-item counts for special outputs come from the scenario's map info; any other output
	/// type needs 10.
	/// </summary>
	private int GetProgressMax(GoodsType goodsType)
	{
		if (goodsType == GoodsType.main_AirshipStorage)
			return Scenario_Info.sMapInfo.mainIterationsAirship;
		if (goodsType == GoodsType.main_ShipTrading)
			return Scenario_Info.sMapInfo.mainIterationsShip;
		if (goodsType == GoodsType.main_UpgradeToken1)
			return Scenario_Info.sMapInfo.mainIterationsToken1;
		if (goodsType == GoodsType.main_UpgradeToken2)
			return Scenario_Info.sMapInfo.mainIterationsToken2;
		if (goodsType == GoodsType.main_UpgradeToken3)
			return Scenario_Info.sMapInfo.mainIterationsToken3;
		if (goodsType == GoodsType.main_UpgradeToken4)
			return Scenario_Info.sMapInfo.mainIterationsToken4;
		if (goodsType == GoodsType.main_UpgradeToken5)
			return Scenario_Info.sMapInfo.mainIterationsToken5;
		return 10;
	}

	/// <summary>
	/// Same per-input amounts SetBlueprint demands, returned as a cost whose first argument is 0
	/// and whose worker counts are empty. Needs a constructed instance because it calls
	/// GetProgressMax through it.
	/// </summary>
	public static Structs.Cost GetCost(GoodsType goodsType)
	{
		List<GoodsType> inputGoodsTypeList = Crafting.GetRecipe(goodsType).GetCraftInputGoods();
		int progressMax = instance.GetProgressMax(goodsType);
		GoodsGroup goodsGroup = new GoodsGroup();
		for (int i = 0; i < inputGoodsTypeList.Count; i++)
		{
			goodsGroup.AddGoodsMerge(new Goods(inputGoodsTypeList[i], progressMax));
		}
		return new Structs.Cost(0, new Structs.WorkerTypesInt(), goodsGroup.GetList());
	}
	
	public static void ToggleSleepBlueprint(CrafterSingle crafterSingle)
	{
		instance.ToggleSleepBlueprint_Instance(crafterSingle);
	}
	/// <summary>
	/// A null slot is ignored. Sleep pauses the slot's blueprint instance, and Time_Tick launches
	/// no airships for a sleeping slot.
	/// </summary>
	private void ToggleSleepBlueprint_Instance(CrafterSingle crafterSingle)
	{
		if (crafterSingle == null) return;
		if (crafterSingle.IsSleeping())
		{
			crafterSingle.WakeUp();
			Event_Speaker.Broadcast(Event_Trigger.Main_RecipeSleeping, crafterSingle);
		}
		else
		{
			crafterSingle.Sleep();
			Event_Speaker.Broadcast(Event_Trigger.Main_RecipeWokeUp, crafterSingle);
		}
	}

	public static void CancelBlueprint(CrafterSingle crafterSingle)
	{
		instance.CancelBlueprint_Instance(crafterSingle);
	}
	/// <summary>
	/// Airships are sent back before the slot is cleared; any later AirshipReturned for this slot
	/// finds no recipe and only removes the airship. WakeUp leaves the slot awake for its next
	/// recipe, and the spawned visuals are destroyed before the reference is dropped.
	/// </summary>
	private void CancelBlueprint_Instance(CrafterSingle crafterSingle)
	{
		if (crafterSingle == null) return;
		crafterSingle.CancelBlueprint();
		crafterSingle.recipe = null;
		crafterSingle.blueprint = null;
		if (crafterSingle.blueprintInstance != null) crafterSingle.blueprintInstance.DestroySelf(true);
		crafterSingle.blueprintInstance = null;
		crafterSingle.WakeUp();
		crafterSingle.availableAirships = 0;
		crafterSingle.inputGoodsList = null;
		crafterSingle.neededGoods = null;
		crafterSingle.storage = null;
		crafterSingle.storageTotal = null;
		crafterSingle.progress = 0;
		crafterSingle.missingGoodsType = null;
		crafterSingle.progressMax = 0;
		if (crafterSingle.goodsVisual != null)
		{
			foreach (CrafterSingle.GoodsVisual goodsVisual in crafterSingle.goodsVisual) 
			{
				UnityEngine.Object.Destroy(goodsVisual.transform.gameObject);
			}
		}
		crafterSingle.goodsVisual = null;
		InnerCrafter_Handler.HideMain(crafterSingle.index);
		Event_Speaker.Broadcast(Event_Trigger.Main_RecipeCanceled, crafterSingle);
	}

	/// <summary>
	/// Reached from the FinalItemBuilt callback, so blueprintInstance is set. Main_RecipeCompleted
	/// fires before the reset so listeners still see the finished recipe, and
	/// Main_RecipeCompletedLate fires after it.
	/// </summary>
	private void BlueprintCompleted(int index) {
		CrafterSingle crafterSingle = crafterSingleList[index];
		Event_Speaker.Broadcast(Event_Trigger.Main_RecipeCompleted, crafterSingle);
		GoodsType completedType = crafterSingle.recipe.GetOutputGoods()[0];
		Scenario_Event.Trigger(Scenario_Event.TriggerType.Crafted_Main, completedType);
		if (completedType == GoodsType.main_AirshipStorage) { // First Airship, so spawn new Airship next to Main
			AirshipStorage.Spawn(GetAirshipPosition() + new Vector3(0, 30));
			GameTimeline.Trigger("AirshipBuilt");
			Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.AirshipsBuilt, 1);
		}
		if (completedType == GoodsType.main_ShipTrading) {
			ShipTrading.Spawn(Building_Port.instanceList[0]);
			GameTimeline.Trigger("ShipBuilt");
			Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.ShipsBuilt, 1);
		}
		// Upgrade Token
		if (completedType == GoodsType.main_UpgradeToken1) {
			AddToken(1, 1);
			GameTimeline.Trigger("Token1");
			Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.TokensCrafted, 1);
		}
		if (completedType == GoodsType.main_UpgradeToken2) {
			AddToken(2, 1);
			GameTimeline.Trigger("Token2");
			Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.TokensCrafted, 1);
		}
		if (completedType == GoodsType.main_UpgradeToken3) {
			AddToken(3, 1);
			GameTimeline.Trigger("Token3");
			Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.TokensCrafted, 1);
		}
		if (completedType == GoodsType.main_UpgradeToken4) {
			AddToken(4, 1);
			GameTimeline.Trigger("Token4");
			Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.TokensCrafted, 1);
		}
		if (completedType == GoodsType.main_UpgradeToken5) {
			AddToken(5, 1);
			GameTimeline.Trigger("Token5");
			Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.TokensCrafted, 1);
		}

		crafterSingle.recipe = null;
		crafterSingle.blueprint = null;
		crafterSingle.blueprintInstance.DestroySelf(true);
		crafterSingle.blueprintInstance = null;
		crafterSingle.availableAirships = 0;
		crafterSingle.inputGoodsList = null;
		crafterSingle.neededGoods = null;
		crafterSingle.storage = null;
		crafterSingle.storageTotal = null;
		crafterSingle.progress = 0;
		crafterSingle.missingGoodsType = null;
		crafterSingle.progressMax = 0;
		foreach (CrafterSingle.GoodsVisual goodsVisual in crafterSingle.goodsVisual) 
		{
			UnityEngine.Object.Destroy(goodsVisual.transform.gameObject);
		}
		crafterSingle.goodsVisual = null;
		InnerCrafter_Handler.HideMain(index);
		Event_Speaker.Broadcast(Event_Trigger.Main_RecipeCompletedLate);
		Assistant.Trigger(Assistant.TriggerType.Main_Crafting_Complete, completedType);
	}

	public Crafting.BlueprintInstance GetBlueprintInstance(int index) {
		return crafterSingleList[index].blueprintInstance;
	}

	public Crafting.Recipe GetRecipe(int index) {
		return crafterSingleList[index].recipe;
	}

	/// <summary>
	/// Two columns 23 units apart, each with rows at y offsets 32, 16 and 0: slot 0 is top left, 2
	/// bottom left, 3 top right. Any other index falls back to slot 0's spot.
	/// </summary>
	public Vector3 GetInnerCrafterPosition(int index)
	{
		Vector3 v = GetPosition ();
		v.x += -1f;
		v.y += -0.3f;
		switch (index) {
		default:
		case 0:
			v.y += (32);
			break;
		case 1:
			v.y += (16);
			break;
		case 2:
			break;
		case 3:
			v.x += (23);
			v.y += (32);
			break;
		case 4:
			v.x += (23);
			v.y += (16);
			break;
		case 5:
			v.x += (23);
			break;
		}
		return v;
	}

	public Vector3 GetInnerCrafterScale(int index) {
		return new Vector3 (0.265f, 0.265f);
	}


	public override bool CanHaveManualOutput() {
		return false;
	}


	public override bool CanHaveManualInput() {
		return false;
	}


	/// <summary>
	/// The main building cannot be demolished and takes no manual input or output.
	/// </summary>
	protected override bool CanDemolish() {
		return false;
	}

	/// <summary>
	/// 25 x,y pairs covering every cell with x and y from 0 to 4.
	/// </summary>
	public static List<Pathfinding.Pos> GetBuildPositions()
	{
		return GetPositionsFromParams(
			0, 0, 1, 0, 2, 0, 3, 0, 4, 0,
			0, 1, 1, 1, 2, 1, 3, 1, 4, 1,
			0, 2, 1, 2, 2, 2, 3, 2, 4, 2,
			0, 3, 1, 3, 2, 3, 3, 3, 4, 3,
			0, 4, 1, 4, 2, 4, 3, 4, 4, 4);
	}

	/// <summary>
	/// Field order: 0-1 position, 2-6 tokens, 7 treasuryMax, 8 queue, 9 slots, 10-14 auto targets.
	/// Load reads by these indices, so both must change together. Enabled flags and the airship and
	/// ship flags are not part of this string.
	/// </summary>
	public override string Save() {
        String[] saveList = new string[] {
            ("" + x), "" + y, "" + token1, "" + token2, "" + token3, "" + token4, "" + token5, ""+treasuryMax,
			MyUtils.Save_List<Crafting.Recipe>(crafterQueue, delegate(Crafting.Recipe recipe) {
				return recipe.Name;
			}, "#GOODSTYPE#"),
			MyUtils.Save_Array<CrafterSingle>(crafterSingleList, delegate(CrafterSingle crafterSingle) {
				return crafterSingle.Save();
			}, "#CRAFTERSINGLEARR#"),
			"" + autoToken1, "" + autoToken2, "" + autoToken3, "" + autoToken4, "" + autoToken5
		};
        return String.Join("#MAIN#", saveList);
    }

    /// <summary>
    /// An empty string yields null. CrafterSingle.Load reaches the building through
    /// Building_Main.instance, so that must refer to main before the slot loop runs.
    /// </summary>
    public static Building_Main Load(string save) {
        if (save == string.Empty) return null;
        String[] split = save.Split(new string[] { "#MAIN#" }, StringSplitOptions.None);
        Building_Main main = (Building_Main) Building.Build(Building.Type.Main, int.Parse(split[0]), int.Parse(split[1]), Layout.Down, false, null, true, true);
		token1 = int.Parse(split[2]);
		token2 = int.Parse(split[3]);
		token3 = int.Parse(split[4]);
		token4 = int.Parse(split[5]);
		token5 = int.Parse(split[6]);
		treasuryMax = int.Parse(split[7]);
		autoToken1 = int.Parse(split[10]);
		autoToken2 = int.Parse(split[11]);
		autoToken3 = int.Parse(split[12]);
		autoToken4 = int.Parse(split[13]);
		autoToken5 = int.Parse(split[14]);

		// Queued recipes are restored by name through Crafting.GetRecipe.
		main.crafterQueue = MyUtils.Load_List<Crafting.Recipe>(split[8], delegate(string str) {
			return Crafting.GetRecipe(str);
		}, "#GOODSTYPE#");
		String[] crafterSingleList = MyUtils.SplitString(split[9], "#CRAFTERSINGLEARR#");
		for (int i = 0; i < crafterSingleList.Length - 1; i++)
		{
			main.crafterSingleList[i].Load(crafterSingleList[i]);
		}

        return main;
    }

    /// <summary>
    /// Per-slot crafting state. A slot is in use exactly when recipe is set, and stays locked until
    /// an Upgrade tier opens it.
    /// </summary>
    public class CrafterSingle {
		public int index;
		public bool locked;
		public Crafting.Recipe recipe;
		public Crafting.Blueprint blueprint;
		public Crafting.BlueprintInstance blueprintInstance;
		/// <summary>
		/// Airships currently out for this slot; removed again when they return.
		/// </summary>
		public List<AirshipMain> airships = new List<AirshipMain>();
		/// <summary>
		/// Set when the last launch found no source for the next unit; drives the NoGoods icon.
		/// </summary>
		public GoodsType missingGoodsType;
		public int progress, progressMax;
		public int availableAirships;
		/// <summary>
		/// Units still to be fetched, one per airship trip; index 0 is sent next.
		/// </summary>
		public List<GoodsType> inputGoodsList;
		public GoodsVisual[] goodsVisual;
		/// <summary>
		/// Units still owed per input type, in the same order as goodsVisual, and shown on it.
		/// </summary>
		public GoodsGroup neededGoods;
		/// <summary>
		/// Units on hand for the blueprint to consume; storageTotal counts every unit delivered and
		/// is what Save writes.
		/// </summary>
		public GoodsGroup storage;
		public GoodsGroup storageTotal;
		public bool sleeping;

		public CrafterSingle(int index)
		{
			this.index = index;
			recipe = null;
			blueprint = null;
			blueprintInstance = null;
			availableAirships = 0;
			inputGoodsList = null;
			locked = true;
		}

		public void UpdateVisual()
        {
			// Assumes goodsVisual[i] belongs to neededGoods[i], as SetBlueprint creates them.
			for (int i = 0; i < neededGoods.Length; i++)
            {
				goodsVisual[i].textMesh.text = neededGoods[i].amt.ToString();
            }
        }

		public void CancelBlueprint()
		{
			foreach (AirshipMain airshipMain in airships) airshipMain.GoBackCancelBlueprint();
		}

		public bool IsSleeping()
		{
			return sleeping;
		}
		public void Sleep()
		{
			sleeping = true;
			if (blueprintInstance != null) blueprintInstance.Pause();
		}
		public void WakeUp()
		{
			sleeping = false;
			if (blueprintInstance != null) blueprintInstance.Unpause();
		}

		public bool IsUsed()
		{
			return recipe != null;
		}

		/// <summary>
		/// Meaningful only after SetBlueprint has set progressMax.
		/// </summary>
		public float GetProgressPercentage() {
			return ((float) progress / (float) progressMax);
		}

		/// <summary>
		/// Three fields: recipe name or empty, delivered totals or empty, and the sleeping flag.
		/// Progress, blueprint and visuals are not written; Load rebuilds them.
		/// </summary>
		public string Save()
		{
			string[] saveList = new string[] {
				recipe == null ? string.Empty : "" + recipe.Name,
				storageTotal == null ? string.Empty : storageTotal.Save(),
				sleeping ? "1" : "0"
			};
			return String.Join("#CRAFTERSINGLE#", saveList);	
		}
		/// <summary>
		/// SetRecipe rebuilds the slot through SetBlueprint; each saved delivered unit is then
		/// taken off neededGoods and inputGoodsList so airships fetch only the rest. Wood needed 10
		/// with 4 saved leaves 6, and four wood entries are removed.
		/// </summary>
		public void Load(string save)
		{
			string[] split = MyUtils.SplitString(save, "#CRAFTERSINGLE#");
			if (split[0] != string.Empty)
			{
				Building_Main.instance.SetRecipe(Crafting.GetRecipe(split[0]), index);
				if (split[1] != string.Empty)
				{
					storageTotal = GoodsGroup.Load(split[1]);
					storage = GoodsGroup.Load(split[1]);
					for (int i = 0; i < storage.Length; i++)
					{
						Goods goods = storage[i];
						neededGoods.RemoveKeepZero(goods);
						for (int n = 0; n < goods.amt; n++)
						{
							inputGoodsList.Remove(goods.type);
						}
					}
					UpdateVisual();
				}
			}
		}

		/// <summary>
		/// Links a spawned goods marker to its text label and the goods type it shows.
		/// </summary>
		public struct GoodsVisual {
			public Transform transform;
			public TextMesh textMesh;
			public GoodsType goodsType;
			public GoodsVisual(Transform transform, TextMesh textMesh, GoodsType goodsType) {
				this.transform = transform;
				this.textMesh = textMesh;
				this.goodsType = goodsType;
			}
		}
	}

}

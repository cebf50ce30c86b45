using UnityEngine;
using System;
using System.Collections.Generic;

using myNameSpace;
using Random = UnityEngine.Random;

/// <summary>
/// Building that automatically produces Goods with a Blueprint if it has the required Goods
/// They have 3 Tiers, each one produces faster and has its tile type extend.
/// </summary>
public class Building_Crafter : Building {
	public static List<Building_Crafter> instanceList = new List<Building_Crafter>();
	
	/// <summary>
	/// Returns the first Building_Crafter with a specific Recipe
	/// </summary>
	public static Building_Crafter GetFirstCrafterWithRecipe(Crafting.Recipe recipe) {
		foreach (Building_Crafter crafter in instanceList) {
			if (crafter.recipe == recipe) return crafter;
		}
		return null;
	}

	public static void Init_Static() {
		instanceList = new List<Building_Crafter>();
	}

	private int fertility; // 0-3, the most common fertility level on the building tiles
	private Crafting.Recipe recipe;
	private Crafting.Blueprint blueprint;
	private Crafting.BlueprintInstance blueprintInstance;

	private int hasNoBlueprintCounter;
	private int hasNoInputRoute;
	private int hasNoOutputRoute;
	private ErrorMessages.Single hasNoBlueprintErrorMessage;
	private ErrorMessages.Single noInputRouteErrorMessage;
	private ErrorMessages.Single noOutputRouteErrorMessage;
	
	/// <summary>
	/// Basic Constructor
	/// </summary>
	/// <param name="x">X position in the world</param>
	/// <param name="y">Y position in the world</param>
	/// <param name="recipe">Recipe to use</param>
	/// <param name="layout">Layout of the building</param>
	/// <param name="islandId">Id of the Island the building is on</param>
	public Building_Crafter(int x, int y, Crafting.Recipe recipe, Layout layout, int islandId) : base(Type.Crafter, x, y, layout, islandId) {
		instanceList.Add(this);
		this.recipe = recipe;
		
		// Defines the Name
		int count = 0;
		// The count includes this building, added just above, so the first crafter of a recipe
		// gets the suffix 1.
		foreach (Building_Crafter buildingCrafter in instanceList) {
			if (buildingCrafter.recipe == recipe) count++;
		}
		Name = recipe.NameReadable + " " + count;
		
		// Positions
		this.specialPositions = Building_Crafter.GetSpecialPositions(layout, IsHarvester(), x, y);
		RepositionSpecialPositions();

		// Tiers run from 0 to 2.
		tierMax = 2;
		
		// Only harvesters compute fertility; other crafters keep 0.
		if (recipe.IsHarvester()) {
			fertility = GetFertilityAt(x, y, recipe.fertilityType, layout, islandId);
		}
		blueprint = Crafting.GetBlueprint(recipe);
		if (blueprint != null) {
			blueprintInstance = new Crafting.BlueprintInstance(this, blueprint, fertility, tier);
			// Created paused; UnderConstructionComplete or TryWake unpauses it.
			blueprintInstance.Pause();
		}
		// SetupDefaultBlueprint does nothing if a blueprint was already found above.
		if (Assistant.ShouldActivateDefaultBlueprint(recipe)) SetupDefaultBlueprint();
		
		SetupMaxGoods();

		RepositionAirshipPos();
		
		InnerCrafter_Handler.Show(this); // Has to be after map blueprints are setup
		
		if (Options.AutoLoadDefault) {
			if (!Assistant.IsEnabled() || (Assistant.IsEnabled() && Assistant.CanAutoLoadDefaultBlueprint())) {
                List<Crafting.Blueprint> blueprintList = Crafting.GetAllBlueprints(recipe);
                if (blueprintList.Count == 0 && Crafting.HasDefaultBlueprint(recipe)) {
                    // The clone is saved under a "Default " name but is not assigned to this
                    // building here.
                    Crafting.Blueprint blueprint = Crafting.GetDefaultBlueprint_Clone(recipe);
                    blueprint.Name = "Default " + blueprint.Name;
                    blueprint.Save_File();
                }
            }
        }
	}

	public override void DictionaryCloneReAddBlueprintInstanceGoods(ref Dictionary<GoodsType, int> dic) {
		if (blueprintInstance != null) {
			foreach (GoodsType goodsType in blueprintInstance.GetReAddGoodsList()) {
				// Each listed type must already be a key in dic, or the increment throws
				// KeyNotFoundException. A type listed twice is added twice.
				dic[goodsType]++;
			}
		}
	}

	/// <summary>
	/// Sets the Default Blueprint
	/// </summary>
	public void SetupDefaultBlueprint() {
		if (blueprint == null) {
			List<Crafting.Blueprint> blueprintList = Crafting.GetAllBlueprints(recipe);
			// Takes the first stored blueprint. The default clone in the else branch is saved but
			// not assigned.
			if (blueprintList.Count > 0) { // Has at least one blueprint
				SetBlueprint(blueprintList[0]);
			} else { // No blueprint, create default if exists
				if (Crafting.HasDefaultBlueprint(recipe)) {
					Crafting.Blueprint blueprint = Crafting.GetDefaultBlueprint_Clone(recipe);
					blueprint.Save_File();
				}
			}
		}
	}

	/// <summary>
	/// Returns the fertility level, used for Harvester Crafters
	/// </summary>
	public int GetFertility() {
		return fertility;
	}

	/// <summary>
	/// Sleeps the Building, effectively pausing its Blueprint and not allowing new Goods to be added
	/// And makes its Airship stop (if it has one)
	/// </summary>
	public override void Sleep() {
		if (IsSleeping()) return;
		base.Sleep();
		if (blueprintInstance != null) {
			blueprintInstance.Pause();
		}
	}

	/// <summary>
	/// Wakes the Buildings, if it is Sleeping
	/// Checks if it has Workers Available to wake
	/// </summary>
	public override void TryWake() {
		if (!IsSleeping()) return;
		// Crafters that make research goods can only wake if worker happiness allows it; the
		// warning shows for 1.5 seconds.
		if (IsResearchGoods() && !WorkerHappiness.CanEnableLabCrafters()) {
			Tooltip_UI_Warning.ShowWarning("Reputation too low!", 1.5f);
			return;
		}
		// Without enough workers the building stays asleep and no message is shown.
		if (GameState.HasWorkersAvailableIgnoreZero(GetWorkerCost())) {
			base.TryWake();
			if (blueprintInstance != null) {
				blueprintInstance.Unpause();
			}
		}
	}

	/// <summary>
	/// Returns the width of the Building in tiles
	/// </summary>
	public override int GetWidth() {
		// Harvesters are 2x2 and the others 3x3, matching GetBuildPositions.
		return IsHarvester() ? 2 : 3;
	}

	/// <summary>
	/// Returns the height of the Building in tiles
	/// </summary>
	public override int GetHeight() {
		return IsHarvester() ? 2 : 3;
	}


	private void ClearNoBlueprintErrorMessage() {
		hasNoBlueprintCounter = 0;
		if (hasNoBlueprintErrorMessage != null) {
			ErrorMessages.RemoveMessage(hasNoBlueprintErrorMessage);
			hasNoBlueprintErrorMessage = null;
		}
	}

	private void ClearNoInputErrorMessage() {
		hasNoInputRoute = 0;
		if (noInputRouteErrorMessage != null) {
			ErrorMessages.RemoveMessage(noInputRouteErrorMessage);
			noInputRouteErrorMessage = null;
		}
	}

	private void ClearNoOutputErrorMessage() {
		hasNoOutputRoute = 0;
		if (noOutputRouteErrorMessage != null) {
			ErrorMessages.RemoveMessage(noOutputRouteErrorMessage);
			noOutputRouteErrorMessage = null;
		}
	}
	
	/// <summary>
	/// Event_Callback, checks for Events
	/// </summary>
	public override void Event_Callback(Event_Trigger trigger, object obj) {
		base.Event_Callback(trigger, obj);
		switch (trigger) {
		case Event_Trigger.Time_Tick_5:
			// Check if the structure has no Blueprint
			if (blueprint != null) {
				ClearNoBlueprintErrorMessage();
			} else {
				// The counter keeps rising past 30, so the message is added only once, when it
				// reaches exactly 30. Clearing it resets the counter to 0.
				hasNoBlueprintCounter++;
				if (hasNoBlueprintCounter == 30) {
					hasNoBlueprintErrorMessage = ErrorMessages.AddMessage("Building " + Name + " has no Blueprint!", GetAirshipPosition());
				}
			}

			// Check Input Route
			if (HasInputGoods()) {
				if (HasInputRoute()) {
					ClearNoInputErrorMessage();
				} else {
					hasNoInputRoute++;
					if (hasNoInputRoute == 30) {
						noInputRouteErrorMessage = ErrorMessages.AddMessage("Building " + Name + " has no Input Route!", GetAirshipPosition());
					}
				}
			}
			
			// Check Output Route
			if (HasOutputGoods()) {

				if (HasOutputRoute()) {
					ClearNoOutputErrorMessage();
				} else {
					hasNoOutputRoute++;
					// Research-goods crafters skip the message at 30 and use the check below
					// instead.
					if (hasNoOutputRoute == 30 && !IsResearchGoods()) {
						noOutputRouteErrorMessage = ErrorMessages.AddMessage("Building " + Name + " has no Output Route!", GetAirshipPosition());
					}

					// Example: at 40, 50, 60 and so on, the message is added only if none is
					// showing and the first lab is busy.
					if (hasNoOutputRoute > 30 && (hasNoOutputRoute % 10 == 0) && IsResearchGoods() && noOutputRouteErrorMessage == null && Building_Lab.instanceList.Count > 0 && !Building_Lab.instanceList[0].IsIdle()) {
						noOutputRouteErrorMessage = ErrorMessages.AddMessage("Building " + Name + " has no Output Route!", GetAirshipPosition());
					}
				}
			}

			break;
		case Event_Trigger.Blueprint_Created:
			Crafting.Blueprint newBlueprint = (Crafting.Blueprint)obj;
			// A new blueprint is only adopted when this building has none.
			if (newBlueprint.recipe == recipe && this.blueprint == null) {
				SetBlueprint(newBlueprint);
			}
			break;
		case Event_Trigger.Blueprint_Changed:
			newBlueprint = (Crafting.Blueprint)obj;
			// The blueprint is applied again so the instance is rebuilt with its changes.
			if (newBlueprint == this.blueprint) {
				SetBlueprint(newBlueprint);
			}
			break;
		}
	}

	/// <summary>
	/// Returns true if the recipe is Harvester
	/// </summary>
	/// <returns></returns>
	public bool IsHarvester() {
		return recipe.IsHarvester();
	}

	/// <summary>
	/// Returns true if the recipe is ResearchGoods
	/// </summary>
	/// <returns></returns>
	public bool IsResearchGoods() {
		return recipe.IsResearchGoods();
	}

	/// <summary>
	/// Gets the Fertility of the building based on its possible positions in the Global Position
	/// </summary>
	public static int GetFertilityAtGlobal(int x, int y, GoodsType goodsType, Layout layout) {
		MapManager.PositionInfo positionInfo;
		if (MapManager.TryGetPositionInfoGlobal(x, y, out positionInfo)) {
			return GetFertilityAt(positionInfo.localX, positionInfo.localY, goodsType, layout, positionInfo.islandId);
		}
		return 0;
	}

	/// <summary>
	/// Gets the Fertility of the building based on its possible positions in the Local Position of the Island
	/// </summary>
	public static int GetFertilityAt(int x, int y, GoodsType goodsType, Layout layout, int islandId) {
		// Offsets are relative to (x, y); the shape comes from isHarvestable, not from the recipe.
		List<Pathfinding.Pos> posList = Building_Crafter.GetBuildPositions(goodsType.isHarvestable, layout);

		int fertility0 = 0;
		int fertility1 = 0;
		int fertility2 = 0;
		int fertility3 = 0;

		foreach (Pathfinding.Pos pos in posList) {
			int posFertility = MapManager.GetFertilityAt(islandId, x + pos.x, y + pos.y, goodsType);
			switch (posFertility) {
			// Values outside 1-3 count as 0.
			default:
			case 0: fertility0++; break;
			case 1: fertility1++; break;
			case 2: fertility2++; break;
			case 3: fertility3++; break;
			}
		}

		// Ties go to the higher level. Example: two tiles at 3 and two at 1 give 3, and four tiles
		// at 0 give 0.
		if (fertility3 >= fertility2 && fertility3 >= fertility1 && fertility3 >= fertility0) return 3;
		if (fertility2 >= fertility3 && fertility2 >= fertility1 && fertility2 >= fertility0) return 2;
		if (fertility1 >= fertility3 && fertility1 >= fertility2 && fertility1 >= fertility0) return 1;

		return 0;
	}

	public override int CalcLevel_Instance() {
		return 0; // No Instance Crafter levels yet
	}

	/// <summary>
	/// Returns a TypeComplexe for this building, with the building type, recipe, and worker type
	/// </summary>
	public override TypeComplex GetTypeComplex() {
		return new TypeComplex(type, recipe, Building_House.Type.Worker);
	}

	/// <summary>
	/// Returns the Maintenance Cost of the building
	/// Harvester, Normal, Lab
	/// </summary>
	public override int GetMaintenanceCost() {
		// Example at tier 1: harvester 45, research 75, other 120.
		if (IsHarvester()) return 30 + 15*tier;
		if (IsResearchGoods()) return 50 + 25*tier;
		return 80 + 40*tier;
	}

	/// <summary>
	/// Returns the selected Blueprint
	/// </summary>
	public override Crafting.Blueprint GetBlueprint() {
		return blueprint;
	}

	/// <summary>
	/// Returns the BlueprintInstance
	/// BlueprintInstance defines speed, what is being produced, etc
	/// </summary>
	public override Crafting.BlueprintInstance GetBlueprintInstance() {
		return blueprintInstance;
	}

	/// <summary>
	/// Returns the Recipe of the building
	/// </summary>
	public override Crafting.Recipe GetRecipe() {
		return recipe;
	}

	/// <summary>
	/// Returns the cost of the upgrade
	/// </summary>
	public override Structs.Cost GetUpgradeCost() {
		switch (tier) {
		// Any tier other than 1 returns the first upgrade cost.
		default:
		case 0: return recipe.upgradeCost1;
		case 1: return recipe.upgradeCost2;
		}
	}

	/// <summary>
	/// Upgrades the Building and all its container values (storage)
	/// </summary>
	public override void Upgrade() {
		base.Upgrade();
		RefreshBlueprint();
	}

	/// <summary>
	/// Gets the Crafting Speed based on the tier and if its Sleeping
	/// </summary>
	public Crafting.BlueprintSpeed GetCraftingSpeed() {
		// Null when no blueprint instance exists.
		if (blueprintInstance == null) return null;
		return blueprintInstance.speedPerDayRounded;
	}

	/// <summary>
	/// Sets the Tier, is called by Load()
	/// </summary>
	/// <param name="tier"></param>
	private void SetUpgradeTier(int tier) {
		this.tier = tier;
		// The constructor built the instance at tier 0, so it is rebuilt here with the loaded
		// tier.
		RefreshBlueprint();
		SetupMaxGoods();
	}

	/// <summary>
	/// Refreshes the Blueprint, as it can depend on the tier level
	/// </summary>
	private void RefreshBlueprint() {
		blueprint = Crafting.GetBlueprint(recipe);
		if (blueprint != null) {
			SetBlueprint(blueprint);
		} else {
			// Without a blueprint the old instance is destroyed and the inner display is shown
			// again without it.
			if (blueprintInstance != null) {
				blueprintInstance.DestroySelf(true);
				blueprintInstance = null;

				InnerCrafter_Handler.Hide(this);
				InnerCrafter_Handler.Show(this);
			}
		}
	}
	
	/// <summary>
	/// Sets the Blueprint, with a preference to work with other buildings with the same Recipe
	/// </summary>
	public void SetBlueprint(Crafting.Blueprint blueprint) {
		this.blueprint = blueprint;
		
		if (blueprintInstance != null) {
			// The old instance is destroyed before the replacement is made.
			blueprintInstance.DestroySelf(true);
		}
		
		blueprintInstance = new Crafting.BlueprintInstance(this, blueprint, fertility, tier);
		// Stays paused until UnderConstructionComplete or TryWake unpauses it.
		if (IsUnderConstruction() || IsSleeping()) {
			blueprintInstance.Pause();
		}

		if (blueprint != null) {
			ClearNoBlueprintErrorMessage();
		}

		InnerCrafter_Handler.Hide(this);
		InnerCrafter_Handler.Show(this);

		Event_Speaker.Broadcast(Event_Trigger.Blueprint_Assigned, this);
	}

	/// <summary>
	/// Called when the building stops being Under Construction
	/// </summary>
	public override void UnderConstructionComplete() {
		base.UnderConstructionComplete();
		if (blueprintInstance != null && !IsSleeping()) {
			blueprintInstance.Unpause();
		}
	}

	/// <summary>
	/// Demolishes the Building
	/// </summary>
	protected override void Demolish() {
		// Messages are removed before demolishing, so none stays listed for a removed building.
		ClearNoBlueprintErrorMessage();
		ClearNoInputErrorMessage();
		ClearNoOutputErrorMessage();
		base.Demolish();
		instanceList.Remove(this);

		InnerCrafter_Handler.Hide(this);
	}

	/// <summary>
	/// Returns the list of all possible Input Goods
	/// </summary>
	public override List<Goods> GetInputGoods() {
		List<Goods> goodsList = new List<Goods>();
		foreach (GoodsType goodsType in recipe.GetInputGoods()) {
			goodsList.Add(new Goods(goodsType, 1));
		}
		return goodsList;
	}

	/// <summary>
	/// Returns the list of all Unique Goods
	/// </summary>
	public override List<Goods> GetInputGoodsUnique() {
		List<Goods> goodsList = new List<Goods>();
		foreach (GoodsType goodsType in recipe.GetInputGoodsUnique()) {
			goodsList.Add(new Goods(goodsType, 1));
		}
		return goodsList;
	}

	/// <summary>
	/// Returns the list of all possible Output Goods
	/// </summary>
	public override List<Goods> GetOutputGoods() {
		List<Goods> goodsList = new List<Goods>();
		foreach (GoodsType goodsType in recipe.GetOutputGoods()) {
			goodsList.Add(new Goods(goodsType, 1));
		}
		return goodsList;
	}

	/// <summary>
	/// Returns the list of all Unique Goods
	/// </summary>
	public override List<Goods> GetOutputGoodsUnique() {
		List<Goods> goodsList = new List<Goods>();
		foreach (GoodsType goodsType in recipe.GetOutputGoodsUnique()) {
			goodsList.Add(new Goods(goodsType, 1));
		}
		return goodsList;
	}
	
	/// <summary>
	/// Always true, each building has an Output side that can be manipulated by the player
	/// </summary>
	public override bool CanHaveManualOutput() {
		return true;
	}

	/// <summary>
	/// Returns true if there is the special position is Input
	/// </summary>
	public override bool CanHaveManualInput() {
		// Harvesters only have an Output position, so they never allow manual input.
		foreach (SpecialPosition specialPosition in specialPositions) {
			if (specialPosition.type == SpecialPosition.Type.Input) return true;
		}
		return false;
	}

	/// <summary>
	/// Setups the Max Goods for Input and Output Goods, based on its recipe, no tier parameters involved
	/// </summary>
	private void SetupMaxGoods() {
		foreach (Crafting.Recipe.Item item in recipe.input) {
			dicGoodsMax[item.goods.type] = item.maxGoods;
		}
		// Outputs are set after inputs, so a type that is on both sides keeps the output cap.
		foreach (Crafting.Recipe.Item item in recipe.output) {
			dicGoodsMax[item.goods.type] = item.maxGoods;
		}
	}

	/// <summary>
	/// Returns the building positions needed for building area detection
	/// </summary>
	public override List<Pathfinding.Pos> GetPositionList() {
		return Building.GetBuildPositions(type, x, y, layout, recipe);
	}

	/// <summary>
	/// Returns the building positions needed for building area detection based on Layout
	/// </summary>
	public static List<Pathfinding.Pos> GetBuildPositions(bool isHarvester, Layout layout) {
		if (isHarvester) {
			return Building.GetPositionsFromParams(new int[] {
				0, 0, 1, 0,
				0, 1, 1, 1
			});
		} else {
			return Building.GetPositionsFromParams(new int[] {
				0, 0, 1, 0, 2, 0,
				0, 1, 1, 1, 2, 1,
				0, 2, 1, 2, 2, 2
			});
		}
	}

	/// <summary>
	/// Returns the special positions needed for the Crafter based on the inputted layout
	/// </summary>
	public static List<SpecialPosition> GetSpecialPositions(Layout layout, bool isHarvester, int x = 0, int y = 0) {
		List<SpecialPosition> tempPositionList = new List<SpecialPosition>();
		
		if (isHarvester) {
			switch (layout) {
			// A harvester is 2x2. For Down, the output sits one tile to the right at x+2 and faces
			// Left into the building.
			case Layout.Down: tempPositionList.Add(new SpecialPosition(new Pathfinding.Pos(x+2,y), SpecialPosition.Dir.Left, SpecialPosition.Type.Output)); break;
			case Layout.Left: tempPositionList.Add(new SpecialPosition(new Pathfinding.Pos(x,y-1), SpecialPosition.Dir.Up, SpecialPosition.Type.Output)); break;
			case Layout.Up: tempPositionList.Add(new SpecialPosition(new Pathfinding.Pos(x-1,y+1), SpecialPosition.Dir.Right, SpecialPosition.Type.Output)); break;
			case Layout.Right: tempPositionList.Add(new SpecialPosition(new Pathfinding.Pos(x+1,y+2), SpecialPosition.Dir.Down, SpecialPosition.Type.Output)); break;
			}
		} else {
			switch (layout) {
			case Layout.Down:
				tempPositionList.Add(new SpecialPosition(new Pathfinding.Pos(x-1,y+2), SpecialPosition.Dir.Right, SpecialPosition.Type.Input));
				tempPositionList.Add(new SpecialPosition(new Pathfinding.Pos(x+3,y), SpecialPosition.Dir.Left, SpecialPosition.Type.Output));
				break;
			case Layout.Left:
				tempPositionList.Add(new SpecialPosition(new Pathfinding.Pos(x+2,y+3), SpecialPosition.Dir.Down, SpecialPosition.Type.Input));
				tempPositionList.Add(new SpecialPosition(new Pathfinding.Pos(x,y-1), SpecialPosition.Dir.Up, SpecialPosition.Type.Output));
				break;
			case Layout.Up:
				tempPositionList.Add(new SpecialPosition(new Pathfinding.Pos(x+3,y), SpecialPosition.Dir.Left, SpecialPosition.Type.Input));
				tempPositionList.Add(new SpecialPosition(new Pathfinding.Pos(x-1,y+2), SpecialPosition.Dir.Right, SpecialPosition.Type.Output));
				break;
			case Layout.Right:
				tempPositionList.Add(new SpecialPosition(new Pathfinding.Pos(x,y-1), SpecialPosition.Dir.Up, SpecialPosition.Type.Input));
				tempPositionList.Add(new SpecialPosition(new Pathfinding.Pos(x+2,y+3), SpecialPosition.Dir.Down, SpecialPosition.Type.Output));
				break;
			}
		}
		return tempPositionList;
	}
	
	/// <summary>
	/// Returns the saved string of the Building, used to Save the game
	/// </summary>
	public override string Save() {
		// Load reads these fields by index, so the order matters. Name comes last, and no field
		// may contain the separator.
		string[] arr = {
			""+x,
			""+y,
			""+layout,
			""+recipe.Name,
			""+islandId,
			""+tier,
			""+IsSleeping(),
			Save_Dictionary(),
			fullCost.Save(),
			Name
		};
		return string.Join("#CRAFTER#", arr);
	}
	
	/// <summary>
	/// Builds the Building based on a save string
	/// </summary>
	public static Building_Crafter Load(string save) {
		if (save == string.Empty) return null;
		string[] arr = save.Split(new string[]{"#CRAFTER#"}, System.StringSplitOptions.None);

		int x = int.Parse(arr[0]);
		int y = int.Parse(arr[1]);

		Layout layout = MyUtils.GetEnumFromString<Layout>(arr[2]);

		Crafting.Recipe recipe = Crafting.GetRecipe(arr[3]);
		int islandId = int.Parse(arr[4]);

		Building_Crafter crafter = (Building_Crafter)Building.Build(Type.Crafter, x, y, layout, false, recipe, true, true, Building_House.Type.Worker, islandId);
		// The tier is set first so the blueprint and caps match it. Sleep, goods, cost and name
		// follow.
		crafter.SetUpgradeTier(int.Parse(arr[5]));
		if (bool.Parse(arr[6])) crafter.Sleep();
		crafter.Load_Dictionary(arr[7]);
		crafter.fullCost = Structs.Cost.Load(arr[8]);
		// A save with only nine fields keeps the name generated by the constructor.
		if (arr.Length < 10) MyUtils.StringArrPush(ref arr, ""+crafter.Name);
		crafter.Name = arr[9];
		return crafter;
	}
}

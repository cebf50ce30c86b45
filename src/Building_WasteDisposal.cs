/*
 * Defines a 4x4 building that accepts only waste, stores up to 10 and processes it through a
 * crafting blueprint for the dWaste recipe. It holds a recipe, the blueprint chosen for it and a
 * BlueprintInstance built from that blueprint and the current tier. SetBlueprint creates each
 * instance and keeps it paused while the building is under construction or asleep. Sleep, TryWake
 * and UnderConstructionComplete pause and unpause it, and blueprint events replace or rebuild it.
 * Instances register in a static list that Init_Static must create first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Pathfinding;
using myNameSpace;
using System.Linq;

public class Building_WasteDisposal : Building {
    /// <summary>
    /// Registry of live disposals; its count after adding numbers the names, and Demolish removes
    /// entries.
    /// </summary>
    public static List<Building_WasteDisposal> instanceList;

    private Crafting.Recipe recipe;
    private Crafting.Blueprint blueprint;
    /// <summary>
    /// The running crafter, which stays null until a blueprint is set and is rebuilt whenever the
    /// blueprint or tier is reapplied.
    /// </summary>
    private Crafting.BlueprintInstance blueprintInstance;

    public Building_WasteDisposal(int x, int y, Layout layout, int islandId) : base(Type.WasteDisposal, x, y, layout, islandId) {
        instanceList.Add(this);
        Name = "Waste Disposal " + instanceList.Count;
        tierMax = 2;
        
        specialPositions = GetSpecialPositions(layout, x, y);
        RepositionSpecialPositions();

        // The recipe must be set before the Assistant check below, which reads it.
        SetRecipe(Crafting.GetRecipe("dWaste"));

        if (Assistant.ShouldActivateDefaultBlueprint(recipe)) {
            SetupDefaultBlueprint();
        }

        if (!Assistant.IsEnabled()) {
            // The achievement is attempted only when the Assistant is off.
            Steamworks_Stats.TryAchievement("buildWasteDisposal");
        }
    }

    public static void Init_Static() {
        instanceList = new List<Building_WasteDisposal>();
    }

    /// <summary>
    /// Acts only when no blueprint is set. It adopts the first stored blueprint for the recipe.
    /// Failing that, it clones the recipe's default and saves it to file without assigning it;
    /// Event_Callback adopts a blueprint when a Blueprint_Created event for this recipe arrives.
    /// </summary>
    public void SetupDefaultBlueprint() {
        if (blueprint == null) {
            List<Crafting.Blueprint> allBlueprints = Crafting.GetAllBlueprints(recipe);
            if (allBlueprints.Count > 0) {
                SetBlueprint(allBlueprints[0]);
            } else {
                if (Crafting.HasDefaultBlueprint(recipe)) {
                    Crafting.Blueprint blueprint = Crafting.GetDefaultBlueprint_Clone(recipe);
                    blueprint.Save_File();
                }
            }
        }
    }

    /// <summary>
    /// Used by Load to apply a saved tier; refreshing the blueprint rebuilds its instance with that
    /// tier.
    /// </summary>
    private void SetUpgradeTier(int tier) {
        this.tier = tier;
        RefreshBlueprint();
        SetupMaxGoods();
    }
    /// <summary>
    /// Fetches the dWaste blueprint again. If one exists, the instance is rebuilt with the current
    /// tier. If none exists, any old instance is destroyed and the crafter panel is hidden and
    /// shown again.
    /// </summary>
    private void RefreshBlueprint() {
        // Refresh blueprint
        blueprint = Crafting.GetBlueprint(Crafting.GetRecipe("dWaste"));
        if (blueprint != null) {
            SetBlueprint(blueprint);
        } else if (blueprintInstance != null) {
            blueprintInstance.DestroySelf(true);
            blueprintInstance = null;
            InnerCrafter_Handler.Hide(this);
            InnerCrafter_Handler.Show(this);
        }
    }

    public override void Sleep() {
        // Prevents pausing twice or calling base.Sleep on a building that is already asleep.
        if (IsSleeping()) return;

        base.Sleep();
        if (blueprintInstance != null) {
            blueprintInstance.Pause();
        }
    }

    public override void TryWake() {
        if (!IsSleeping()) return;
       
        // The building wakes only when enough workers are free for it; otherwise it stays asleep
        // and the crafter stays paused.
        if (GameState.HasWorkersAvailableIgnoreZero(GetWorkerCost())) {
            base.TryWake();
            if (blueprintInstance != null) {
                blueprintInstance.Unpause();
            }
        }
    }

    public override int GetWidth() {
        return 4;
    }
    public override int GetHeight() {
        return 4;
    }
    /// <summary>
    /// Blueprint_Created adopts a new blueprint for this recipe only when none is set.
    /// Blueprint_Changed rebuilds the instance when the edited blueprint is the one in use.
    /// </summary>
    public override void Event_Callback(Event_Trigger trigger, object obj) {
        base.Event_Callback(trigger, obj);
        switch (trigger) {
        case Event_Trigger.Blueprint_Created:
            Crafting.Blueprint blueprint = (Crafting.Blueprint)obj;
            if (blueprint.recipe == recipe && this.blueprint == null) {
                SetBlueprint(blueprint);
            }
            break;
        case Event_Trigger.Blueprint_Changed:
            // Reuses the local declared in the case above, since its scope spans the whole switch.
            blueprint = (Crafting.Blueprint)obj;
            if (blueprint == this.blueprint) {
                SetBlueprint(blueprint);
            }
            break;
        }
    }
    public override int CalcLevel_Instance() {
        return 20;
    }
    public override int GetMaintenanceCost() {
        // 80 plus 40 per tier, giving 80, 120 and 160 for tiers 0 to 2.
        return 80 + (40 * tier);
    }
    public override Crafting.Blueprint GetBlueprint() {
        return blueprint;
    }
    public override Crafting.BlueprintInstance GetBlueprintInstance() {
        return blueprintInstance;
    }
    public override Crafting.Recipe GetRecipe() {
        return recipe;
    }
    public override bool CanAddGoods(GoodsType goodsType, int amt = 1) {
        // Whatever type is offered, capacity is checked against the waste count. For example, 8
        // stored plus 3 gives 11, which is over the cap of 10, so the result is false.
        return GetStorageCount(GoodsType.Waste) + amt <= GetStorageMax(GoodsType.Waste);
    }
    public override void AddGoods(GoodsType goodsType, int amt = 1) {
        // Every incoming goods type is recorded as waste.
        base.AddGoods(GoodsType.Waste, amt);
    }
    public override Structs.Cost GetUpgradeCost() {
        // Tier 1 gets the second cost; tier 0 and any other tier get the first.
        switch (tier) {
        default:
        case 0: return Scenario_Info.costs.wasteDisposal.upgradeCost1;
        case 1: return Scenario_Info.costs.wasteDisposal.upgradeCost2;
        }
    }
    public override void Upgrade() {
        base.Upgrade();
        // Rebuilds the instance with the tier left by base.Upgrade; capacities stay at 10
        // regardless of tier.
        RefreshBlueprint();
    }
    public Crafting.BlueprintSpeed GetCraftingSpeed() {
        if (blueprintInstance == null) {
            return null;
        }
        return blueprintInstance.speedPerDayRounded;
    }
    public void SetRecipe(GoodsType goodsType) {
        SetRecipe(Crafting.GetRecipe(goodsType));
    }
    public void SetRecipe(Crafting.Recipe recipe) {
        // If no blueprint exists for the new recipe, the field becomes null but any existing
        // instance is kept.
        this.recipe = recipe;
        // Refresh Blueprint
        blueprint = Crafting.GetBlueprint(recipe);
        if (blueprint != null) {
            SetBlueprint(blueprint);
        }
        SetupMaxGoods();
    }
    public void SetBlueprint(Crafting.Blueprint blueprint) {
        this.blueprint = blueprint;
        // The old instance is destroyed before it is replaced, so only one runs per building.
        if (blueprintInstance != null) {
            blueprintInstance.DestroySelf(true);
        }
        blueprintInstance = new Crafting.BlueprintInstance(this, blueprint, 0, tier, true);
        blueprintInstance.CustomAllGoodsWelded = CustomAllGoodsWelded;

        // It stays paused until UnderConstructionComplete or TryWake unpauses it.
        if (IsUnderConstruction() || IsSleeping()) {
            blueprintInstance.Pause();
        }


        // Hide then Show refreshes the crafter panel for this building.
        InnerCrafter_Handler.Hide(this);
        InnerCrafter_Handler.Show(this);

        Event_Speaker.Broadcast(Event_Trigger.Blueprint_Assigned, this);
    }
    private void CustomAllGoodsWelded() {
    }
    /// <summary>
    /// Counterpart to the pause in SetBlueprint: crafting starts once construction ends.
    /// </summary>
    public override void UnderConstructionComplete() {
        base.UnderConstructionComplete();
        if (blueprintInstance != null) {
            blueprintInstance.Unpause();
        }
    }

    protected override void Demolish() {
        base.Demolish();
        instanceList.Remove(this);
        // Also hides the crafter panel for the removed building.
        InnerCrafter_Handler.Hide(this);
    }


    public override List<Goods> GetInputGoods() {
        List<Goods> list = new List<Goods>();
        list.Add(new Goods(GoodsType.Waste, 1));
        return list;
    }
    public override List<Goods> GetInputGoodsUnique() {
        List<Goods> list = new List<Goods>();
        list.Add(new Goods(GoodsType.Waste, 1));
        return list;
    }
    public override List<Goods> GetOutputGoods() {
        List<Goods> list = new List<Goods>();
        return list;
    }
    public override List<Goods> GetOutputGoodsUnique() {
        return GetOutputGoods();
    }
    public override bool CanHaveManualOutput() => false;
    public override bool CanHaveManualInput() => true;
    private void SetupMaxGoods() {
        foreach (GoodsType goodsType in GoodsType.GetAll()) {
            dicGoodsMax[goodsType] = 10;
        }
    }
    public override List<Pos> GetPositionList() {
        // Builds the footprint from the current recipe, so recipe must be set before positions are
        // requested.
        return Building.GetBuildPositions(type, x, y, layout, recipe);
    }
    public static List<Pos> GetBuildPositions() {
        return Building.GetPositionsFromParams(
            0, 0, 1, 0, 2, 0, 3, 0,
            0, 1, 1, 1, 2, 1, 3, 1,
            0, 2, 1, 2, 2, 2, 3, 2,
            0, 3, 1, 3, 2, 3, 3, 3
        );
    }

    public static List<SpecialPosition> GetSpecialPositions(Layout layout, int x = 0, int y = 0) {
        List<SpecialPosition> list = new List<SpecialPosition>();
        // Same four side positions as the storage, but each one is an input.
        list.Add(new SpecialPosition(new Pos(x - 1, y + 2), SpecialPosition.Dir.Right, SpecialPosition.Type.Input));
        list.Add(new SpecialPosition(new Pos(x + 2, y + 4), SpecialPosition.Dir.Down, SpecialPosition.Type.Input));
        list.Add(new SpecialPosition(new Pos(x + 4, y + 1), SpecialPosition.Dir.Left, SpecialPosition.Type.Input));
        list.Add(new SpecialPosition(new Pos(x + 1, y - 1), SpecialPosition.Dir.Up, SpecialPosition.Type.Input));
        return list;
    }

    public override string Save() {
        // The order must match Load: tier, then the sleep flag, then goods and cost.
        string[] saveArr = new string[] {
            x + "",
            y + "",
            layout + "",
            islandId + "",
            tier + "",
            IsSleeping() + "",
            Save_Dictionary(),
            fullCost.Save()
        };
        return string.Join("#WASTEDISPOSAL#", saveArr);
    }

    public static Building_WasteDisposal Load(string save) {
        if (save == string.Empty) return null;
        string[] loadArr = save.Split(new string[] { "#WASTEDISPOSAL#" }, StringSplitOptions.None);
        int loadCount = 0;
        int x = int.Parse(loadArr[loadCount++]);
        int y = int.Parse(loadArr[loadCount++]);
        Layout layout = MyUtils.GetEnumFromString<Layout>(loadArr[loadCount++]);
        int islandId2 = int.Parse(loadArr[loadCount++]);
        Building_WasteDisposal building = (Building_WasteDisposal)Building.Build(Type.WasteDisposal, x, y, layout, false, null, true, true, islandId: islandId2);
        // Setting the tier first rebuilds the instance; Sleep then pauses it if the building was
        // saved asleep.
        building.SetUpgradeTier(int.Parse(loadArr[loadCount++]));
        if (bool.Parse(loadArr[loadCount++])) {
            building.Sleep();
        }
        building.Load_Dictionary(loadArr[loadCount++]);
        building.fullCost = Structs.Cost.Load(loadArr[loadCount++]);
        return building;
    }
}

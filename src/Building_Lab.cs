/*
 * Runs a research lab that works on one research item at a time. SetResearchType stores the item,
 * derives its recipe and adopts a blueprint. SetBlueprint then builds the crafting instance and a
 * table of still-needed input goods, which CanAddGoods and AddGoods consume. When AddGoods finds
 * the full research goods cost can be grabbed, it completes the research, clears the recipe,
 * blueprint and instance, and records then destroys the worker routes into the lab; the next
 * SetBlueprint rebuilds them. A 5-tick event raises error messages once the lab has gone 30 ticks
 * without a blueprint or an input route, and Save and Load round-trip the state as a
 * "#LAB#"-joined string.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using myNameSpace;

public class Building_Lab : Building {

    /// <summary>
    /// Registry of live labs: Init_Static must create it before any lab is constructed, the
    /// constructor adds to it and Demolish removes from it.
    /// </summary>
    public static List<Building_Lab> instanceList;

    // Single item crafting
    public Research.Single researchSingle;
    private GoodsType goodsType;
    private Crafting.Recipe recipe;
    private Crafting.Blueprint blueprint;
    private Crafting.BlueprintInstance blueprintInstance;

    /// <summary>
    /// Set by SetWorkerRoute only when the route starts at a storage building. It is saved as an
    /// index into Building.instanceList, and Load treats "-1" as no storage.
    /// </summary>
    private Building_Storage workerRouteFromStorage;
    private WorkerRoute workerRoute;
    /// <summary>
    /// Tier and worker count are copied from workerRoute when a research completes, and are saved
    /// and loaded with the lab.
    /// </summary>
    private WorkerRoute.Tier workerRouteTier;
    private int workerRouteWorkerCount;
    /// <summary>
    /// Routes into this lab captured just before research completion destroys them; SetBlueprint
    /// recreates one route per entry from its source and tier, then sets this back to null.
    /// </summary>
    private List<WorkerRoute> workerRoutesGoingHere;

    // Input Goods-Need dictionary
    private Dictionary<GoodsType, int> dicNeededGoods;

    // Errors
    private int hasNoBlueprintCounter;
    /// <summary>
    /// Counts 5-tick events in which the lab had input goods but no route; it is a counter, not a
    /// flag, and the message is raised when it reaches exactly 30.
    /// </summary>
    private int hasNoInputRoute;
    /// <summary>
    /// Non-null only while the matching error message is shown, so the Clear methods know there is
    /// something to remove.
    /// </summary>
    private ErrorMessages.Single hasNoBlueprintErrorMessage;
    private ErrorMessages.Single noInputRouteErrorMessage;

    /// <summary>
    /// The name number is the list count after adding, so with two labs already registered the new
    /// one ends in " 3". The constructor upgrades once for each unlocked tier research, so a lab
    /// built after sTier2 and sTier3 are unlocked starts two tiers up. Labs built earlier get the
    /// same upgrades through the ResearchCompleted event.
    /// </summary>
    public Building_Lab(int x, int y, Building.Layout layout, int islandId) : base(Building.Type.Lab, x, y, layout, islandId) {
        instanceList.Add(this);
        this.Name = type + " " + instanceList.Count;

        researchSingle = null;

        specialPositions = GetSpecialPositions(layout, x, y);
        RepositionSpecialPositions();

        // recipe is still null here, so every goods maximum is set to zero until a research is
        // assigned.
        SetupMaxGoods();

        if (Research.IsUnlocked("sTier2")) {
            Upgrade();
        }
        if (Research.IsUnlocked("sTier3")) {
            Upgrade();
        }
        if (Research.IsUnlocked("sTier4")) {
            Upgrade();
        }

        Steamworks_Stats.TryAchievement("buildLab");
    }

    public static void Init_Static() {
        instanceList = new List<Building_Lab>();
    }

    /// <summary>
    /// Adds one to dic for each entry in the instance's re-add list, so a type listed twice gains
    /// 2. Each listed type must already be a key in dic, because the increment reads the existing
    /// value.
    /// </summary>
    public override void DictionaryCloneReAddBlueprintInstanceGoods(ref Dictionary<GoodsType, int> dic) {
        if (blueprintInstance != null) {
            List<GoodsType> list = blueprintInstance.GetReAddGoodsList();
            foreach (GoodsType goodsTypeIndex in list) {
                dic[goodsTypeIndex]++;
            }
        }
    }

    /// <summary>
    /// The early return keeps an already sleeping lab from pausing its blueprint instance a second
    /// time.
    /// </summary>
    public override void Sleep() {
        if (IsSleeping()) {
            return;
        }
        base.Sleep();
        if (blueprintInstance != null) blueprintInstance.Pause();
    }

    /// <summary>
    /// Checks run in order: reputation, then researchers (only when a recipe is assigned), then
    /// worker availability. If workers are short, the lab stays asleep without a warning. The
    /// blueprint instance is unpaused only after base.TryWake has run.
    /// </summary>
    public override void TryWake() {
        if (!IsSleeping()) {
            return;
        }

        // Too low reputation
        if (!WorkerHappiness.CanEnableLabCrafters()) {
            Tooltip_UI_Warning.ShowWarning("Reputation too low!", 1.5f);
            return;
        }

        // Not enough Researchers
        if (!IsIdle() && !GameState.HasEnoughResearchers(Research.GetRequiredResearcherCount(researchSingle))) {
            Tooltip_UI_Warning.ShowWarning("Not enough Researchers!", 1.5f);
            return;
        }

        if (GameState.HasWorkersAvailableIgnoreZero(this.GetWorkerCost())) {
            base.TryWake();
            if (blueprintInstance != null) blueprintInstance.Unpause();
        }
    }

    /// <summary>
    /// Adds the current research's researcher requirement to the base worker cost, but only while a
    /// recipe is assigned.
    /// </summary>
    public Structs.WorkerTypesInt GetWorkerCostAwake() {
        Structs.WorkerTypesInt workerCost = base.GetWorkerCost();
        if (!IsIdle()) workerCost.researcherCount += Research.GetRequiredResearcherCount(researchSingle);
        return workerCost;
    }

    /// <summary>
    /// 5 by 5 matches the 25 cells listed in GetBuildPositions.
    /// </summary>
    public override int GetWidth() {
        return 5;
    }
    public override int GetHeight() {
        return 5;
    }
    /// <summary>
    /// If the new route does not start at a storage building, the previously stored storage
    /// reference is left as it was.
    /// </summary>
    public void SetWorkerRoute(WorkerRoute workerRoute) {
        this.workerRoute = workerRoute;
        if (workerRoute.from is Building_Storage) {
            this.workerRouteFromStorage = (Building_Storage)workerRoute.from;
        }
    }

    // Clear No-Blueprint Error Message
    private void ClearNoBlueprintErrorMessage() {
        // Resetting the counter means a new run of 30 ticks is needed before the message can
        // appear again.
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


    /*
     * Get Event Callback
     * */
    public override void Event_Callback(Event_Trigger trigger, object obj) {
        // The base handler runs first, before any lab-specific handling of the same trigger.
        base.Event_Callback(trigger, obj);

        switch (trigger) {
            // Only labs with a recipe are checked. Each counter keeps rising past 30, so its
            // message is created once per run, not once per tick.
            case Event_Trigger.Time_Tick_5:
                if (!IsIdle()) {
                    // Crafter is Working

                    // Check Blueprint
                    if (blueprint == null) {
                        // No Blueprint
                        hasNoBlueprintCounter++;
                        if (hasNoBlueprintCounter == 30) {
                            hasNoBlueprintErrorMessage = ErrorMessages.AddMessage("Building " + Name + " has no Blueprint!", GetAirshipPosition());
                        }
                    } else {
                        ClearNoBlueprintErrorMessage();
                    }

                    // Check Route
                    if (HasInputGoods()) {
                        // Has input Goods
                        if (!HasInputRoute()) {
                            // No Route to this Crafter
                            hasNoInputRoute++;
                            // The input route check is skipped entirely while HasInputGoods
                            // reports false, so the counter neither rises nor resets then.
                            if (hasNoInputRoute == 30) {
                                noInputRouteErrorMessage = ErrorMessages.AddMessage("Building " + Name + " has no Input Route!", GetAirshipPosition());
                            }
                        } else {
                            // Has Route to this Crafter
                            ClearNoInputErrorMessage();
                        }
                    }
                }

                break;
            // A new blueprint is adopted only if it is for the current research's recipe and the
            // lab has no blueprint yet.
            case Event_Trigger.Blueprint_Created:
                    Crafting.Blueprint eventBlueprint = (Crafting.Blueprint)obj;
                    // Check if a new Blueprint was created, for my recipe
                    if (researchSingle != null && eventBlueprint.recipe == Research.GetRecipe(researchSingle) && this.blueprint == null) {
                        SetBlueprint(eventBlueprint);
                    }
                break;

            // Re-applying the same blueprint rebuilds the instance, its limit and the needed-goods
            // table from the changed data.
            case Event_Trigger.Blueprint_Changed:
                    eventBlueprint = (Crafting.Blueprint)obj;
                    // Check if my Blueprint was changed
                    if (eventBlueprint == this.blueprint) {
                        SetBlueprint(eventBlueprint);
                    }
                break;

            // Each tier research upgrades every existing lab once, mirroring the constructor's
            // checks for labs built afterwards.
            case Event_Trigger.ResearchCompleted:
                Research.Single research = (Research.Single)obj;
                switch (research.Name) {
                    case "sTier2":
                    case "sTier3":
                    case "sTier4":
                        // Upgrade this Lab!
                        Upgrade();
                        break;
                }
                break;
        }
    }
    /// <summary>
    /// For example, tier 2 costs 200 + 100 * 2 = 400.
    /// </summary>
    public override int GetMaintenanceCost() {
        return 200 + 100 * tier;
    }

    /// <summary>
    /// recipe and researchSingle are set together by SetResearchType and cleared together when
    /// research completes, so idle means no research assigned.
    /// </summary>
    public bool IsIdle() {
        return recipe == null;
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

    // Goods Input
    public override bool CanAddGoods(GoodsType goodsType, int amt = 1) {
        // Blueprint goods are always accepted. Other types are accepted only while their remaining
        // need is above zero, and none are accepted before a blueprint has built dicNeededGoods.
        if (GoodsType.IsBlueprint(goodsType)) return true;
        return dicNeededGoods != null && dicNeededGoods.ContainsKey(goodsType) && dicNeededGoods[goodsType] > 0;
    }
    public override void AddGoods(GoodsType goodsType, int amt = 1) {
        base.AddGoods(goodsType, amt);

        // Remove one Goods from the input-needs
        if (dicNeededGoods != null && dicNeededGoods.ContainsKey(goodsType)) {
            // The need drops by the full amount added and is not clamped at zero.
            dicNeededGoods[goodsType] -= amt;
        }

        // The cost is looked up again on every delivery, and completion happens only when
        // TryGrabGoods succeeds for it.
        Goods researchGoodsCost = Research.GetResearchGoodsCost(researchSingle);

        // Has everything for Research!
        if (TryGrabGoods(researchGoodsCost)) {
            // Research Completed!
            Research.ResearchCompleted(researchSingle, false);

            // Clean up everything, to get ready for another Research
            recipe = null;
            blueprint = null;
            // The instance's re-added final goods are removed before the instance is destroyed and
            // the reference dropped.
            blueprintInstance.RemoveReAddFinalGoods();
            blueprintInstance.DestroySelf(true);
            blueprintInstance = null;
            researchSingle = null;


            // With recipe now null, this zeroes every goods maximum so the lab stops accepting
            // inputs.
            SetupMaxGoods();
            InnerCrafter_Handler.Hide(this);
            // Tier and worker count are taken from the route set through SetWorkerRoute, if one
            // was set before the research finished.
            if (workerRoute != null) {
                workerRouteTier = workerRoute.GetTier();
                workerRouteWorkerCount = workerRoute.GetWorkerCount();
            }
            // The list is captured before the routes are destroyed so that the next SetBlueprint
            // can recreate them.
            workerRoutesGoingHere = WorkerRoute.GetWorkerRoutesContaining(this);        // Save all the WorkerRoutes going here
            WorkerRoute.DestroyWorkerRoutesContaining(this);                            // Destroy that WorkerRoute, since we just use it
            workerRoute = null;
        }
    }

    /// <summary>
    /// Upgrading needs both research permission for the current tier and a tier below tierMax.
    /// </summary>
    public override bool CanUpgradeIgnoreCosts() {
        return Research.CanUpgrade(tier) && tier < tierMax;
    }

    /// <summary>
    /// A player-driven upgrade also requires the lab to be idle; the research-driven Upgrade calls
    /// do not go through this check.
    /// </summary>
    public override bool CanUpgrade() {
        return base.CanUpgrade() && this.IsIdle();
    }

    /// <summary>
    /// Tier 0 maps to upgradeCost1, 1 to upgradeCost2 and 2 to upgradeCost3; any other tier falls
    /// to the default label shared with case 0, giving upgradeCost1.
    /// </summary>
    public override Structs.Cost GetUpgradeCost() {
        switch (tier) {
            default:
            case 0: return Scenario_Info.costs.lab.upgradeCost1;
            case 1: return Scenario_Info.costs.lab.upgradeCost2;
            case 2: return Scenario_Info.costs.lab.upgradeCost3;
        }
    }

    public override void Upgrade () {
        base.Upgrade();
    }

    public Crafting.BlueprintSpeed GetCraftingSpeed() {
        // Returns null when no blueprint instance exists, such as while idle.
        if (blueprintInstance == null) return null;
        return blueprintInstance.speedPerDayRounded;
    }

    // Setup Default Blueprint - for when the player doesn't have 1 assigned
    public void SetupDefaultBlueprint() {
        // If blueprints exist for the recipe, the first one is adopted. Otherwise a default clone
        // is only saved to file, and this method does not assign it.
        if (blueprint == null) {
            // No blueprint created, yet! Maybe settlement is starting?
            // Let's check if player has ANY blueprints available with whatever recipe this crafter is assigned to
            List<Crafting.Blueprint> bpList = Crafting.GetAllBlueprints(recipe);
            if (bpList.Count > 0) {
                // There are Blueprints available
                SetBlueprint(bpList[0]);
            } else {
                // No Blueprint available - create a default one!
                if (Crafting.HasDefaultBlueprint(recipe)) {
                    Crafting.Blueprint bp = Crafting.GetDefaultBlueprint_Clone(recipe);
                    bp.Save_File();
                }
            }
        }
    }


    /*
     * Sets Ownership of this Crafter
     * */
    public void SetResearchType(Research.Single researchSingle) {
        // The research must be stored before SetRecipe, because SetBlueprint and SetupMaxGoods
        // read its goods cost.
        this.researchSingle = researchSingle;
        SetRecipe(Research.GetRecipe(researchSingle));
    }

    /*
     * SETS THE RECIPE
     * */
    public void SetRecipe(Crafting.Recipe recipe) {
        this.recipe = recipe;

        // With the option on, a default blueprint prefixed "Default " is saved when none exist for
        // the recipe, before the lookup below picks one.
        if (Options.AutoLoadDefault) {
            List<Crafting.Blueprint> bpList = Crafting.GetAllBlueprints(recipe);
            if (bpList.Count == 0 && Crafting.HasDefaultBlueprint(recipe)) {
                // Create a Default Blueprint, if one isn't already created
                Crafting.Blueprint bp = Crafting.GetDefaultBlueprint_Clone(recipe);
                bp.Name = "Default " + bp.Name;
                bp.Save_File();
            }
        }

        // If no blueprint is found, the Assistant decides whether SetupDefaultBlueprint should
        // run.
        blueprint = Crafting.GetBlueprint(recipe);
        if (blueprint != null) {
            SetBlueprint(blueprint);
        } else {
            // No Blueprint! Activate default?
            if (Assistant.ShouldActivateDefaultBlueprint(recipe)) SetupDefaultBlueprint();
        }

        // Maxima are set after the recipe so the recipe inputs and the research cost type get
        // their limits.
        SetupMaxGoods();

        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Recipe_Assigned, this);
    }

    /*
     * SETS THE BLUEPRINT
     * */
    public void SetBlueprint(Crafting.Blueprint blueprint) {
        this.blueprint = blueprint;

        // Any previous instance is destroyed first, so the lab holds at most one instance at a
        // time.
        if (blueprintInstance != null) blueprintInstance.DestroySelf(true);
        blueprintInstance = new Crafting.BlueprintInstance(this, blueprint, 0, tier, true);
        Goods researchGoodsCost = Research.GetResearchGoodsCost(researchSingle);

        // Setup the Blueprint Instance
        researchGoodsCost.amt -= GetStorageCount(researchGoodsCost.type);
        // The instance is limited to the research amount not yet in storage: a cost of 10 with 4
        // stored gives a limit of 6.
        blueprintInstance.SetLimited(researchGoodsCost.amt);

        // Input needs
        dicNeededGoods = new Dictionary<GoodsType, int>();
        // Each craft input type needs the remaining research amount, less what is already stored.
        // For example, with inputs A and B, a remaining amount of 6 and 2 of A stored, the table
        // becomes A 4 and B 6.
        List<GoodsType> researchGoodsCostList = blueprint.recipe.GetCraftInputGoods();
        GoodsGroup researchGoodsGroup = new GoodsGroup();
        for (int j = 0; j < researchGoodsCostList.Count; j++) {
            researchGoodsGroup.AddGoodsMerge(new Goods(researchGoodsCostList[j], researchGoodsCost.amt));
        }
        for (int j = 0; j < researchGoodsGroup.Length; j++) {
            Goods goods = researchGoodsGroup[j];
            goods.amt -= GetStorageCount(goods.type);
            dicNeededGoods[goods.type] = goods.amt;
        }


        // If not ready yet, pause the BlueprintInstance
        if (IsUnderConstruction() || IsSleeping()) {
            blueprintInstance.Pause();
        }

        if (blueprint != null) ClearNoBlueprintErrorMessage();

        // Check if worker route has been deleted, if so rebuild
        if (workerRoutesGoingHere != null && (workerRoutesGoingHere.Count > 0)) {
            foreach (WorkerRoute cycleWorkerRoute in workerRoutesGoingHere) {
                if (cycleWorkerRoute != null && cycleWorkerRoute.from != null) {
                    bool bAutoFillGoods;
                    new WorkerRoute(cycleWorkerRoute.from, this, WorkerRoute.GetAutoFillGoods(cycleWorkerRoute.from, this, out bAutoFillGoods), WorkerRoute.Type.Normal, true, true, cycleWorkerRoute.tier);
                }
            }
            workerRoutesGoingHere = null;
        }

        // Hiding before showing makes the crafter display refresh for the new blueprint.
        InnerCrafter_Handler.Hide(this);
        InnerCrafter_Handler.Show(this);

        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Blueprint_Assigned, this);
    }
    public override void UnderConstructionComplete() {
        base.UnderConstructionComplete();
        // This resumes an instance that SetBlueprint paused while the lab was still under
        // construction.
        if (blueprintInstance != null) blueprintInstance.Unpause();
    }

    protected override void Demolish()
    {
        base.Demolish();

        // Error messages are cleared and the lab leaves instanceList, so later ticks and lookups
        // no longer see it.
        ClearNoBlueprintErrorMessage();
        ClearNoInputErrorMessage();
        instanceList.Remove(this);
        InnerCrafter_Handler.Hide(this);
    }

    /// <summary>
    /// Each recipe input type is listed once with amount 1; the list is empty while idle. The
    /// unique and output variants below follow the same pattern.
    /// </summary>
    public override List<Goods> GetInputGoods() {
        List<Goods> goodsList = new List<Goods>();
        if (recipe == null) return goodsList;
        foreach (GoodsType type in recipe.GetInputGoods()) goodsList.Add(new Goods(type, 1));
        return goodsList;
    }

    public override List<Goods> GetInputGoodsUnique() {
        List<Goods> goodsList = new List<Goods>();
        if (recipe == null) return goodsList;
        foreach (GoodsType type in recipe.GetInputGoodsUnique()) goodsList.Add(new Goods(type, 1));
        return goodsList;
    }

    public override List<Goods> GetOutputGoods() {
        List<Goods> goodsList = new List<Goods>();
        if (recipe == null) return goodsList;
        foreach (GoodsType type in recipe.GetOutputGoods()) goodsList.Add(new Goods(type, 1));
        return goodsList;
    }
    public override List<Goods> GetOutputGoodsUnique() {
        List<Goods> goodsList = new List<Goods>();
        if (recipe == null) return goodsList;
        foreach (GoodsType type in recipe.GetOutputGoodsUnique()) goodsList.Add(new Goods(type, 1));
        return goodsList;
    }
    /// <summary>
    /// The lab accepts manual input but never offers manual output.
    /// </summary>
    public override bool CanHaveManualOutput() {
        return false;
    }
    public override bool CanHaveManualInput() {
        return true;
    }


    /// <summary>
    /// An idle lab gets zero for every goods type. Otherwise each recipe input gets its item
    /// maximum, and the research cost type is then set to the cost amount, overriding any input of
    /// the same type.
    /// </summary>
    private void SetupMaxGoods() {
        if (recipe == null) {
            // Set all to zero
            foreach (GoodsType type in GoodsType.GetAll()) {
                dicGoodsMax[type] = 0;
            }
        } else {
            foreach (Crafting.Recipe.Item item in recipe.input) {
                dicGoodsMax[item.goods.type] = item.maxGoods;
            }
            Goods researchGoodsCost = Research.GetResearchGoodsCost(researchSingle);
            dicGoodsMax[researchGoodsCost.type] = researchGoodsCost.amt;
        }
    }

    /// <summary>
    /// The recipe is passed with the type, position and layout when building the lab's cell list.
    /// </summary>
    public override List<Pathfinding.Pos> GetPositionList() {
        return Building.GetBuildPositions(type, x, y, layout, this.recipe);
    }

    public static List<Pathfinding.Pos> GetBuildPositions() {
        // Offsets 0 to 4 on both axes give all 25 cells of the 5 by 5 footprint.
        return Building.GetPositionsFromParams(
            0,0, 1,0, 2,0, 3,0, 4,0,
            0,1, 1,1, 2,1, 3,1, 4,1,
            0,2, 1,2, 2,2, 3,2, 4,2,
            0,3, 1,3, 2,3, 3,3, 4,3,
            0,4, 1,4, 2,4, 3,4, 4,4
        );
    }

    /// <summary>
    /// Any layout uses the Normal case. It places one input one tile outside the middle of each
    /// side; for a lab at (10,10) these are (9,12), (12,15), (15,12) and (12,9).
    /// </summary>
    public static List<SpecialPosition> GetSpecialPositions(Building.Layout layout, int x=0, int y=0) {
        List<SpecialPosition> specialPositionList = new List<SpecialPosition>();

        switch (layout) {
            default:
            case Building.Layout.Normal:
                specialPositionList.Add(new SpecialPosition(new Pathfinding.Pos(x - 1, y + 2), SpecialPosition.Dir.Right, SpecialPosition.Type.Input));   // Left-Middle
                specialPositionList.Add(new SpecialPosition(new Pathfinding.Pos(x + 2, y + 5), SpecialPosition.Dir.Down, SpecialPosition.Type.Input));    // Bottom-Middle
                specialPositionList.Add(new SpecialPosition(new Pathfinding.Pos(x + 5, y + 2), SpecialPosition.Dir.Left, SpecialPosition.Type.Input));   // Right-Middle
                specialPositionList.Add(new SpecialPosition(new Pathfinding.Pos(x + 2, y - 1), SpecialPosition.Dir.Up, SpecialPosition.Type.Input));     // Top-Middle
                break;
        }
        return specialPositionList;
    }

    public override string Save() {
        // The field order must match the indices Load reads. Tier is written at index 4 but not
        // read back; it is restored through the constructor's research checks.
        string[] stringString = {
            "" + x,
            "" + y,
            "" + layout, 
            "" + islandId,
            "" + tier,
            "" + IsSleeping(),
            "" + Save_Dictionary(),
            "" + fullCost.Save(),
            (researchSingle == null) ? "" : researchSingle.Name,
            "" + workerRouteTier,
            "" + workerRouteWorkerCount,
            "" + MyUtils.Save_Index<Building>(Building.instanceList, workerRouteFromStorage),
        };

        return string.Join("#LAB#", stringString);
    }

    public static Building_Lab Load(string save) {
        // An empty string yields null instead of a lab.
        if (save == "") {
            return null;
        }

        string[] content = save.Split(new string[] { "#LAB#" }, StringSplitOptions.None);

        int x = int.Parse(content[0]);
        int y = int.Parse(content[1]);
        Building.Layout layout = MyUtils.GetEnumFromString<Building.Layout>(content[2]);
        int islandId = int.Parse(content[3]);

        // Building through Building.Build runs the constructor, so registration, naming and tier
        // upgrades happen before the saved fields are applied.
        Building_Lab building = (Building_Lab)Building.Build(Building.Type.Lab, x, y, layout, false, null, true, true, Building_House.Type.Worker, islandId, false);

        if (bool.Parse(content[5])) {
            building.Sleep();
        }

        building.Load_Dictionary(content[6]);
        building.fullCost = Structs.Cost.Load(content[7]);
        building.workerRouteTier = MyUtils.GetEnumFromString<WorkerRoute.Tier>(content[9]);
        building.workerRouteWorkerCount = int.Parse(content[10]);

        // Assigning the research rebuilds the recipe, blueprint and maxima; this runs after the
        // dictionary and cost are loaded.
        Research.Single researchSingle = Research.GetResearchSingle(content[8]);
        if (researchSingle != null) {
            building.SetResearchType(researchSingle);
        }

        // Link References
        SaveLoad.LinkReferences += () => {
            if (content[11] != "-1") {
                building.workerRouteFromStorage = (Building_Storage)Building.instanceList[int.Parse(content[11])];
            }
        };

        return building;
    }
}

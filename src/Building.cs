/*
 * Buildings on island tile grids, holding the shared registry and the rules for placing, costing,
 * upgrading, storing goods and saving them. The static Build routine checks footprint, entrances,
 * assistant rules and costs, then creates the matching subclass, records what it cost, queues it
 * for construction or completes it, and marks its tiles in MapManager. Each instance stores goods
 * per GoodsType with a per-type maximum, and workers move goods through grab and drop methods,
 * optionally throttled by countdown timers. The timers tick down on the Time_Tick event it
 * subscribes to in its constructor. Init must run before any building is created, because the
 * constructor adds to the static list that Init creates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using myNameSpace;

/// <summary>
/// Base building; subclasses override the virtual getters, goods lists and Save, while placement,
/// storage and cost handling live here.
/// </summary>
public class Building {
    protected Transform transform;
    public Type type;
    public int x, y;
    public Layout layout;
    /// <summary>
    /// Tier counts upgrades from 0; CanUpgrade stops at tierMax, so a building can reach tier 3 and
    /// show as "4" in GetTierString.
    /// </summary>
    public int tier = 0, tierMax = 3;

    /// <summary>
    /// Running total of what was spent on this building, build cost plus every upgrade, so Demolish
    /// can hand the goods back.
    /// </summary>
    public Structs.Cost fullCost;

    /// <summary>
    /// Every live building; filled by the constructor, emptied of an entry by Demolish, and scanned
    /// by all the static totals and lookups.
    /// </summary>
    public static List<Building> instanceList;

    public List<UnitWorkerRoute> queueDrop;     // Queue to drop off goods
    public List<UnitWorkerRoute> queueGrab;     // Queue to grab goods
    public string Name;

    /// <summary>
    /// Current stock per goods type; the constructor seeds an entry for every GoodsType so the
    /// indexers below never miss a key.
    /// </summary>
    protected Dictionary<GoodsType, int> dicGoods = new Dictionary<GoodsType, int>();
    /// <summary>
    /// Capacity per goods type, seeded to 0, so CanAddGoods refuses every type until a subclass
    /// raises its limit.
    /// </summary>
    public Dictionary<GoodsType, int> dicGoodsMax = new Dictionary<GoodsType, int>();

    public List<SpecialPosition> specialPositions = new List<SpecialPosition>();

    protected Vector3 airshipPosition;

    /// <summary>
    /// Filled by Init; Lab, Storage, Marketplace and WasteDisposal take their cost from the
    /// scenario, the other types start with a zero cost.
    /// </summary>
    private static Dictionary<Type, Structs.Cost> dicBuildCost;
    private static Dictionary<Building_House.Type, Structs.Cost> dicBuildHouseCost;

    /// <summary>
    /// Countdown timers for drops, grabs, and a combined one used instead of both when
    /// useTotalGrabDropTimer is set; each counts ticks left before the next timed action.
    /// </summary>
    private int deliverTimer = 0;
    protected int deliverTimerDelay = 2;
    private int grabTimer = 0;
    protected int grabTimerDelay = 2;
    private int totalGrabDropTimer = 0;
    protected int totalGrabDropTimerDelay = 2;
    protected bool useTotalGrabDropTimer = false;

    public bool isDemolished = false;
    public int islandId = 0;
    private bool sleeping = false;

    /// <summary>
    /// Storage notifications: Added fires when a type goes from none to some, Removed when it goes
    /// back to none or below, Modified on every change.
    /// </summary>
    public MyUtils.DelVoid_GoodsType OnStorageAddedGoodsType, OnStorageRemovedGoodsType, OnStorageModifiedGoodsAmount;

    /// <summary>
    /// Stays true until UnderConstructionComplete; while true the timers do not tick and upgrades
    /// are refused.
    /// </summary>
    private bool underConstruction = true;
    private bool firstTick = true;
    /// <summary>
    /// Cached routes that end at or start from this building, rebuilt by
    /// RefreshInputOutputWorkerRoutes.
    /// </summary>
    private List<WorkerRoute> inputWorkerRoutes;
    private List<WorkerRoute> outputWorkerRoutes;
    private bool hasInputWorkerRoute;
    private bool hasOutputWorkerRoute;

    /// <summary>
    /// Registers itself first, so Name uses the new count; the fifth building of type Storage is
    /// named "Storage 5".
    /// </summary>
    public Building(Type type, int x, int y, Layout layout, int islandId) {
            instanceList.Add(this);
        firstTick = true;
        this.islandId = islandId;
        Name = type + " " + instanceList.Count;
        this.type = type;
        this.x = x;
        this.y = y;
        this.layout = layout;

        tier = 0;

        specialPositions = new List<SpecialPosition>();

        // Every goods type gets a zero stock and zero capacity, so lookups by type are always
        // valid on a new building.
        foreach(GoodsType goodsType in GoodsType.GetAll()) {
            dicGoods[goodsType] = 0;
            dicGoodsMax[goodsType] = 0;
        }

        queueDrop = new List<UnitWorkerRoute>();
        queueGrab = new List<UnitWorkerRoute>();

        // Uses GetPositionList, which a subclass may override, so it is computed once here and
        // refreshed by RepositionAirshipPos when the footprint changes.
        airshipPosition = GetCenterWorldPosition();

        // Empty handlers mean the storage events can be invoked without a null check; listeners
        // add to these delegates.
        OnStorageAddedGoodsType = OnStorageRemovedGoodsType = OnStorageModifiedGoodsAmount = delegate (GoodsType goodsType) { };

        RefreshInputOutputWorkerRoutes();
        // Subscribes to the "Building" channel for ticks and route changes; Demolish removes this
        // same listener.
        Event_Speaker.Add_Listener(Event_Callback, "Building");
    }

#region STATIC
    /// <summary>
    /// Must run before any building is built or loaded, because it creates instanceList and the
    /// cost tables and then each subclass's static setup.
    /// </summary>
    public static void Init() {
            instanceList = new List<Building>();
            dicBuildCost = new Dictionary<Type, Structs.Cost>();
            dicBuildHouseCost = new Dictionary<Building_House.Type, Structs.Cost>();

            // Types set to a zero cost here are priced elsewhere: Crafter by its recipe and House
            // by its house type in GetBuildCost.
            dicBuildCost[Type.Road] = new Structs.Cost(0, new Structs.WorkerTypesInt());
            dicBuildCost[Type.Delivery] = new Structs.Cost(0, new Structs.WorkerTypesInt());
            dicBuildCost[Type.Main] = new Structs.Cost(0, new Structs.WorkerTypesInt());
            dicBuildCost[Type.Construction] = new Structs.Cost(0, new Structs.WorkerTypesInt());
            dicBuildCost[Type.Lab] = Scenario_Info.costs.lab.buildCost;
            dicBuildCost[Type.Crafter] = new Structs.Cost(0, new Structs.WorkerTypesInt());
            dicBuildCost[Type.Storage] = Scenario_Info.costs.storage.buildCost;
            dicBuildCost[Type.House] = new Structs.Cost(0, new Structs.WorkerTypesInt());
            dicBuildCost[Type.Marketplace] = Scenario_Info.costs.marketplace.buildCost;
            dicBuildCost[Type.Port] = new Structs.Cost(0, new Structs.WorkerTypesInt());
            dicBuildCost[Type.WasteDisposal] = Scenario_Info.costs.wasteDisposal.buildCost;

            dicBuildHouseCost[Building_House.Type.Worker] = Scenario_Info.costs.houseWorker.buildCost;
            dicBuildHouseCost[Building_House.Type.Researcher] = Scenario_Info.costs.houseResearcher.buildCost;
            dicBuildHouseCost[Building_House.Type.Engineer] = Scenario_Info.costs.houseEngineer.buildCost;
            dicBuildHouseCost[Building_House.Type.Expert] = Scenario_Info.costs.houseExpert.buildCost;

        Building_Construction.Init_Static();
        Building_Crafter.Init_Static();
        Building_Delivery.Init_Static();
        Building_House.Init_Static();
        Building_Lab.Init_Static();
        Building_Main.Init_Static();
        Building_Port.Init_Static();
        Building_Road.Init_Static();
        Building_Storage.Init_Static();
        Building_WasteDisposal.Init_Static();
    }

    /// <summary>
    /// Removes a destroyed worker route from the grab and drop queues of every building so no queue
    /// keeps a reference to it.
    /// </summary>
    public static void UnitWorkerRouteDestroyed(UnitWorkerRoute unitWorkerRoute) {
        foreach(Building instance in instanceList) {
            instance.queueDrop.Remove(unitWorkerRoute);
            instance.queueGrab.Remove(unitWorkerRoute);
        }
    }

    /// <summary>
    /// Sums the worker cost of every awake building; sleeping buildings release their workers from
    /// this total.
    /// </summary>
    public static Structs.WorkerTypesInt GetAllWorkersUsed() {
        Structs.WorkerTypesInt workerTypesInt = new Structs.WorkerTypesInt();
        foreach(Building instance in instanceList) {
            if(instance.IsSleeping() == false) {
                workerTypesInt += instance.GetWorkerCost();
            }
        }
        return workerTypesInt;
    }

    /// <summary>
    /// Roads are skipped, so only non-road buildings add maintenance.
    /// </summary>
    public static int CalcAllMaintenanceCosts() {
        int total = 0;
        foreach(Building instance in instanceList) {
            if(instance.type == Type.Road) {
                continue;
            }
            total += instance.GetMaintenanceCost();
        }
        return total;
    }

    /// <summary>
    /// Scores variety rather than count: each distinct TypeComplex (type plus recipe plus house
    /// type) counts once. Two labs give 50, not 100; a Worker house adds nothing, an Engineer house
    /// 100.
    /// </summary>
    public static int CalcLevel() {
        int total = 0;
        List <TypeComplex> calculatedTypeComplexesList = new List<TypeComplex>();

        foreach(Building instance in instanceList) {
            if(instance.type == Type.Road) {
                continue;
            }
            TypeComplex typeComplex = instance.GetTypeComplex();
            // IndexOf on a list of structs compares all three fields, so two crafters with
            // different recipes count as different entries.
            if(calculatedTypeComplexesList.IndexOf(typeComplex) == -1) {
                calculatedTypeComplexesList.Add(typeComplex);
                switch(typeComplex.type) {
                    case Type.Lab            : total += 50; break;
                    case Type.House          :
                        switch(typeComplex.houseType) {
                            case Building_House.Type.Researcher  : total += 20;  break;
                            case Building_House.Type.Engineer    : total += 100; break;
                            case Building_House.Type.Expert      : total += 500; break;
                        }
                        break;
                    // Crafter and WasteDisposal let the first instance of each distinct kind
                    // supply its own score through CalcLevel_Instance.
                    case Type.Crafter        : total += instance.CalcLevel_Instance(); break;
                    case Type.WasteDisposal  : total += instance.CalcLevel_Instance(); break;
                }
            }
        }

        return total;
    }

    protected void RepositionAirshipPos() {
        airshipPosition = GetCenterWorldPosition();
    }

    public virtual void SetTransform(Transform transform) { 
        this.transform = transform;
    }
    public virtual int GetWidth() {
        return 1;
    }
    public virtual int GetHeight() {
        return 1;
    }

    public virtual int GetMaxGoods() {
        return 0;
    }

    /// <summary>
    /// Shifts special positions from island-local to global tiles by adding the island origin;
    /// calling it again would shift them a second time.
    /// </summary>
    protected void RepositionSpecialPositions() {
        Pathfinding.Pos origin = MapManager.GetOrigin(islandId);
        foreach(SpecialPosition position in specialPositions) {
            position.pos.x += origin.x;
            position.pos.y += origin.y;
        }
    }

    // Workers
    public void WorkerQueueAdd(UnitWorkerRoute unitWorkerRoute, QueueType queueType) {
        switch(queueType) {
            case QueueType.Grab :
                if(queueGrab.IndexOf(unitWorkerRoute) == -1) {
                    queueGrab.Add(unitWorkerRoute);
                }
                break;
            case QueueType.Drop :
                if(queueDrop.IndexOf(unitWorkerRoute) == -1) {
                    queueDrop.Add(unitWorkerRoute);
                }
                break;
        }
    }
    public void WorkerQueueRem(UnitWorkerRoute unitWorkerRoute, QueueType queueType) {
        switch(queueType) {
            case QueueType.Grab :
                queueGrab.Remove(unitWorkerRoute);
                break;
            case QueueType.Drop :
                queueDrop.Remove(unitWorkerRoute);
                break;
        }
    }
    /// <summary>
    /// Combined length of both queues, grab plus drop.
    /// </summary>
    public int GetTotalQueueCount() {
        return queueGrab.Count + queueDrop.Count;
    }

    public virtual int CalcLevel_Instance() {
        return 0;
    }

    /// <summary>
    /// Identifies a building kind for CalcLevel; recipe and houseType stay at their defaults for
    /// types that have none.
    /// </summary>
    public struct TypeComplex {
        public Type type;
        public Crafting.Recipe recipe;
        public Building_House.Type houseType;

        public TypeComplex(Type type, Crafting.Recipe recipe = null, Building_House.Type houseType = 0) {
            this.type = type;
            this.recipe = recipe;
            this.houseType = houseType;
        }
    }
    public virtual TypeComplex GetTypeComplex() {
        return new TypeComplex(type);
    }

    public virtual int GetMaintenanceCost() {
        return 0;
    }

    /// <summary>
    /// Fraction of the drop countdown still left, 1 just after a drop and 0 when ready; Max keeps a
    /// zero delay from dividing by zero. With deliverTimer 1 and delay 2 this gives 0.5.
    /// </summary>
    public float GetDropTimerPercent() {
        return (float)deliverTimer / (float)Mathf.Max(deliverTimerDelay, 1);
    }
    public float GetGrabTimerPercent() {
        return (float)grabTimer / (float)Mathf.Max(grabTimerDelay, 1);
    }
    public float GetTotalGrabDropTimerPercent() {
        return (float)totalGrabDropTimer / (float)Mathf.Max(totalGrabDropTimerDelay, 1);
    }

    /// <summary>
    /// Runs on the first tick after creation or load, when other buildings and routes may exist
    /// that did not yet exist in the constructor.
    /// </summary>
    protected virtual void FirstTickFunc() {
        RefreshInputOutputWorkerRoutes();
    }

    public virtual void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
            // The first-tick hook runs even while under construction; only the timer countdowns
            // wait for construction to finish.
            case Event_Trigger.Time_Tick :
                if(firstTick) {
                    firstTick = false;
                    FirstTickFunc();
                }
                if(IsUnderConstruction()) {
                    break;
                }
                // Each timer drops by one per tick and stops at zero, which is the state where
                // Can...Timer returns true.
                if (deliverTimer > 0) {
                    deliverTimer--;
                }
                if (grabTimer > 0) {
                    grabTimer--;
                }
                if(totalGrabDropTimer > 0) {
                    totalGrabDropTimer--;
                }
                break;
            case Event_Trigger.WorkerRoute_Added :
            // Route changes anywhere rebuild this building's input and output lists, since any
            // route might start or end here.
            case Event_Trigger.WorkerRoute_Removed :
                RefreshInputOutputWorkerRoutes();
                break;
        }
    }

    public virtual Crafting.Blueprint GetBlueprint() {
        return null;
    }
    public virtual bool HasBlueprint() {
        return GetBlueprint() != null;
    }

    /// <summary>
    /// Sorts every route touching this building by direction; a route whose from and to are both
    /// this building lands in both lists.
    /// </summary>
    private void RefreshInputOutputWorkerRoutes() {
        inputWorkerRoutes = new List<WorkerRoute>();
        outputWorkerRoutes = new List<WorkerRoute>();
        List<WorkerRoute> workerRouteList = WorkerRoute.GetWorkerRoutesContaining(this);
        foreach(WorkerRoute workerRoute in workerRouteList) {
            if(workerRoute.to == this) {
                inputWorkerRoutes.Add(workerRoute);
            }
            if(workerRoute.from == this) {
                outputWorkerRoutes.Add(workerRoute);
            }
        }
        hasInputWorkerRoute = inputWorkerRoutes.Count > 0;
        hasOutputWorkerRoute = outputWorkerRoutes.Count > 0;
    }
    /// <summary>
    /// Builds the cache on first use if it was never filled, then answers from the stored flag.
    /// </summary>
    public bool HasInputRoute() {
        if(inputWorkerRoutes == null) {
            RefreshInputOutputWorkerRoutes();
        }
        return hasInputWorkerRoute;
    }
    public bool HasOutputRoute() {
        if(outputWorkerRoutes == null) {
            RefreshInputOutputWorkerRoutes();
        }
        return hasOutputWorkerRoute;
    }

    public virtual Crafting.BlueprintInstance GetBlueprintInstance() {
        return null;
    }
    public virtual Crafting.Recipe GetRecipe() {
        return null;
    }
    public virtual Building_House.Type? GetHouseType() {
        return null;
    }

    /// <summary>
    /// Turns the 0-based tier into the 1-based number shown, so tier 0 reads "1".
    /// </summary>
    public string GetTierString() {
        return string.Empty + (tier + 1);
    }

    public virtual bool IsSleeping() {
        return sleeping;
    }
    /// <summary>
    /// Sleeping removes this building from GetAllWorkersUsed; both changes are broadcast so
    /// listeners can react.
    /// </summary>
    public virtual void Sleep() {
        sleeping = true;
        Event_Speaker.Broadcast(Event_Trigger.Building_Sleep, this);
    }
    public virtual void TryWake() {
        sleeping = false;
        Event_Speaker.Broadcast(Event_Trigger.Building_WakeUp, this);
    }

    /// <summary>
    /// Base upgrade cost is free: no gold, no workers and zero of the first construction goods
    /// type.
    /// </summary>
    public virtual Structs.Cost GetUpgradeCost() {
        return new Structs.Cost(0, new Structs.WorkerTypesInt(0, 0, 0, 0), new Goods[]{ new Goods(GoodsType.constructionTypes[0], 0) });
    }
    /// <summary>
    /// Same checks as CanUpgrade without the affordability test, letting callers tell a locked
    /// upgrade from an unaffordable one.
    /// </summary>
    public virtual bool CanUpgradeIgnoreCosts() {
        return Research.CanUpgrade(tier) && tier < tierMax && underConstruction == false;
    }
    public virtual bool CanUpgrade() {
        return Research.CanUpgrade(tier) && tier < tierMax && underConstruction == false && CanAffordBuildCosts(GetUpgradeCost());
    }
    /// <summary>
    /// The spent cost is added to fullCost before the tier rises, so a later demolish also returns
    /// the upgrade goods.
    /// </summary>
    public virtual bool TryUpgrade() {
        if(CanUpgrade()) {
            fullCost += SpendBuildCosts(GetUpgradeCost());
            Upgrade();
            return true;
        }
        return false;
    }
    /// <summary>
    /// Raises the tier without any checks or spending; TryUpgrade is the path that checks and pays.
    /// </summary>
    public virtual void Upgrade() {
        tier++;
        Event_Speaker.Broadcast(Event_Trigger.Building_Upgraded, this);
        Scenario_Event.Trigger(Scenario_Event.TriggerType.Building_Upgrade, this);
        Assistant.Trigger(Assistant.TriggerType.Building_Upgrade, this);
    }

    /// <summary>
    /// Base versions log and return an empty list; subclasses that trade goods override them.
    /// </summary>
    public virtual List<Goods> GetInputGoods() {
        Debug.Log("Building.GetInputGoods()");
        return new List<Goods>();
    }
    public virtual List<Goods> GetInputGoodsUnique() {
        Debug.Log("Building.GetInputGoodsUnique()");
        return new List<Goods>();
    }

    public virtual List<Goods> GetOutputGoods() {
        Debug.Log("Building.GetOutputGoods()");
        return new List<Goods>();
    }
    public virtual List<Goods> GetOutputGoodsUnique() {
        Debug.Log("Building.GetOutputGoodsUnique()");
        return new List<Goods>();
    }

    public bool HasInputGoods() {
        return GetInputGoods().Count > 0;
    }
    public bool HasOutputGoods() {
        return GetOutputGoods().Count > 0;
    }
    public virtual bool CanHaveManualOutput() {
        return false;
    }
    public virtual bool CanHaveManualInput() {
        return false;
    }

    /// <summary>
    /// True when stock is at least the given amount; an amount of 0 is always satisfied.
    /// </summary>
    public bool HasGoods(Goods goods) {
        return HasGoods(goods.type, goods.amt);
    }
    public bool HasGoods(GoodsType goodsType, int amt = 1) {
        return GetStorageCount(goodsType) >= amt;
    }

    public int GetStorageCount(GoodsType goodsType) {
        return dicGoods[goodsType];
    }
    public int GetStorageMax(GoodsType goodsType) {
        return dicGoodsMax[goodsType];
    }

    /// <summary>
    /// All-or-nothing: every entry is checked before anything is taken, so a group is never partly
    /// removed.
    /// </summary>
    public bool TryGrabGoods(GoodsGroup goodsGroup) {
        foreach(Goods goods in goodsGroup.GetList()) {
            if(dicGoods[goods.type] < goods.amt) {
                return false;
            }
        }
        foreach (Goods goods in goodsGroup.GetList()) {
            GrabGoods(goods);
        }
        return true;
    }
    public bool TryGrabGoods(GoodsType goodsType) {
        Goods goods = new Goods(goodsType, 1);
        return TryGrabGoods(goods);
    }

    /// <summary>
    /// When useTotalGrabDropTimer is set, grabs and drops share one countdown, so a grab also
    /// blocks the next drop.
    /// </summary>
    public bool CanGrabGoodsTimer() {
        if(useTotalGrabDropTimer) {
            return CanGrabGoodsTimerTotal();
        }
	    return grabTimer <= 0;
	}
    /// <summary>
    /// Refused while the grab timer runs; a successful grab restarts it with grabTimerDelay, so
    /// with delay 2 the next timed grab can happen two ticks later.
    /// </summary>
    public bool TryGrabGoodsTimer(Goods goods) {
        if(useTotalGrabDropTimer) {
            return TryGrabGoodsTimerTotal(goods);
        }
		if (grabTimer > 0) {
            return false;
        }
        bool success = TryGrabGoods(goods);
        if(success) {
            grabTimer += grabTimerDelay;
        }
        return success;
	}
    public bool CanGrabGoodsTimerTotal() {
        return totalGrabDropTimer <= 0;
    }
    /// <summary>
    /// Variant on the shared timer; a failed grab leaves the timer untouched.
    /// </summary>
    public bool TryGrabGoodsTimerTotal(Goods goods) {
		if (totalGrabDropTimer > 0) {
            return false;
        }
        bool success = TryGrabGoods(goods);
        if(success) {
            totalGrabDropTimer += totalGrabDropTimerDelay;
        }
        return success;
	}

	public bool TryGrabGoods(Goods goods) {
        if (HasGoods(goods)) {
            GrabGoods(goods);
            return true;
        } else {
            return false;
        }
    }
    public Goods GrabGoods(Goods goods) {
        return GrabGoods(goods.type, goods.amt);
    }
    /// <summary>
    /// Takes as much as is available up to amt: stock 3 and request 5 removes 3.
    /// </summary>
    public Goods GrabGoodsMaxAmount(GoodsType type, int amt) {
        int min = Mathf.Min(GetStorageCount(type), amt);
        return GrabGoods(type, min);
    }
    /// <summary>
    /// Subtracts without checking stock; the Try methods do the check. Removed fires only when
    /// stock goes from above zero to zero or below.
    /// </summary>
    public virtual Goods GrabGoods(GoodsType type, int amt = 1) {
        if(dicGoods[type] > 0 && dicGoods[type] - amt <= 0) {
            OnStorageRemovedGoodsType(type);
        }
        dicGoods[type] -= amt;
        OnStorageModifiedGoodsAmount(type);
        Goods goodsGrabbed = new Goods(type, amt);
        // Every change is broadcast as Storage_Changed with this building as the payload.
        Event_Speaker.Broadcast(Event_Trigger.Storage_Changed, this);
        return goodsGrabbed;
    }

    public void AddGoods(Goods goods) {
        AddGoods(goods.type, goods.amt);
    }
    /// <summary>
    /// Added fires only when the stock was zero or less and a positive amount arrives; capacity is
    /// not checked here, TryAddGoods does that.
    /// </summary>
    public virtual void AddGoods(GoodsType goodsType, int amt = 1) {
        if(dicGoods[goodsType] <= 0 && amt > 0) {
            OnStorageAddedGoodsType(goodsType);
        }
        dicGoods[goodsType] += amt;
        OnStorageModifiedGoodsAmount(goodsType);
        Event_Speaker.Broadcast(Event_Trigger.Storage_Changed, this);
        // Scenario and assistant triggers fire only when they report the trigger as valid,
        // carrying the building, type and amount.
        if(Scenario_Event.ValidTrigger(Scenario_Event.TriggerType.Goods_Added)) {
            Scenario_Event.Trigger(Scenario_Event.TriggerType.Goods_Added, new Structs.ObjectArr(this, goodsType, amt));
        }
        if(Assistant.ValidTrigger(Assistant.TriggerType.Goods_Added)) {
            Assistant.Trigger(Assistant.TriggerType.Goods_Added, new Structs.ObjectArr(this, goodsType, amt));
        }
    }

    public bool CanDropGoodsTimer() {
        if(useTotalGrabDropTimer) {
            return CanDropGoodsTimerTotal();
        }
	    return deliverTimer <= 0;
	}
    /// <summary>
    /// Drop counterpart of TryGrabGoodsTimer: refused while deliverTimer runs, restarted with
    /// deliverTimerDelay after a successful add.
    /// </summary>
    public bool TryAddGoodsTimer(Goods goods) {
        if(useTotalGrabDropTimer) {
            return TryAddGoodsTimerTotal(goods);
        }
		if (deliverTimer > 0) {
            return false;
        }
        bool success = TryAddGoods(goods);
        if(success) {
            deliverTimer += deliverTimerDelay;
        }
        return success;
	}

    public bool CanDropGoodsTimerTotal() {
        return totalGrabDropTimer <= 0;
    }
    public bool TryAddGoodsTimerTotal(Goods goods) {
		if (totalGrabDropTimer > 0) {
            return false;
        }
        bool success = TryAddGoods(goods);
        if(success) {
            totalGrabDropTimer += totalGrabDropTimerDelay;
        }
        return success;
	}

    public bool TryAddGoods(Goods goods) {
        return TryAddGoods(goods.type, goods.amt);
    }
    public bool TryAddGoods(GoodsType goodsType, int amt = 1) {
        if(CanAddGoods(goodsType, amt)) {
            AddGoods(goodsType, amt);
            return true;
        } else {
            return false;
        }
    }

    public bool CanAddGoods(Goods goods) {
        return CanAddGoods(goods.type, goods.amt);
    }
    /// <summary>
    /// Fits when stock plus amount stays within the type's maximum; stock 8, max 10 accepts 2 but
    /// not 3.
    /// </summary>
    public virtual bool CanAddGoods(GoodsType goodsType, int amt = 1) {
        return GetStorageCount(goodsType) + amt <= GetStorageMax(goodsType);
    }


    /// <summary>
    /// Island origin is added to the local tile, then scaled by 10 world units per tile.
    /// </summary>
    public Vector3 GetPosition() {
        Pathfinding.Pos origin = MapManager.GetOrigin(islandId);
        return new Vector3((x + origin.x) * 10f, (y + origin.y) * 10f);
    }
    public virtual List<Pathfinding.Pos> GetPositionList() {
        return GetBuildPositions(type, x, y, layout, null);
    }

    public Vector3 GetAirshipPosition() {
        return airshipPosition;
    }

    /// <summary>
    /// Centre of the bounding box of the footprint, moved to the island and scaled by 10. Tiles at
    /// x 3 to 4 and y 5 give local centre (3.5, 5); with origin (10, 0) the result is (135, 50).
    /// </summary>
    public Vector3 GetCenterWorldPosition() {
        Vector3 min = new Vector3(int.MaxValue, int.MaxValue);
        Vector3 max = new Vector3(int.MinValue, int.MinValue);
        foreach(Pathfinding.Pos pathPos in GetPositionList()) {
            if(pathPos.x < min.x) { min.x = pathPos.x; }
            if(pathPos.y < min.y) { min.y = pathPos.y; }
            if(pathPos.x > max.x) { max.x = pathPos.x; }
            if(pathPos.y > max.y) { max.y = pathPos.y; }
        }
        Vector3 average = min + (max - min) / 2f;
        Pathfinding.Pos origin = MapManager.GetOrigin(islandId);
        average.x += origin.x;
        average.y += origin.y;
        return average * 10f;
    }
    public List<Vector3> GetPositionListWorld() {
        List<Vector3> positionList = new List<Vector3>();
        Pathfinding.Pos origin = MapManager.GetOrigin(islandId);
        foreach(Pathfinding.Pos position in GetPositionList()) {
            positionList.Add(new Vector3((position.x + origin.x) * 10f, (position.y + origin.y) * 10f));
        }
        return positionList;
    }

    /// <summary>
    /// Compares against stored special positions as they are, so pos must be in the same
    /// coordinates as they hold.
    /// </summary>
    public bool IsSpecialPosition(Pathfinding.Pos pos) {
        foreach(SpecialPosition specialPos in specialPositions) {
            if(specialPos.pos == pos) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Keeps only the special positions that have a road on them at that global tile.
    /// </summary>
    public List<SpecialPosition> GetSpecialPositionsUsed() {
        List<SpecialPosition> specialPositionsUsed = new List<SpecialPosition>();
        foreach(SpecialPosition pos in specialPositions) {
            if(MapManager.HasRoadAt_Global(pos.pos.x, pos.pos.y, islandId)) {
                specialPositionsUsed.Add(pos);
            }
        }
        return specialPositionsUsed;
    }
    public List<SpecialPosition> GetSpecialPositions() {
        return specialPositions;
    }
    public List<Pathfinding.Pos> GetSpecialPositions_All() {
        List<Pathfinding.Pos> posList = new List<Pathfinding.Pos>();
        foreach(SpecialPosition specialPosition in specialPositions) {
            posList.Add(specialPosition.pos);
        }
        return posList;
    }

    /// <summary>
    /// Final position of the first special position at pos that accepts input (Input or Both);
    /// Vector3.zero when none matches.
    /// </summary>
    public Vector3 GetSpecialPositions_Input_FinalPos(Pathfinding.Pos pos) {
        foreach(SpecialPosition specialPosition in specialPositions) {
            if (specialPosition.type == SpecialPosition.Type.Both || specialPosition.type == SpecialPosition.Type.Input) {
                if (specialPosition.pos == pos) {
                    return specialPosition.GetFinalPos();
                }
            }
        }
        return Vector3.zero;
    }
    /// <summary>
    /// Output counterpart: matches Output or Both, Vector3.zero when none matches.
    /// </summary>
    public Vector3 GetSpecialPositions_Output_FinalPos(Pathfinding.Pos pos) {
        foreach(SpecialPosition specialPosition in specialPositions) {
            if (specialPosition.type == SpecialPosition.Type.Both || specialPosition.type == SpecialPosition.Type.Output) {
                if (specialPosition.pos == pos) {
                    return specialPosition.GetFinalPos();
                }
            }
        }
        return Vector3.zero;
    }

    public List<Pathfinding.Pos> GetSpecialPositions_Input() {
        List<Pathfinding.Pos> posList = new List<Pathfinding.Pos>();
        foreach(SpecialPosition specialPosition in specialPositions) {
            if (specialPosition.type == SpecialPosition.Type.Both || specialPosition.type == SpecialPosition.Type.Input) {
                posList.Add(specialPosition.pos);
            }
        }
        return posList;
    }
    public List<Pathfinding.Pos> GetSpecialPositions_Output() {
        List<Pathfinding.Pos> posList = new List<Pathfinding.Pos>();
        foreach(SpecialPosition specialPosition in specialPositions) {
            if (specialPosition.type == SpecialPosition.Type.Both || specialPosition.type == SpecialPosition.Type.Output) {
                posList.Add(specialPosition.pos);
            }
        }
        return posList;
    }

    /// <summary>
    /// Only roads can be walked over.
    /// </summary>
    public bool IsWalkable() {
        return type == Type.Road;
    }

    /// <summary>
    /// Leaves the registry, returns the spent goods to the construction building and stops
    /// listening before freeing its tiles in MapManager.
    /// </summary>
    protected virtual void Demolish() {
        instanceList.Remove(this);
        isDemolished = true;

        ReturnBuildCosts(fullCost);
        Event_Speaker.Remove_Listener(Event_Callback, "Building");
        List<Pathfinding.Pos> posList = GetPositionList();
        foreach(Pathfinding.Pos pos in posList) {
            MapManager.DelBuildingAt(pos.x, pos.y, islandId);
        }
    }
    protected virtual bool CanDemolish() {
        return true;
    }

    public bool IsUnderConstruction() {
        return underConstruction == true;
    }
    /// <summary>
    /// Clears the flag so timers tick and upgrades become possible, then announces the finished
    /// building.
    /// </summary>
    public virtual void UnderConstructionComplete() {
        underConstruction = false;
        Event_Speaker.Broadcast(Event_Trigger.Building_Constructed, this);
    }

    // Getters
    public static List<SpecialPosition> GetSpecialPositions(Type type, Layout layout, bool isHarvester = false, int x = 0, int y = 0) {
        switch(type) {
            default: return new List<SpecialPosition>();
            case Type.Road: return new List<SpecialPosition>();
            case Type.Storage: return Building_Storage.GetSpecialPositions(layout, x, y);
            case Type.Port: return Building_Port.GetSpecialPositions(layout, x, y);
            case Type.Crafter: return Building_Crafter.GetSpecialPositions(layout, isHarvester, x, y);
            case Type.Lab: return Building_Lab.GetSpecialPositions(layout, x, y);
            case Type.WasteDisposal: return Building_WasteDisposal.GetSpecialPositions(layout, x, y);
            case Type.Marketplace: return Building_Marketplace.GetSpecialPositions(layout, x, y);
            case Type.House: return Building_House.GetSpecialPositions(layout, x, y);
        }
    }

    /// <summary>
    /// Takes global tile coordinates: special positions are compared as stored, footprint tiles
    /// after adding the island origin. Special positions win over footprints, and the first
    /// building in list order that matches is returned.
    /// </summary>
    public static Building GetInstanceAt(int x, int y) {
        Pathfinding.Pos posSearched = new Pathfinding.Pos(x, y);
        foreach(Building building in instanceList) {
            // Check for SpecialPositions
            foreach(SpecialPosition specialPosition in building.specialPositions) {
                if(specialPosition.pos == posSearched) {
                    return building;
                }
            }
            Pathfinding.Pos buildingOrigin = MapManager.GetOrigin(building.islandId);
            foreach(Pathfinding.Pos buildingPos in building.GetPositionList()) {
                if(posSearched == buildingPos + buildingOrigin) {
                    return building;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Workers held by this building come from the recorded cost; Build sets its researcher count
    /// to 0.
    /// </summary>
    public virtual Structs.WorkerTypesInt GetWorkerCost() {
        return fullCost.workers;
    }
    /// <summary>
    /// Lab researcher cost scales with labs already built: the base count is multiplied by
    /// labs×2+1, so with 2 labs it is 5 times the base. Crafter needs a recipe and House a house
    /// type.
    /// </summary>
    public static Structs.Cost GetBuildCost(Type type, Crafting.Recipe recipe = null, Building_House.Type houseType = 0) { 
        switch(type) {
            default               : return dicBuildCost[type];
            case Type.Lab         : 
                Structs.Cost cost = dicBuildCost[type];
                cost.workers.researcherCount *= Building_Lab.instanceList.Count * 2 + 1;
                return cost;
            case Type.Crafter     : return recipe.buildCost;
            case Type.House       : return dicBuildHouseCost[houseType];
        }
    }

    /// <summary>
    /// Checks construction goods, then workers, then tokens, and returns the first problem as text;
    /// an empty string means all these passed.
    /// </summary>
    public static string GetAffordBuildCostsWarning(Structs.Cost cost) {
        Goods[] goodsArray = cost.goodsList;
        foreach(Goods goods in goodsArray) {
            if(Building_Construction.instance.HasGoods(goods) == false) {
                return "Not enough resources in Construction! " + goods;
            }
        }
        if (GameState.HasWorkersAvailableIgnoreZero(cost.workers) == false) {
            return "Not enough Workers!";
        }
        if(Building_Main.HasTokens(cost.tokenCost) == false) {
            return "Not enough Tokens!";
        }
        return string.Empty;
    }
    /// <summary>
    /// Checks construction goods, workers, gold and tokens in that order and returns false at the
    /// first one that is short.
    /// </summary>
    public static bool CanAffordBuildCosts(Structs.Cost cost) {
        Goods[] goodsArray = cost.goodsList;
        foreach(Goods goods in goodsArray) {
            if(Building_Construction.instance.HasGoods(goods) == false) {
                Debug.Log("Not enough resources! " + goods);
                return false;
            }
        }
        if (GameState.HasWorkersAvailableIgnoreZero(cost.workers) == false) {
            return false;
        }
        if(Money.CanAfford(cost.gold) == false) {
            Debug.Log("Not enough gold! " + cost.gold);
            return false;
        }
        if(Building_Main.HasTokens(cost.tokenCost) == false) {
            return false;
        }
        return true;
    }
	/// <summary>
	/// Gives back only the goods part of a cost, putting each into the construction building.
	/// </summary>
	private static void ReturnBuildCosts(Structs.Cost cost) {
        Goods[] goodsArray = cost.goodsList;
        foreach(Goods goods in goodsArray) {
            Building_Construction.instance.AddGoods(goods);
        }
    }
	/// <summary>
	/// Takes goods from the construction building and spends tokens, then hands the same cost back
	/// for recording.
	/// </summary>
	private static Structs.Cost SpendBuildCosts(Structs.Cost cost) {
        Goods[] goodsArray = cost.goodsList;
        foreach(Goods goods in goodsArray) {
            Building_Construction.instance.GrabGoods(goods);
        }
        Building_Main.SpendTokens(cost.tokenCost);
        return cost;
    }

    /// <summary>
    /// Footprint offsets for a type relative to its anchor tile; a type without a case gets the
    /// single tile (0, 0).
    /// </summary>
    public static List<Pathfinding.Pos> GetBuildPositions(Type type, Layout layout, bool isHarvester = false) {
        switch(type) {
            default: 
                Debug.Log("DEFAULT BUILDPOSITIONS");
                List<Pathfinding.Pos> list = new List<Pathfinding.Pos>();
                list.Add(new Pathfinding.Pos(0, 0));
                return list;
            case Type.Road            : return Building_Road.GetBuildPositions();
            case Type.Storage         : return Building_Storage.GetBuildPositions();
            case Type.Port            : return Building_Port.GetBuildPositions();
            case Type.Delivery        : return Building_Delivery.GetBuildPositions();
            case Type.Main            : return Building_Main.GetBuildPositions();
            case Type.Crafter         : return Building_Crafter.GetBuildPositions(isHarvester, layout);
            case Type.Marketplace     : return Building_Marketplace.GetBuildPositions(layout);
            case Type.Lab             : return Building_Lab.GetBuildPositions();
            case Type.WasteDisposal   : return Building_WasteDisposal.GetBuildPositions();
            case Type.House           : return Building_House.GetBuildPositions();
            case Type.Construction    : return Building_Construction.GetBuildPositions();
        }
    }
    /// <summary>
    /// Reads the values as x,y pairs: (0,0, 1,0) gives two tiles. An odd trailing value has no
    /// partner and is ignored.
    /// </summary>
    protected static List<Pathfinding.Pos> GetPositionsFromParams(params int[] pos) {
        List<Pathfinding.Pos> posList = new List<Pathfinding.Pos>();
        for(int i = 0; i < pos.Length - 1; i += 2) {
            posList.Add(new Pathfinding.Pos(pos[i], pos[i + 1]));
        }
        return posList;
    }

    /// <summary>
    /// Size is the largest offset plus one on each axis, so offsets (0,0), (1,0), (0,1) give 2 by
    /// 2.
    /// </summary>
    public static Pathfinding.Pos GetBuildSize(Type type, Layout layout, Crafting.Recipe recipe) {
        List<Pathfinding.Pos> posList = GetBuildPositions(type, layout, recipe != null && recipe.IsHarvester());
        int maxX = 0, maxY = 0;
        foreach(Pathfinding.Pos pos in posList) {
            if(pos.x > maxX) {
                maxX = pos.x;
            }
            if(pos.y > maxY) {
                maxY = pos.y;
            }
        }
        return new Pathfinding.Pos(maxX + 1, maxY + 1);
    }
    /// <summary>
    /// Footprint moved to the anchor (x, y); the result is still island-local, without the origin.
    /// </summary>
    public static List<Pathfinding.Pos> GetBuildPositions(Type type, int x, int y, Layout layout, Crafting.Recipe recipe) {
        List<Pathfinding.Pos> posList = GetBuildPositions(type, layout, recipe != null && recipe.IsHarvester());
        List<Pathfinding.Pos> newPosList = new List<Pathfinding.Pos>();
        foreach(Pathfinding.Pos pos in posList) {
            newPosList.Add(new Pathfinding.Pos(pos.x + x, pos.y + y));
        }
        return newPosList;
    }

    /// <summary>
    /// Checks run in order and any failure returns null before anything is spent: island colonized,
    /// footprint free, entrances usable, no existing entrance covered, assistant allows. Only then
    /// are costs taken and the subclass created.
    /// </summary>
    public static Building Build(Type type, int x, int y, Layout layout, bool triggerEvents = true, Crafting.Recipe recipe = null, bool freeBuildCosts = false, bool instantConstruction = false, Building_House.Type houseType = default(Building_House.Type), int islandId = -1, bool ignoreUncolonized = false) {
        // -1 means the island the player is currently on.
        if(islandId == -1) {
            islandId = GameState.activeIslandId;
        }
        if(ignoreUncolonized == false) {
            // Island 0 is always allowed; any other island must be colonized unless the caller
            // passes ignoreUncolonized.
            if(islandId != 0  && MapManager.IsIslandColonized(islandId) == false) {
                Tooltip_UI_Warning.ShowWarning("Must Colonize Island before building!", 1.5f);
                Debug.Log("Must Colonize Island before building!");
                return null;
            }
        }

        List<Pathfinding.Pos> posList = GetBuildPositions(type, x, y, layout, recipe);
        foreach(Pathfinding.Pos pos in posList) {
            if(MapManager.CanBuildAt(pos.x, pos.y, islandId) == false) {
                Debug.Log("CANNOT BUILD HERE: " + type + " " + pos.x + "," + pos.y);
                return null;
            }
        }

        switch(type) {
            case Type.Crafter :
            case Type.House :
                // For Crafter and House each entrance tile must be free or already a road, or the
                // building could not be reached.
                List<SpecialPosition> specialPositionList = Building.GetSpecialPositions(type, layout, recipe != null && recipe.IsHarvester(), x, y);
                foreach(SpecialPosition specialPosition in specialPositionList) {
                    if(!MapManager.CanBuildAt(specialPosition.pos.x, specialPosition.pos.y, islandId) && !MapManager.HasRoadAt_Bool(specialPosition.pos.x, specialPosition.pos.y, islandId)) {
                        Debug.Log("CANNOT BUILD SPECIAL POSITIONS HERE: " + type + " " + specialPosition.pos.x + "," + specialPosition.pos.y);
                        Tooltip_UI_Warning.ShowWarning("Entrances blocked, cannot build here!", 1.5f);
                        return null;
                    }
                }
                break;
        }
        List<Pathfinding.Pos> newPosList = new List<Pathfinding.Pos>();
        // Converted to global tiles so they can be compared with the global special positions of
        // existing buildings.
        foreach(Pathfinding.Pos pos in posList) {
            newPosList.Add(pos + MapManager.GetOrigin(islandId));
        }
        // A non-road building may not cover an entrance of a Crafter or House on the same island;
        // roads may, since entrances are meant to connect to roads.
        if (type != Type.Road) {
            foreach(Building building in instanceList) {
                if(building.islandId == islandId) {
                    if(building.type == Type.Crafter || building.type == Type.House) {
                        List<SpecialPosition> specialPositionList = building.specialPositions;
                        foreach(SpecialPosition specialPositionExisting in specialPositionList) {
                            foreach(Pathfinding.Pos specialPosPreBuildPos in newPosList) {
                                if(specialPositionExisting.pos == specialPosPreBuildPos) {
                                    Debug.Log("CANNOT BUILD; BLOCK ANOTHER BUILDING: " + type + " " + specialPosPreBuildPos.x + "," + specialPosPreBuildPos.y);
                                    Tooltip_UI_Warning.ShowWarning("Cannot build here, it would block another building!", 1.5f);
                                    return null;
                                }
                            }
                        }
                    }
                }
            }
        }

        if(Assistant.IsEnabled()) {
            if(Assistant.CanBuild(type) == false) {
                Debug.Log("Assistant wont let me build!");
                return null;
            }
        }

        // Free builds record an empty cost, so demolishing them returns nothing.
        Structs.Cost cost = new Structs.Cost(0, new Structs.WorkerTypesInt(), new Goods[0]);
        if (freeBuildCosts == false) {
            // Cost is spent once here and a clone is kept, so later changes to the recorded cost
            // do not touch the shared cost table entry.
            cost = SpendBuildCosts(GetBuildCost(type, recipe, houseType)).Clone();
        }

        Building building_Ret;
        switch(type) {
            default:
                Debug.Log("DEFAULT Build");
                building_Ret = new Building(type, x, y, layout, islandId);
                break;
            case Type.Road            :
                building_Ret = new Building_Road(x, y, islandId);
                break;
            case Type.Storage         :
                building_Ret = new Building_Storage(x, y, layout, islandId);
                break;
            case Type.Port            :
                building_Ret = new Building_Port(x, y, layout, islandId);
                break;
            case Type.Delivery        :
                building_Ret = new Building_Delivery(x, y, islandId);
                break;
            case Type.Main            :
                building_Ret = new Building_Main(x, y, islandId);
                break;
            case Type.Crafter         :
                building_Ret = new Building_Crafter(x, y, recipe, layout, islandId); 
                break;
            case Type.Marketplace     :
                building_Ret = new Building_Marketplace(x, y, layout, islandId);
                break;
            case Type.House           :
                building_Ret = new Building_House(houseType, x, y, layout, islandId);
                break;
            case Type.Construction    :
                building_Ret = new Building_Construction(x, y, islandId);
                break;
            case Type.Lab             :
                building_Ret = new Building_Lab(x, y, layout, islandId);
                break;
            case Type.WasteDisposal   :
                building_Ret = new Building_WasteDisposal(x, y, layout, islandId);
                break;
        }
        // The recorded cost keeps no researchers, so GetWorkerCost counts none for this building.
        cost.workers.researcherCount = 0;
        building_Ret.fullCost = cost;

        // Instant builds finish now; others join the construction queue, and a queued house
        // reports its full worker capacity as hired.
        if(instantConstruction) {
            building_Ret.UnderConstructionComplete();
        } else {
            Building_Construction.AddToConstructionQueue(building_Ret);
            switch(type) {
                case Type.House :
                    Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.WorkersHired, ((Building_House)building_Ret).workerCountMax);
                    break;
            }
        }

        // Tiles are registered with island-local coordinates and the island id.
        foreach(Pathfinding.Pos pos in posList) {
            MapManager.AddBuildingAt(pos.x, pos.y, building_Ret, islandId);
        }

        // Sound and build events are optional so a multi-tile road drag can fire them once, on its
        // last tile.
        if (triggerEvents) {
            Sound_Manager.PlaySound(Sound.Building, building_Ret.GetCenterWorldPosition());
            Event_Speaker.Broadcast(Event_Trigger.Something_Built     , building_Ret);
            Scenario_Event.Trigger(Scenario_Event.TriggerType.Building_Built, building_Ret);
            Assistant.Trigger(Assistant.TriggerType.Building_Built, building_Ret);
        }

        switch(type) {
            case Type.Road :
                ((Building_Road)building_Ret).RefreshSprite(true);
                break;
        }

        return building_Ret;
    }

    /// <summary>
    /// Takes global tiles, looks up which island each end lies on and converts both to island-local
    /// coordinates; ends on different islands or outside any island only show a warning.
    /// </summary>
    public static void Build_RoadGlobal(Pathfinding.Pos startPos, Pathfinding.Pos endPos, bool freeBuildCosts) {
        MapManager.PositionInfo startInfo, endInfo;
        if (MapManager.TryGetPositionInfoGlobal(startPos.x, startPos.y, out startInfo) && MapManager.TryGetPositionInfoGlobal(endPos.x, endPos.y, out endInfo)) {
            if(startInfo.islandId != endInfo.islandId) {
                Tooltip_UI_Warning.ShowWarning("Cannot build here!", 1.5f);
            } else {
                startPos.x = startInfo.localX;
                startPos.y = startInfo.localY;
                endPos.x = endInfo.localX;
                endPos.y = endInfo.localY;
                List<Pathfinding.Pos> roadDrag = GetRoadDrag(startPos, endPos, startInfo.islandId);
                for(int i = 0; i < roadDrag.Count; i++) {
                    Pathfinding.Pos pos = roadDrag[i];
                    bool isLast = i == roadDrag.Count - 1;
                    Build(Type.Road, pos.x, pos.y, Layout.Down, isLast, null, freeBuildCosts, true, Building_House.Type.Worker, startInfo.islandId);
                }
                Event_Speaker.Broadcast(Event_Trigger.Road_Built);
            }
        } else {
            Tooltip_UI_Warning.ShowWarning("Cannot build here!", 1.5f);
        }
    }

    /// <summary>
    /// Places every tile of the drag as an instantly finished road; only the last tile fires build
    /// events, then a single Road_Built is broadcast.
    /// </summary>
    public static void Build_Road(Pathfinding.Pos startPos, Pathfinding.Pos endPos, bool freeBuildCosts, int islandId = -1) {
        List<Pathfinding.Pos> roadDrag = GetRoadDrag(startPos, endPos, islandId);
        for(int i = 0; i < roadDrag.Count; i++) {
            Pathfinding.Pos pos = roadDrag[i];
            bool isLast = i == roadDrag.Count - 1;
            Build(Type.Road, pos.x, pos.y, Layout.Down, isLast, null, freeBuildCosts, true, Building_House.Type.Worker, islandId);
        }
        Event_Speaker.Broadcast(Event_Trigger.Road_Built);
    }
    /// <summary>
    /// Builds two L-shaped paths, one going along x first and one along y first, cuts each at its
    /// first unbuildable tile, and returns the longer, the y-first one on a tie. From (0,0) to
    /// (2,1) both hold 4 tiles, so the y-first path is used. Equal start and end give a single
    /// tile.
    /// </summary>
    public static List<Pathfinding.Pos> GetRoadDrag(Pathfinding.Pos startPos, Pathfinding.Pos endPos, int islandId = -1) {
        List<Pathfinding.Pos> posList_X = new List<Pathfinding.Pos>();
        List<Pathfinding.Pos> posList_Y = new List<Pathfinding.Pos>();

        // First Check X
        if(endPos.x > startPos.x) {
            // The first leg stops one short of endPos.x; the second leg starts at the corner tile,
            // so the corner is not added twice.
            for(int x = startPos.x; x < endPos.x; x++) {
                posList_X.Add(new Pathfinding.Pos(x, startPos.y));
            }
        } else {
            for(int x = startPos.x; x > endPos.x; x--) {
                posList_X.Add(new Pathfinding.Pos(x, startPos.y));
            }
        }
        if(endPos.y > startPos.y) {
            for(int y = startPos.y; y <= endPos.y; y++) {
                posList_X.Add(new Pathfinding.Pos(endPos.x, y));
            }
        } else {
            for(int y = startPos.y; y >= endPos.y; y--) {
                posList_X.Add(new Pathfinding.Pos(endPos.x, y));
            }
        }

        // First Check Y
        if(endPos.y > startPos.y) {
            for(int y = startPos.y; y < endPos.y; y++) {
                posList_Y.Add(new Pathfinding.Pos(startPos.x, y));
            }
        } else {
            for(int y = startPos.y; y > endPos.y; y--) {
                posList_Y.Add(new Pathfinding.Pos(startPos.x, y));
            }
        }
        if(endPos.x > startPos.x) {
            for(int x = startPos.x; x <= endPos.x; x++) {
                posList_Y.Add(new Pathfinding.Pos(x, endPos.y));
            }
        } else {
            for(int x = startPos.x; x >= endPos.x; x--) {
                posList_Y.Add(new Pathfinding.Pos(x, endPos.y));
            }
        }

        List<Pathfinding.Pos> posList_X_Ret = new List<Pathfinding.Pos>();
        List<Pathfinding.Pos> posList_Y_Ret = new List<Pathfinding.Pos>();

        // Stops at the first blocked tile instead of skipping it, so the returned road is always
        // one unbroken run from the start.
        for(int i = 0; i < posList_X.Count; i++) {
            Pathfinding.Pos pos = posList_X[i];
            if(MapManager.CanBuildAt(pos.x, pos.y, islandId)) {
                posList_X_Ret.Add(pos);
            } else {
                break;
            }
        }
        for(int i = 0; i < posList_Y.Count; i++) {
            Pathfinding.Pos pos = posList_Y[i];
            if(MapManager.CanBuildAt(pos.x, pos.y, islandId)) {
                posList_Y_Ret.Add(pos);
            } else {
                break;
            }
        }

        return posList_X_Ret.Count > posList_Y_Ret.Count ? posList_X_Ret : posList_Y_Ret;
    }

    /// <summary>
    /// Nothing happens when no building is at the tile or CanDemolish refuses; the event is
    /// broadcast after the building has removed itself.
    /// </summary>
    public static void Demolish(int x, int y, int islandId) {
        Building building = MapManager.GetBuildingAt(x, y, islandId);
        if(building != null && building.CanDemolish()) {
            building.Demolish();
            Event_Speaker.Broadcast(Event_Trigger.Building_Demolished, building);
        }
    }

    /// <summary>
    /// Saves a copy so the blueprint hook can add goods held in a blueprint instance without
    /// touching the live stock.
    /// </summary>
    public string Save_Dictionary() {
        Dictionary<GoodsType, int> dicGoodsClone = new Dictionary<GoodsType, int>(dicGoods);
        DictionaryCloneReAddBlueprintInstanceGoods(ref dicGoodsClone);
        return MyUtils.Save_Dictionary(dicGoodsClone, delegate(GoodsType goodsType) {
            return goodsType.Save();
        }, delegate(int _int) {
            return string.Empty + _int;
        }, ":", "#DIC#");
    }
    /// <summary>
    /// Replaces the whole stock dictionary with the loaded one, using the same separators as
    /// Save_Dictionary.
    /// </summary>
    public void Load_Dictionary(string save) {
        dicGoods = MyUtils.Load_Dictionary(save, delegate(string str) {
            return GoodsType.Load(str);
        }, delegate(string str) {
            return int.Parse(str);
        }, ":", "#DIC#");
    }

    /// <summary>
    /// Hook for subclasses to add goods that are stored outside dicGoods before saving; the base
    /// adds nothing.
    /// </summary>
    public virtual void DictionaryCloneReAddBlueprintInstanceGoods(ref Dictionary<GoodsType, int> dic) { return; }

    /// <summary>
    /// Each entry is the type name, the "#BUILDING#" separator and the subclass's own Save text, so
    /// Load can pick the right loader.
    /// </summary>
    public static string SaveAll() {
        return MyUtils.Save_List<Building>(instanceList, delegate(Building single) {
            return single.type + "#BUILDING#" + single.Save();
        }, "#BUILDINGALL#");
    }
    public static void LoadAll(string save) {
        MyUtils.Load_List<Building>(save, delegate(string str) { 
            return Load(str); 
        }, "#BUILDINGALL#");
    }
    /// <summary>
    /// Splits off the type and hands the rest to that subclass's Load; an empty string gives null.
    /// </summary>
    private static Building Load(string save) {
        if(save == string.Empty) {
            return null;
        }
        string[] split = save.Split(new string[]{ "#BUILDING#" }, StringSplitOptions.None);
        Type type = MyUtils.GetEnumFromString<Type>(split[0]);
        switch(type) {
            case Type.Construction    : return Building_Construction.Load(split[1]);
            case Type.Crafter         : return Building_Crafter.Load(split[1]);
            case Type.Delivery        : return Building_Delivery.Load(split[1]);
            case Type.House           : return Building_House.Load(split[1]);
            case Type.Lab             : return Building_Lab.Load(split[1]);
            case Type.Main            : return Building_Main.Load(split[1]);
            case Type.Marketplace     : return Building_Marketplace.Load(split[1]);
            case Type.Port            : return Building_Port.Load(split[1]);
            case Type.Road            : return Building_Road.Load(split[1]);
            case Type.Storage         : return Building_Storage.Load(split[1]);
            case Type.WasteDisposal   : return Building_WasteDisposal.Load(split[1]);
        }
        return null;
    }

    /// <summary>
    /// Base save logs and returns an empty string; each saved subclass overrides it.
    /// </summary>
    public virtual string Save() {
        Debug.Log("Base.Save(); " + this);
        return string.Empty;
    }
#endregion

    public enum Type {
        Road,
        Storage,
        Delivery,
        Crafter,
        Marketplace,
        House,
        Construction,
        Lab,
        Main,
        Port,
        WasteDisposal
    }
    /// <summary>
    /// Normal is another name for Down, the layout used for roads.
    /// </summary>
    public enum Layout {
        Down,
        Left,
        Up,
        Right,
        Normal = Down
    }
    /// <summary>
    /// Which queue a worker route joins: Grab to take goods out, Drop to deliver them.
    /// </summary>
    public enum QueueType {
        Grab,
        Drop
    }
}

/*
 * A house building holds a population of one of four resident types, with a capacity that depends
 * on the house's tier and a list of goods its residents consume. A static registry of live houses
 * is filled by the constructor and emptied by Demolish, and it backs the per-type naming, the
 * worker totals and the random Researcher house collapse. After construction, each time tick
 * counts down every need and tries to take its goods when the count reaches zero; a failure marks
 * the house as starving. Finishing construction, upgrading or loading fills the house to its
 * capacity. Save writes the fields in a fixed order, and Load rebuilds the house through
 * Building.Build and then restores tier, stored goods, cost and need countdowns.
 */
using System.Collections.Generic;
using System.Collections.Generic;
using static Scenario_Info.S_Workers;
using UnityEngine;
using myNameSpace;

public class Building_House : Building
{

    public enum Type
    {
        Worker,
        Researcher,
        Engineer,
        Expert
    }

    /// <summary>
    /// Registry of every live house, created by Init_Static. Until that runs it is null, and
    /// building a house throws.
    /// </summary>
    public static List<Building_House> instanceList;
    private Type houseType;
    /// <summary>
    /// Raised by one for each due need whose goods cannot be taken in a tick, and set back to zero
    /// by any success. Within one tick, a success after a failure clears it again, so the order of
    /// needs matters.
    /// </summary>
    private int starving;
    /// <summary>
    /// Rebuilt from scratch on each SetupTier call, so countdown progress is lost when the tier
    /// changes.
    /// </summary>
    public List<NeedInstance> needs;

    //workers
    public int workerCount;
    /// <summary>
    /// Set by SetupTier from the type-and-tier table; workerCount is raised to it on completion,
    /// upgrade and load.
    /// </summary>
    public int workerCountMax;

    /// <summary>
    /// Need definitions for this house type. SetupTier loops over them, so this must be assigned
    /// before SetupTier is first called.
    /// </summary>
    public List<Need> baseNeeds;

    // Initialize
    public Building_House(Type houseType, int x, int y, Layout layout, int islandId) : base(Building.Type.House, x, y, layout, islandId)
    {
        // The house registers before the count below, so the count includes it and the first house
        // of a type sees 1.
        instanceList.Add(this);
        this.houseType = houseType;
        switch (houseType)
        {
            case Type.Worker:
                Name = "Worker House ";
                break;
            case Type.Researcher:
                Name = "Researcher House ";
                break;
            case Type.Engineer:
                Name = "Engineer House ";
                break;
            case Type.Expert:
                Name = "Expert House ";
                break;
        }
        // Counts live houses of the same type, this one included; the third Engineer house gets
        // count 3 and the name "Engineer House 3".
        int count = 0;
        foreach (Building_House bh in instanceList)
        {
            if (bh.houseType == houseType)
            {
                count++;
            }
        }

        switch (houseType)
        {
            case Type.Researcher:
                // The count comes from the live registry, so a timeline event fires again whenever
                // a new house of that type is the only one standing.
                if (count == 1) GameTimeline.Trigger("Researcher");
                break;
            case Type.Engineer:
                if (count == 1) GameTimeline.Trigger("Engineer");
                break;
            case Type.Expert:
                if (count == 1) GameTimeline.Trigger("Expert");
                break;
        }

        if (houseType == Type.Engineer)
        {
            Steamworks_Stats.TryAchievement("hireEngineer");
        }

        if (houseType == Type.Expert)
        {
            Steamworks_Stats.TryAchievement("hireExpert");
        }

        Name += "" + count;

        // Entrance positions follow from the layout and the origin tile, and are set before
        // RepositionSpecialPositions uses them.
        specialPositions = GetSpecialPositions(layout, x, y);
        RepositionSpecialPositions();

        //workers
        baseNeeds = Scenario_Info.sWorkers.GetWorkerNeeds(houseType);
        // Matches the four tier cases (0 to 3) that SetupTier handles.
        tierMax = 3;
        SetupTier();

        // The house starts empty; UnderConstructionComplete fills it.
        workerCount = 0;

        // Needs SetupTier's needs list, which is built above, to find the goods types it caps.
        SetupMaxGoods();

        // Starts each need with two units. A goods type that appears in two needs is added twice.
        foreach (var need in needs)
        {
            AddGoods(need.need.goodsType, 2);
        }
    }

    /// <summary>
    /// Must run before any house is built or loaded; calling it again drops every registered house.
    /// </summary>
    public static void Init_Static()
    {
        instanceList = new List<Building_House>();
    }

    /// <summary>
    /// Adds each house's current residents to the total for its type; GetAllWorkerMax does the same
    /// with capacities.
    /// </summary>
    public static Structs.WorkerTypesInt GetAllWorkerCount()
    {
        Structs.WorkerTypesInt counts = new Structs.WorkerTypesInt(0, 0, 0, 0);
        foreach (Building_House house in instanceList)
        {
            switch (house.houseType)
            {
                case Type.Worker: counts.workerCount += house.workerCount; break;
                case Type.Researcher: counts.researcherCount += house.workerCount; break;
                case Type.Engineer: counts.engineerCount += house.workerCount; break;
                case Type.Expert: counts.expertCount += house.workerCount; break;
            }
        }
        return counts;
    }
    public static Structs.WorkerTypesInt GetAllWorkerMax()
    {
        Structs.WorkerTypesInt counts = new Structs.WorkerTypesInt(0, 0, 0, 0);
        foreach (Building_House house in instanceList)
        {
            switch (house.houseType)
            {
                case Type.Worker: counts.workerCount += house.workerCountMax; break;
                case Type.Researcher: counts.researcherCount += house.workerCountMax; break;
                case Type.Engineer: counts.engineerCount += house.workerCountMax; break;
                case Type.Expert: counts.expertCount += house.workerCountMax; break;
            }
        }
        return counts;
    }

    public static void DemolishResearcherHouse()
    {
        // Filters into a separate list so the registry is not iterated while Building.Demolish
        // changes it.
        List<Building_House> researcherHouseList = new List<Building_House>();
        foreach (Building_House bh in instanceList)
        {
            if (bh.houseType == Type.Researcher)
            {
                // Is Researcher Type
                researcherHouseList.Add(bh);
            }
        }

        if (researcherHouseList.Count > 0)
        {
            // Random.Range with int bounds excludes the max, so with three Researcher houses the
            // index is 0, 1 or 2. With no Researcher houses, nothing is demolished and no message
            // is sent.
            Building_House houseToDemolish = researcherHouseList[Random.Range(0, researcherHouseList.Count)];

            // The house is located by its first footprint tile and its island.
            Pathfinding.Pos pos = houseToDemolish.GetPositionList()[0];
            Building.Demolish(pos.x, pos.y, houseToDemolish.islandId);

            SideMessages.Add_Message(SideMessages.Thumb.ResearcherHouseCollapsed, "Reputation below 40! A Researcher House has collapsed!", false, null);
        }
    }

    public static int GetResearcherHouseCount()
    {
        List<Building_House> researcherHouseList = new List<Building_House>();
        foreach (Building_House bh in instanceList)
        {
            if (bh.houseType == Type.Researcher)
            {
                // Is Researcher Type
                researcherHouseList.Add(bh);
            }
        }

        return researcherHouseList.Count;
    }

    public Sprite GetIconSprite()
    {
        switch (houseType)
        {
            default:
            // An unknown type falls through to the Worker icon.
            case Type.Worker: return SpriteHolder.i.workerIcon;
            case Type.Researcher: return SpriteHolder.i.researcherIcon;
            case Type.Engineer: return SpriteHolder.i.engineerIcon;
            case Type.Expert: return SpriteHolder.i.expertIcon;
        }
    }

    /// <summary>
    /// Returns the cost of leaving the current tier: tier 0 gives upgradeCost1 and tier 1 gives
    /// upgradeCost2. The outer default handles Worker houses, and any tier outside 0 to 2,
    /// including 3, gets upgradeCost1.
    /// </summary>
    public override Structs.Cost GetUpgradeCost()
    {
        switch (houseType)
        {
            default:
                switch (tier)
                {
                    default:
                    case 0: return Scenario_Info.costs.houseWorker.upgradeCost1;
                    case 1: return Scenario_Info.costs.houseWorker.upgradeCost2;
                    case 2: return Scenario_Info.costs.houseWorker.upgradeCost3;
                }
            case Type.Researcher:
                switch (tier)
                {
                    default:
                    case 0: return Scenario_Info.costs.houseResearcher.upgradeCost1;
                    case 1: return Scenario_Info.costs.houseResearcher.upgradeCost2;
                    case 2: return Scenario_Info.costs.houseResearcher.upgradeCost3;
                }
            case Type.Engineer:
                switch (tier)
                {
                    default:
                    case 0: return Scenario_Info.costs.houseEngineer.upgradeCost1;
                    case 1: return Scenario_Info.costs.houseEngineer.upgradeCost2;
                    case 2: return Scenario_Info.costs.houseEngineer.upgradeCost3;
                }
            case Type.Expert:
                switch (tier)
                {
                    default:
                    case 0: return Scenario_Info.costs.houseExpert.upgradeCost1;
                    case 1: return Scenario_Info.costs.houseExpert.upgradeCost2;
                    case 2: return Scenario_Info.costs.houseExpert.upgradeCost3;
                }
        }
    }

    /// <summary>
    /// Used by Load to set the tier directly, without base.Upgrade or the upgrade stats, then
    /// rebuild needs and capacity and fill the house.
    /// </summary>
    private void SetUpgradeTier(int tier)
    {
        this.tier = tier;
        SetupTier();
        workerCount = workerCountMax;
    }

    private void SetupTier()
    {
        // A tier outside 0 to 3 leaves workerCountMax unchanged. For example, a Researcher house
        // at tier 2 gets 16 residents.
        switch (tier)
        {
            case 0:
                switch (houseType)
                {
                    case Type.Worker: workerCountMax = 10; break;
                    case Type.Researcher: workerCountMax = 4; break;
                    case Type.Engineer: workerCountMax = 5; break;
                    case Type.Expert: workerCountMax = 3; break;
                }
                break;
            case 1:
                switch (houseType)
                {
                    case Type.Worker: workerCountMax = 20; break;
                    case Type.Researcher: workerCountMax = 8; break;
                    case Type.Engineer: workerCountMax = 10; break;
                    case Type.Expert: workerCountMax = 6; break;
                }
                break;
            case 2:
                switch (houseType)
                {
                    case Type.Worker: workerCountMax = 35; break;
                    case Type.Researcher: workerCountMax = 16; break;
                    case Type.Engineer: workerCountMax = 20; break;
                    case Type.Expert: workerCountMax = 12; break;
                }
                break;
            case 3:
                switch (houseType)
                {
                    case Type.Worker: workerCountMax = 50; break;
                    case Type.Researcher: workerCountMax = 24; break;
                    case Type.Engineer: workerCountMax = 30; break;
                    case Type.Expert: workerCountMax = 16; break;
                }
                break;
        }

        // Each tier uses its own consumption interval: tier 2 takes consumptionTicks3, and any
        // unknown tier falls back to the tier 0 field. Every instance starts with a full countdown
        // (tick equals tickMax).
        needs = new List<NeedInstance>();
        switch (tier)
        {
            default:
            case 0:
                foreach (Need need in baseNeeds)
                {
                    needs.Add(new NeedInstance(need, need.consumptionTicks, need.consumptionTicks));
                }
                break;
            case 1:
                foreach (Need need in baseNeeds)
                {
                    needs.Add(new NeedInstance(need, need.consumptionTicks2, need.consumptionTicks2));
                }
                break;
            case 2:
                foreach (Need need in baseNeeds)
                {
                    needs.Add(new NeedInstance(need, need.consumptionTicks3, need.consumptionTicks3));
                }
                break;
            case 3:
                foreach (Need need in baseNeeds)
                {
                    needs.Add(new NeedInstance(need, need.consumptionTicks4, need.consumptionTicks4));
                }
                break;
        }
    }

    public override void Upgrade()
    {
        base.Upgrade();

        // Runs after base.Upgrade, so it reads the tier as the base left it.
        SetupTier();
        // Records only the newly added residents: a full house going from 10 to 20 adds 10.
        Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.WorkersHired, workerCountMax - workerCount);
        workerCount = workerCountMax;

        Event_Speaker.Broadcast(Event_Trigger.Worker_Spawned);
    }

    /// <summary>
    /// Fixed 3 by 3 footprint, matching the nine offsets from GetBuildPositions.
    /// </summary>
    public override int GetWidth()
    {
        // Width of the building
        return 3;
    }

    public override int GetHeight()
    {
        // Height of the building
        return 3;
    }

    public override int GetMaintenanceCost()
    {
        switch (houseType)
        {
            default:
            case Type.Worker: return 10;
            case Type.Researcher: return 30;
            case Type.Engineer: return 100;
            case Type.Expert: return 200;
        }
    }

    public override TypeComplex GetTypeComplex()
    {
        return new TypeComplex(type, null, houseType);
    }

    /// <summary>
    /// Nullable in the signature; a house always returns its type.
    /// </summary>
    public override Type? GetHouseType()
    {
        return houseType;
    }

    /// <summary>
    /// Returns a list of all needs GoodsTypes.
    /// </summary>
    /// <returns></returns>
    public List<GoodsType> GetNeedsGoodsType()
    {
        List<GoodsType> goodsList = new List<GoodsType>();
        foreach (NeedInstance need in needs)
        {
            goodsList.Add(need.need.goodsType);
        }
        return goodsList;
    }

    /// <summary>
    /// Returns whether it can add any of the needed goods.
    /// </summary>
    /// <returns></returns>
    public bool CanAddAnyNeedsGoodsType()
    {
        foreach (GoodsType gt in GetNeedsGoodsType())
        {
            if (CanAddGoods(gt, 1))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the GoodsType from the provided goodsList that has the least amount of goods stored.
    /// </summary>
    public GoodsType GetMostNeededFromList(List<GoodsType> goodsList)
    {
        GoodsType minGoodsType = goodsList[0];
        for(int i = 1; i < goodsList.Count; i++)
        {
            if(GetStorageCount(goodsList[i]) < GetStorageCount(minGoodsType))
            {
                minGoodsType = goodsList[i];
            }
        }
        return minGoodsType;
    }

    /// <summary>
    /// The house fills to capacity and announces new residents when building finishes.
    /// </summary>
    public override void UnderConstructionComplete()
    {
        base.UnderConstructionComplete();
        workerCount = workerCountMax;
        Event_Speaker.Broadcast(Event_Trigger.Worker_Spawned);
    }

    protected override void Demolish()
    {
        base.Demolish();
        // Leaves the registry after the base teardown, so totals and counts stop including it.
        instanceList.Remove(this);
    }

    private void SetupMaxGoods()
    {
        foreach (GoodsType gt in GetNeedsGoodsType())
        {
            // Each need's goods type is capped at 5 stored units.
            dicGoodsMax[gt] = 5;
        }
    }

    /// <summary>
    /// Lists one entry per need and keeps repeats; GetInputGoodsUnique removes them.
    /// </summary>
    public override List<Goods> GetInputGoods()
    {
        List<Goods> list = new List<Goods>();
        foreach (GoodsType gt in GetNeedsGoodsType())
        {
            list.Add(new Goods(gt, 1));
        }
        return list;
    }

    public override List<Goods> GetOutputGoods()
    {
        List<Goods> list = new List<Goods>();
        return list;
    }

    public override List<Goods> GetInputGoodsUnique()
    {
        List<Goods> list = new List<Goods>();
        foreach (GoodsType gt in GetNeedsGoodsType())
        {
            // Linear search per goods type, which keeps the first-seen order and drops later
            // repeats.
            bool add = true;
            foreach (Goods goods in list)
            {
                if (goods.type == gt)
                {
                    add = false;
                    break;
                }
            }
            if (add)
            {
                list.Add(new Goods(gt, 1));
            }
        }
        return list;
    }

    public override List<Goods> GetOutputGoodsUnique()
    {
        return GetOutputGoods();
    }

    public override bool CanHaveManualOutput()
    {
        return false;
    }
    public override bool CanHaveManualInput()
    {
        return false;
    }

    public override void Event_Callback(Event_Trigger trigger, object obj)
    {
        // The base handling runs first, and houses still under construction consume nothing.
        base.Event_Callback(trigger, obj);
        if (IsUnderConstruction()) return;

        switch (trigger)
        {
            case Event_Trigger.Time_Tick:
                foreach (NeedInstance need in needs)
                {
                    // With tickMax 3, the countdown goes 3, 2, 1, 0 and takes goods on the third
                    // tick.
                    if (need.tick > 0)
                    {
                        need.tick--;
                    }
                    if (need.tick == 0)
                    {
                        // On failure the tick stays at 0, so the need retries on every tick until
                        // goods arrive, and starving rises each time.
                        if (TryGrabGoods(need.need.goodsType))
                        {
                            need.tick = need.tickMax;
                            starving = 0;
                        }
                        else
                        {
                            starving++;
                        }
                    }
                }
                break;
        }
    }

    public bool IsStarving()
    {
        return starving > 0;
    }

    public static List<Pathfinding.Pos> GetBuildPositions()
    {
        // Offsets relative to the origin, row by row, for the 3 by 3 footprint.
        List<Pathfinding.Pos> allPositions = new List<Pathfinding.Pos>();
        allPositions.Add(new Pathfinding.Pos(0, 0));
        allPositions.Add(new Pathfinding.Pos(1, 0));
        allPositions.Add(new Pathfinding.Pos(2, 0));
        allPositions.Add(new Pathfinding.Pos(0, 1));
        allPositions.Add(new Pathfinding.Pos(1, 1));
        allPositions.Add(new Pathfinding.Pos(2, 1));
        allPositions.Add(new Pathfinding.Pos(0, 2));
        allPositions.Add(new Pathfinding.Pos(1, 2));
        allPositions.Add(new Pathfinding.Pos(2, 2));

        return allPositions;
    }

    public static List<SpecialPosition> GetSpecialPositions(Layout layout, int x = 0, int y = 0)
    {
        List<SpecialPosition> positionList = new List<SpecialPosition>();

        switch (layout)
        {
            default:
            case Layout.Down:
                // The entrance is one tile outside the footprint and faces it. For an origin at
                // (10,10), Down gives (12,9) facing Up and Right gives (13,12) facing Left.
                positionList.Add(new SpecialPosition(new Pathfinding.Pos(x + 2, y - 1), SpecialPosition.Dir.Up, SpecialPosition.Type.Input));
                break;
            case Layout.Left:
                positionList.Add(new SpecialPosition(new Pathfinding.Pos(x - 1, y), SpecialPosition.Dir.Right, SpecialPosition.Type.Input));
                break;
            case Layout.Up:
                positionList.Add(new SpecialPosition(new Pathfinding.Pos(x, y + 3), SpecialPosition.Dir.Down, SpecialPosition.Type.Input));
                break;
            case Layout.Right:
                positionList.Add(new SpecialPosition(new Pathfinding.Pos(x + 3, y + 2), SpecialPosition.Dir.Left, SpecialPosition.Type.Input));
                break;
        }

        return positionList;
    }

    public override string Save()
    {
        // Load reads these fields by index 0 to 8, so their order must stay the same. The needs
        // list uses its own inner separator so it can sit inside one "#HOUSE#" field.
        string[] list = { "" + x, "" + y, "" + layout, "" + houseType, "" + islandId, "" + tier, Save_Dictionary(), fullCost.Save(), "" + MyUtils.Save_List(needs, NeedInstance.Save_Static, "#WORKERNEEDINSTANCELIST#") };

        return string.Join("#HOUSE#", list);
    }
    public static Building_House Load(string save)
    {
        // An empty save string gives null instead of a house.
        if (save == string.Empty) return null;
        string[] array = save.Split(new string[] { "#HOUSE#" }, System.StringSplitOptions.None);

        int x = int.Parse(array[0]);
        int y = int.Parse(array[1]);
        Layout layout = MyUtils.GetEnumFromString<Layout>(array[2]);
        Type houseType = MyUtils.GetEnumFromString<Building_House.Type>(array[3]);
        int islandId = int.Parse(array[4]);

        // Building.Build runs the constructor, which registers the house; SetUpgradeTier then
        // rebuilds needs and capacity before any saved state is applied.
        Building_House buildingHouse = (Building_House)Building.Build(Building.Type.House, x, y, layout, false, null, true, true, houseType, islandId, false);
        buildingHouse.SetUpgradeTier(int.Parse(array[5]));
        buildingHouse.Load_Dictionary(array[6]);
        buildingHouse.fullCost = Structs.Cost.Load(array[7]);

        List<NeedInstance> loadList = MyUtils.Load_List(array[8], NeedInstance.Load, "#WORKERNEEDINSTANCELIST#");
        // Countdowns are matched by position, so the saved list must follow the current needs
        // order and have at least as many entries.
        for (int i = 0; i < buildingHouse.needs.Count; i++)
        {
            buildingHouse.needs[i].tick = loadList[i].tick;
        }

        return buildingHouse;
    }
}

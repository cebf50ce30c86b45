/*
 * Defines a 4x4 storage building that accepts and hands out one unit of every goods type. Its
 * capacity per type and its transfer delays scale with its upgrade tier. Each instance registers
 * in the static instanceList, which Init_Static must create before the first one is built. The
 * first instance becomes the maintenance-free Delivery Storage. The constructor sets tier-0
 * values, and SetUpgradeTier, Upgrade and Load re-derive them from the tier; Save joins the fields
 * with a #STORAGE# separator, and Load reads them back in the same order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Pathfinding;

public class Building_Storage : Building {
    /// <summary>
    /// Shared registry of live storages; its count drives naming and the free-maintenance check,
    /// and Demolish removes entries.
    /// </summary>
    public static List<Building_Storage> instanceList;

    /// <summary>
    /// True only when this was the only registered storage at construction; it is set nowhere else,
    /// so it stays fixed even if other storages are demolished.
    /// </summary>
    public bool freeMaintenance;

    public Building_Storage(int x, int y, Layout layout, int islandId) : base(Type.Storage, x, y, layout, islandId) {
        instanceList.Add(this);
        freeMaintenance = (instanceList.Count == 1);

        // Names use the count after adding, so the third storage is named from its type plus 3,
        // while the first is renamed Delivery Storage below.
        Name = type + " " + instanceList.Count;
        if (instanceList.Count == 1) {
            Name = "Delivery Storage";
        }
        // Tier-0 delays; SetupDeliveryTimers has no tier-0 case, so these stay until a tier of 1
        // to 3 is applied.
        deliverTimerDelay = 5;
        grabTimerDelay = 5;
        totalGrabDropTimerDelay = 3;

        specialPositions = GetSpecialPositions(layout, x, y);
        RepositionSpecialPositions();
        useTotalGrabDropTimer = true;

        // Fills capacity for every goods type; at tier 0 that is 20 each.
        SetupMaxGoods();
    }

    public static void Init_Static() {
        instanceList = new List<Building_Storage>();
    }

    /// <summary>
    /// Used by Load to apply a saved tier directly, re-running the timer and capacity setup that
    /// the constructor did for tier 0.
    /// </summary>
    private void SetUpgradeTier(int tier) {
        this.tier = tier;
        SetupDeliveryTimers();
        SetupMaxGoods();
    }

    private void SetupDeliveryTimers() {
        // A tier outside 1 to 3 matches no case and leaves the current delays as they are.
        switch (tier) {
        case 1:
            deliverTimerDelay = 3;
            grabTimerDelay = 3;
            totalGrabDropTimerDelay = 2;
            break;
        case 2:
            deliverTimerDelay = 2;
            grabTimerDelay = 2;
            totalGrabDropTimerDelay = 1;
            break;
        case 3:
            // Instantaneous delivery
            deliverTimerDelay = 0;
            grabTimerDelay = 0;
            totalGrabDropTimerDelay = 0;
            break;
        }
    }

    public override int GetWidth() {
        return 4;
    }
    public override int GetHeight() {
        return 4;
    }
    public override int GetMaintenanceCost() {
        // The first storage costs nothing; the others cost 50 plus 25 per tier, so tier 2 gives 50
        // + 50 = 100.
        return freeMaintenance ? 0 : 50 + 25 * tier;
    }
    public override Structs.Cost GetUpgradeCost() {
        // Any tier other than 1 or 2, including 0, falls through to the first upgrade cost.
        switch (tier) {
        default:
        case 0: return Scenario_Info.costs.storage.upgradeCost1;
        case 1: return Scenario_Info.costs.storage.upgradeCost2;
        case 2: return Scenario_Info.costs.storage.upgradeCost3;
        }
    }
    public override void Upgrade() {
        // Delays and capacities are re-derived after base.Upgrade so they follow the tier it
        // leaves.
        base.Upgrade();
        SetupDeliveryTimers();
        SetupMaxGoods();
    }
    public override int GetMaxGoods() {
        // 20 per type at tier 0, 30 at tier 1 and 50 at tier 3.
        return 20 + (tier * 10);
    }
    private void SetupMaxGoods() {
        foreach (GoodsType goodsType in GoodsType.GetAll()) {
            dicGoodsMax[goodsType] = GetMaxGoods();
        }
    }
    public override List<Goods> GetInputGoods() {
        // One unit of every goods type, so the building is listed as both accepting and supplying
        // all goods.
        List<Goods> list = new List<Goods>();
        foreach (GoodsType goodsType in Goods.GetAllGoodTypes()) {
            list.Add(new Goods(goodsType, 1));
        }
        return list;
    }
    public override List<Goods> GetOutputGoods() {
        List<Goods> list = new List<Goods>();
        foreach (GoodsType goodsType in Goods.GetAllGoodTypes()) {
            list.Add(new Goods(goodsType, 1));
        }
        return list;
    }
    public override List<Goods> GetInputGoodsUnique() {
        return GetInputGoods();
    }
    public override List<Goods> GetOutputGoodsUnique() {
        return GetOutputGoods();
    }
    public override bool CanHaveManualOutput() => true;
    public override bool CanHaveManualInput() => true;

    protected override void Demolish() {
        base.Demolish();
        instanceList.Remove(this);
    }
    protected override bool CanDemolish() {
        // The storage linked to the delivery building can never be demolished.
        return this != Building_Delivery.instance.linkedStorage;
    }

    public static List<Pos> GetBuildPositions() {
        // Sixteen x,y offset pairs cover the full 4x4 footprint, from (0,0) to (3,3).
        return Building.GetPositionsFromParams(
            0, 0, 1, 0, 2, 0, 3, 0,
            0, 1, 1, 1, 2, 1, 3, 1,
            0, 2, 1, 2, 2, 2, 3, 2,
            0, 3, 1, 3, 2, 3, 3, 3
        );
    }

    public static List<SpecialPosition> GetSpecialPositions(Layout layout, int x = 0, int y = 0) {
        // Places one access point just outside each side of the footprint, each facing the
        // building. For example, at x=10, y=10 the left point sits at (9,12) and faces Right.
        List<SpecialPosition> list = new List<SpecialPosition>();
        list.Add(new SpecialPosition(new Pos(x - 1, y + 2), SpecialPosition.Dir.Right, SpecialPosition.Type.None));
        list.Add(new SpecialPosition(new Pos(x + 2, y + 4), SpecialPosition.Dir.Down, SpecialPosition.Type.None));
        list.Add(new SpecialPosition(new Pos(x + 4, y + 1), SpecialPosition.Dir.Left, SpecialPosition.Type.None));
        list.Add(new SpecialPosition(new Pos(x + 1, y - 1), SpecialPosition.Dir.Up, SpecialPosition.Type.None));
        return list;
    }
    public override string Save() {
        // The field order here must match the reads in Load; Name comes last, so saves without it
        // can still be read.
        string[] saveArr = new string[] {
            x + "",
            y + "",
            layout + "",
            islandId + "",
            tier + "",
            Save_Dictionary(),
            fullCost.Save(),
            Name
        };
        return string.Join("#STORAGE#", saveArr);
    }
    public static Building_Storage Load(string save) {
        if (save == string.Empty) return null;
        string[] loadArr = save.Split(new string[] { "#STORAGE#" }, StringSplitOptions.None);
        int loadCount = 0;
        int x = int.Parse(loadArr[loadCount++]);
        int y = int.Parse(loadArr[loadCount++]);
        Layout layout = MyUtils.GetEnumFromString<Layout>(loadArr[loadCount++]);
        int islandId2 = int.Parse(loadArr[loadCount++]);
        Building_Storage building = (Building_Storage)Building.Build(Type.Storage, x, y, layout, false, null, true, true, islandId: islandId2);
        // Applying the tier after Build replaces the constructor's tier-0 timers and capacities.
        building.SetUpgradeTier(int.Parse(loadArr[loadCount++]));
        building.Load_Dictionary(loadArr[loadCount++]);
        building.fullCost = Structs.Cost.Load(loadArr[loadCount++]);
        // A save with only seven fields carries no name, so the building keeps the one its
        // constructor assigned.
        if (loadArr.Length >= 8) {
            building.Name = loadArr[loadCount++];
        } else {
            MyUtils.StringArrPush(ref loadArr, building.Name);
        }
        return building;
    }
}

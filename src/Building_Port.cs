/*
 * A port building sits at the island edge and holds every goods type. It can be filled or emptied
 * by hand. Its transfer timers speed up and its storage cap rises with each tier. Construction
 * registers the port with MapManager for its island. It also gives the first port built free
 * maintenance. The static ship-position helpers compute where a ship berths relative to the 4-by-4
 * footprint, and on the side opposite the land-side access points. Save writes the position, tier,
 * stock, cost and free-maintenance flag under one delimiter. Load rebuilds the port and reapplies
 * tier effects with SetUpgradeTier, because it does not go through Upgrade.
 */
using System.Collections.Generic;
using UnityEngine;

public class Building_Port : Building {
    public static List<Building_Port> instanceList;

    // Building Unique
    private bool freeMaintenance;

    /// <summary>
    /// The count is checked right after the add, so only a port built while the list is empty gets
    /// free maintenance. The timer values 5, 5 and 3 are the tier-0 speeds, since
    /// SetupDeliveryTimers has no case for tier 0.
    /// </summary>
    public Building_Port(int x, int y, Layout layout, int islandId) : base(Type.Port, x, y, layout, islandId) {
        instanceList.Add(this);
        this.freeMaintenance = instanceList.Count == 1;
        this.Name = type + " " + instanceList.Count;
        this.deliverTimerDelay = 5;
        this.grabTimerDelay = 5;
        this.totalGrabDropTimerDelay = 3;
        this.specialPositions = GetSpecialPositions(this.layout, x, y);
        RepositionSpecialPositions();
        
        MapManager.SetPort(islandId, this);
        this.useTotalGrabDropTimer = true;
        SetupMaxGoods();
    }

    public static void Init_Static() {
        instanceList = new List<Building_Port>();
    }

    /// <summary>
    /// Used by Load. It applies the timers and storage caps for the saved tier directly.
    /// </summary>
    private void SetUpgradeTier(int tier) {
        this.tier = tier;
        SetupDeliveryTimers();
        SetupMaxGoods();
    }

    /// <summary>
    /// Each tier shortens the delays, reaching 0 at tier 3. Any tier without a case keeps its
    /// current values.
    /// </summary>
    private void SetupDeliveryTimers() {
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

    public PathNode GetPortPathNode() {
        return MapManager.GetPortPathNode(islandId);
    }

    /// <summary>
    /// Gives the grid cell where a ship berths. The cell is three cells beyond the side the layout
    /// names and centred at offset 2, plus the island origin. Example: layout Right, x=5, y=7,
    /// origin (100,50) gives (111,59).
    /// </summary>
    public static Pathfinding.Pos GetShipPosition_Int(Layout layout, int x, int y, Pathfinding.Pos islandOrigin) {
        switch (layout) {
            default:
            case Layout.Left: return new Pathfinding.Pos(x - 3 + islandOrigin.x, y + 2 + islandOrigin.y);
            case Layout.Right: return new Pathfinding.Pos(x + 6 + islandOrigin.x, y + 2 + islandOrigin.y);
            case Layout.Up: return new Pathfinding.Pos(x + 2 + islandOrigin.x, y + 6 + islandOrigin.y);
            case Layout.Down: return new Pathfinding.Pos(x + 2 + islandOrigin.x, y - 3 + islandOrigin.y);
        }
    }

    /// <summary>
    /// The world-space counterpart scales by 10 and centres on offset 1.5. With the same inputs it
    /// gives (1110,585).
    /// </summary>
    public static Vector3 GetShipPosition(Layout layout, int x, int y, Pathfinding.Pos islandOrigin) {
        switch (layout) {
            default:
            case Layout.Left: return new Vector3(10 * (x - 3 + islandOrigin.x), 10 * (y + 1.5f + islandOrigin.y));
            case Layout.Right: return new Vector3(10 * (x + 6 + islandOrigin.x), 10 * (y + 1.5f + islandOrigin.y));
            case Layout.Up: return new Vector3(10 * (x + 1.5f + islandOrigin.x), 10 * (y + 6 + islandOrigin.y));
            case Layout.Down: return new Vector3(10 * (x + 1.5f + islandOrigin.x), 10 * (y - 3 + islandOrigin.y));
        }
    }

    /// <summary>
    /// Uses the same formulas as the static overload. It takes the island origin from MapManager
    /// for this port's island.
    /// </summary>
    public Vector3 GetShipPosition() {
        Pathfinding.Pos islandOrigin = MapManager.GetOrigin(islandId);
        switch (layout) {
            default:
            case Layout.Left: return new Vector3(10 * (x - 3 + islandOrigin.x), 10 * (y + 1.5f + islandOrigin.y));
            case Layout.Right: return new Vector3(10 * (x + 6 + islandOrigin.x), 10 * (y + 1.5f + islandOrigin.y));
            case Layout.Up: return new Vector3(10 * (x + 1.5f + islandOrigin.x), 10 * (y + 6 + islandOrigin.y));
            case Layout.Down: return new Vector3(10 * (x + 1.5f + islandOrigin.x), 10 * (y - 3 + islandOrigin.y));
        }
    }

    /// <summary>
    /// For example, a tier-2 port without the free flag costs 50 + 25 * 2 = 100.
    /// </summary>
    public override int GetMaintenanceCost() {
        if (freeMaintenance) return 0;
        return 50 + 25 * tier;
    }

    public override Structs.Cost GetUpgradeCost() {
        switch (tier) {
            default:
            case 0: return Scenario_Info.costs.port.upgradeCost1;
            case 1: return Scenario_Info.costs.port.upgradeCost2;
            case 2: return Scenario_Info.costs.port.upgradeCost3;
        }
    }

    /// <summary>
    /// Reapplies timers and storage caps after base.Upgrade() has changed the tier.
    /// </summary>
    public override void Upgrade() {
        base.Upgrade();
        SetupDeliveryTimers();
        SetupMaxGoods();
    }

    /// <summary>
    /// Rises by 20 per tier, so tier 3 holds 110 of each good.
    /// </summary>
    public override int GetMaxGoods() {
        return 50 + tier * 20;
    }

    /// <summary>
    /// Applies the same cap to every goods type. It must rerun whenever the tier changes.
    /// </summary>
    private void SetupMaxGoods() {
        foreach(GoodsType goodsType in GoodsType.GetAll()) {
            this.dicGoodsMax[goodsType] = this.GetMaxGoods();
        }
    }

    /// <summary>
    /// Both input and output list one unit of every goods type, so the port can accept and hand out
    /// any good.
    /// </summary>
    public override List<Goods> GetInputGoods() {
        List<Goods> goodsList = new List<Goods>();
        foreach(GoodsType goodsType in Goods.GetAllGoodTypes()) {
            goodsList.Add(new Goods(goodsType, 1));
        }
        return goodsList;
    }

    public override List<Goods> GetOutputGoods() {
        List<Goods> goodsList = new List<Goods>();
        foreach (GoodsType goodsType in Goods.GetAllGoodTypes()) {
            goodsList.Add(new Goods(goodsType, 1));
        }
        return goodsList;
    }

    public override List<Goods> GetInputGoodsUnique() {
        return GetInputGoods();
    }

    public override List<Goods> GetOutputGoodsUnique() {
        return GetOutputGoods();
    }

    public override bool CanHaveManualOutput() {
        return true;
    }

    public override bool CanHaveManualInput() {
        return true;
    }

    protected override void Demolish() {
        base.Demolish();
        instanceList.Remove(this);
    }

    /// <summary>
    /// Returning false blocks demolition of any port.
    /// </summary>
    protected override bool CanDemolish() {
        return false;
    }

    // Rotations
    public static List<Pathfinding.Pos> GetBuildPositions() {
        // All 16 cells of the 4-by-4 footprint, the same in every layout.
        return GetPositionsFromParams(new int[] { 0, 0, 1, 0, 2, 0, 3, 0, 0, 1, 1, 1, 2, 1, 3, 1, 0, 2, 1, 2, 2, 2, 3, 2, 0, 3, 1, 3, 2, 3, 3, 3 });
    }

    /// <summary>
    /// Places two access points at the corners of the side facing away from the ship. For example,
    /// a Left port berths at x-3, and its access points are at x+4 in rows y and y+3.
    /// </summary>
    public static List<SpecialPosition> GetSpecialPositions(Layout layout, int x = 0, int y = 0) {
        List<SpecialPosition> list = new List<SpecialPosition>();
        switch (layout) {
            default:
            case Layout.Left:
                list.Add(new SpecialPosition(new Pathfinding.Pos(x + 4, y), SpecialPosition.Dir.Left, SpecialPosition.Type.None));
                list.Add(new SpecialPosition(new Pathfinding.Pos(x + 4, y + 3), SpecialPosition.Dir.Left, SpecialPosition.Type.None));
                break;
            case Layout.Right:
                list.Add(new SpecialPosition(new Pathfinding.Pos(x - 1, y), SpecialPosition.Dir.Right, SpecialPosition.Type.None));
                list.Add(new SpecialPosition(new Pathfinding.Pos(x - 1, y + 3), SpecialPosition.Dir.Right, SpecialPosition.Type.None));
                break;
            case Layout.Up:
                list.Add(new SpecialPosition(new Pathfinding.Pos(x, y - 1), SpecialPosition.Dir.Up, SpecialPosition.Type.None));
                list.Add(new SpecialPosition(new Pathfinding.Pos(x + 3, y - 1), SpecialPosition.Dir.Up, SpecialPosition.Type.None));
                break;
            case Layout.Down:
                list.Add(new SpecialPosition(new Pathfinding.Pos(x + 3, y + 4), SpecialPosition.Dir.Down, SpecialPosition.Type.None));
                list.Add(new SpecialPosition(new Pathfinding.Pos(x, y + 4), SpecialPosition.Dir.Down, SpecialPosition.Type.None));
                break;
        }
        return list;
    }

    //Save & Load
    public override string Save() {
        string[] saveStrings = { 
            "" + x,
            "" + y,
            "" + layout,
            "" + islandId,
            "" + tier,
            Save_Dictionary(),
            fullCost.Save(),
            "" + (this.freeMaintenance ? "1" : "0")
        };
        return string.Join("#PORT#", saveStrings);
    }

    /// <summary>
    /// Splits on the same token and reads the fields in Save's order. Building.Build creates the
    /// port, then the saved tier, stock and cost are applied on top.
    /// </summary>
    public static Building_Port Load(string save) {
        if (save == string.Empty) return null;

        string[] splitData = save.Split(new string[] { "#PORT#" }, System.StringSplitOptions.None);
        int x = int.Parse(splitData[0]);
        int y = int.Parse(splitData[1]);
        Layout layout = MyUtils.GetEnumFromString<Layout>(splitData[2]);
        int islandId = int.Parse(splitData[3]);
        Building_Port port = (Building_Port)Building.Build(Type.Port, x, y, layout, false, null, true, true, Building_House.Type.Worker, islandId, true);
        port.SetUpgradeTier(int.Parse(splitData[4]));
        port.Load_Dictionary(splitData[5]);
        port.fullCost = Structs.Cost.Load(splitData[6]);
        return port;
    }

}

/*
 * A marketplace building stocks worker needs goods and sends transporters from its pool of idle
 * transporters to houses that lack those goods. A shared static time-tick handler drives the work.
 * Each tick it first clears the shared house queue. Every marketplace then scores the houses it
 * can reach and queues its best candidate. Finally each queued entry dispatches one transporter.
 * QueueHouseInfo keeps one entry per house, so two marketplaces never pick the same house in one
 * tick. Save and Load round-trip the position, tier, stock, cost and transporter count through a
 * single delimited string.
 */
using myNameSpace;
using System.Collections.Generic;
using UnityEngine;

public class Building_Marketplace : Building {

    /// <summary>
    /// Every live marketplace is kept here. The tick handler iterates it, and each Time_Tick also
    /// scans it to skip houses other marketplaces are already serving. Init must run before any
    /// marketplace is built, because the constructor adds to this list.
    /// </summary>
    public static List<Building_Marketplace> instanceList;
    /// <summary>
    /// Holds the picks made during the current tick, at most one per house. It is cleared at the
    /// start of each tick and drained at its end.
    /// </summary>
    private static List<HouseInfo> houseQueue;

    /// <summary>
    /// Transporters free to dispatch. SendTransporter lowers it, TransporterReturned raises it, and
    /// Upgrade adds to it.
    /// </summary>
    public int idleTransporters;
    /// <summary>
    /// Transporters currently out on a delivery, removed again when they return.
    /// </summary>
    public List<UnitMarketplaceTransporter> unitList;

    /// <summary>
    /// The name uses the count after the add, so the second marketplace gets the suffix 2 and
    /// triggers the achievement check. A new marketplace starts with 10 of each worker need, below
    /// the cap of 20 set by SetupMaxGoods.
    /// </summary>
    public Building_Marketplace(int x, int y, Layout layout, int islandId) : base(Type.Marketplace, x, y, layout, islandId) {
        instanceList.Add(this);
        this.Name = type + " " + instanceList.Count;
        this.specialPositions = GetSpecialPositions(this.layout, x, y);
        RepositionSpecialPositions();

        unitList = new List<UnitMarketplaceTransporter>();
        idleTransporters = Scenario_Info.sMapInfo.marketplaceTransportersBase;
        this.tierMax = 3;
        SetupMaxGoods();
        foreach (GoodsType goodsTypeNeed in GoodsType.workerNeeds) {
            AddGoods(new Goods(goodsTypeNeed, 10));
        }

        if(instanceList.Count == 2) {
            Steamworks_Stats.TryAchievement("build2Marketplaces");
        }
    }

    public static void Init() {
        instanceList = new List<Building_Marketplace>();
        houseQueue = new List<HouseInfo>();
        Event_Speaker.Add_Listener(Event_Callback_Static, "Building_Marketplace_Handler");
    }

    /// <summary>
    /// The order is significant. Clearing first drops the previous tick's picks. All marketplaces
    /// queue before any dispatch, so a closer marketplace can still replace a farther one's pick
    /// for the same house.
    /// </summary>
    private static void Event_Callback_Static(Event_Trigger trigger, object obj) {
        switch(trigger) {
            default: break;
            case Event_Trigger.Time_Tick:
                houseQueue.Clear();
                foreach (Building_Marketplace building_Marketplace in instanceList) {
                    building_Marketplace.Time_Tick();
                }
                for (int i = 0; i < houseQueue.Count; i++) {
                    houseQueue[i].SendTransporter();
                }
                break;
        }
    }

    /// <summary>
    /// Compares only pathDistance, not score. Example: house H is queued at distance 40 and a new
    /// entry for H arrives at distance 25. The old entry is removed and the new one is added. At
    /// distance 40 or more, the new entry is dropped.
    /// </summary>
    private static void QueueHouseInfo(HouseInfo houseInfo) {
        bool enqueue = true;
        for (int i = 0; i < houseQueue.Count; i++) {
            HouseInfo queuedHouseInfo = houseQueue[i];
            if(houseInfo.house == queuedHouseInfo.house) {
                if(houseInfo.pathDistance < queuedHouseInfo.pathDistance) {
                    houseQueue.Remove(queuedHouseInfo);
                    enqueue = true;
                    break;
                } else {
                    enqueue = false;
                    break;
                }
            }
        }

        if (enqueue) {
            houseQueue.Add(houseInfo);
        }
    }

    /// <summary>
    /// Adds goods that transporters are still carrying toward a house, or that have no active
    /// movement, back into dic. Each carried type must already be a key in dic, or the indexer
    /// throws.
    /// </summary>
    public override void DictionaryCloneReAddBlueprintInstanceGoods(ref Dictionary<GoodsType, int> dic) {
        foreach (UnitMarketplaceTransporter unitMarketplaceTransporter in unitList) {
            switch(unitMarketplaceTransporter.GetActiveUnitMovementCallbackType()) {
                case UnitMovementCallbackType.MarketplaceTransporter_To:
                case UnitMovementCallbackType.None:
                    Goods goods = unitMarketplaceTransporter.GetGoods();
                    if(goods != null) {
                        dic[goods.type] += goods.amt;
                    }
                    break;
            }
        }
    }

    private void SetUpgradeTier(int tier) {
        this.tier = tier;
    }


    /// <summary>
    /// A vertical layout gives a 3-wide by 6-tall footprint, and Left or Right gives 6 by 3. This
    /// matches GetBuildPositions; Up falls into the default there.
    /// </summary>
    public override int GetWidth() {
        if (layout == Layout.Down || layout == Layout.Up) {
            return 3;
        } else {
            return 6;
        }
    }

    public override int GetHeight() {
        if (layout == Layout.Down || layout == Layout.Up) {
            return 6;
        } else {
            return 3;
        }
    }

    /// <summary>
    /// For example, tier 2 costs 100 + 50 * 2 = 200.
    /// </summary>
    public override int GetMaintenanceCost() {
        return 100 + 50 * tier;
    }

    public override Structs.Cost GetUpgradeCost() {
        switch (tier) {
            default:
            case 0: return Scenario_Info.costs.marketplace.upgradeCost1;
            case 1: return Scenario_Info.costs.marketplace.upgradeCost2;
            case 2: return Scenario_Info.costs.marketplace.upgradeCost3;
        }
    }

    /// <summary>
    /// base.Upgrade() runs first, so the switch reads the tier it leaves behind. Reaching tier 1
    /// adds the Tier2 count, tier 2 adds Tier3, tier 3 adds Tier4, and any other tier adds one
    /// transporter.
    /// </summary>
    public override void Upgrade() {
        base.Upgrade();
        switch (tier) {
            default: idleTransporters += 1; break;
            case 1: idleTransporters += Scenario_Info.sMapInfo.marketplaceTransportersTier2; break;
            case 2: idleTransporters += Scenario_Info.sMapInfo.marketplaceTransportersTier3; break;
            case 3:
                idleTransporters += Scenario_Info.sMapInfo.marketplaceTransportersTier4;
                Steamworks_Stats.TryAchievement("upgradeMarketplaceTier4");
                break;
        }
    }

    protected override void Demolish() {
        base.Demolish();
        instanceList.Remove(this);
    }

    /// <summary>
    /// Caps each needs type at 20 units. The constructor relies on this cap being set before it
    /// adds its starting goods.
    /// </summary>
    private void SetupMaxGoods() {
        foreach (GoodsType goodsType in GoodsType.allNeedsTypes) {
            this.dicGoodsMax[goodsType] = 20;
        }
    }

    /// <summary>
    /// Accepts one unit of every needs type and produces nothing, so goods only leave through
    /// transporters.
    /// </summary>
    public override List<Goods> GetInputGoods() {
        GoodsType[] allNeedsTypes = GoodsType.allNeedsTypes;
        List<Goods> goodsList = new List<Goods>();
        foreach (GoodsType goodsType in allNeedsTypes) {
            goodsList.Add(new Goods(goodsType, 1));
        }
        return goodsList;
    }

    public override List<Goods> GetOutputGoods() {
        List<Goods> goodsList = new List<Goods>();
        return goodsList;
    }
    public override List<Goods> GetInputGoodsUnique() {
        return GetInputGoods();
    }

    public override List<Goods> GetOutputGoodsUnique() {
        return GetOutputGoods();
    }

    public override bool CanHaveManualOutput() {
        return false;
    }

    public override bool CanHaveManualInput() {
        return true;
    }

    /// <summary>
    /// Does nothing while under construction or with no idle transporter. A marketplace queues at
    /// most one house per tick, so it dispatches at most one transporter per tick.
    /// </summary>
    private void Time_Tick() {
        if (IsUnderConstruction()) return;
        
        if (idleTransporters > 0) {
            List<HouseInfo> houseInfoList = new List<HouseInfo>();

            // Create new list of connected houses with their goods needs
            List<Building_House> houseList = new List<Building_House>(Building_House.instanceList);
            List<GoodsType> houseNeedsList = new List<GoodsType>();
            for (int i = 0; i < houseList.Count; i++) {
                houseNeedsList.Add(null);
            }

            for (int i = 0; i < houseList.Count; i++) {
                List<GoodsType> needsList = houseList[i].GetNeedsGoodsType();
                for (int j = 0; j < needsList.Count; j++) {
                    GoodsType needsType = needsList[j];
                    // Keeps only the needs this marketplace holds at least one unit of.
                    if (!this.HasGoods(needsType, 1)) {
                        // doesn't have goods, remove
                        needsList.RemoveAt(j);
                        j--;
                    }
                }

                if (needsList.Count > 0) {
                    for (int j = 0; j < needsList.Count; j++) {
                        GoodsType needsType = needsList[j];
                        // Then keeps only the needs the house has room for at least one more of.
                        if (!houseList[i].CanAddGoods(needsType, 1)) {
                            // house doesn't have room for that good, remove
                            needsList.RemoveAt(j);
                            j--;
                        }
                    }
                }

                // Remove houses with no need for any goods
                if (needsList.Count <= 0) {
                    // Decrementing i re-checks the index that the next house now occupies.
                    houseList.RemoveAt(i);
                    houseNeedsList.RemoveAt(i);
                    i--;
                } else {
                    // House has need, save it
                    houseNeedsList[i] = houseList[i].GetMostNeededFromList(needsList);
                }
            }

            // Remove houses assigned to transporters
            foreach (Building_Marketplace building_Marketplace in instanceList) {
                foreach (UnitMarketplaceTransporter unitMarketplaceTransporter in building_Marketplace.unitList) {
                    switch (unitMarketplaceTransporter.GetActiveUnitMovementCallbackType()) {
                        case UnitMovementCallbackType.MarketplaceTransporter_To:
                        case UnitMovementCallbackType.None:
                            int index = houseList.IndexOf(unitMarketplaceTransporter.house);
                            if (index != -1) {
                                houseList.RemoveAt(index);
                                houseNeedsList.RemoveAt(index);
                            }
                            break;
                    }
                }
            }


            
            List<Pathfinding.Pos> buildingOutputSpecialPositions = GetSpecialPositions_Output();

            for (int i = 0; i < houseList.Count; i++) {

                List<Pathfinding.Pos> buildingInputSpecialPositions = houseList[i].GetSpecialPositions_Input();
                PathRoute pathRoute = Pathfinding.GetPath(buildingOutputSpecialPositions, buildingInputSpecialPositions);

                // A house with no route from this marketplace is skipped.
                if (pathRoute == null) continue;

                HouseInfo houseInfo;
                houseInfo.marketplace = this;
                houseInfo.house = houseList[i];
                houseInfo.pathRoute = pathRoute;
                houseInfo.storageAmount = houseInfo.house.GetStorageCount(houseNeedsList[i]);
                houseInfo.pathDistance = pathRoute.GetDistance();
                // The stock of the chosen good is weighted by 120 per unit. Example: a house 30
                // away holding 2 units scores 30 + 240 = 270. A house 200 away holding none scores
                // 200 and wins.
                houseInfo.score = houseInfo.pathDistance + houseInfo.storageAmount * 120;
                houseInfo.goodsType = houseNeedsList[i];
                houseInfoList.Add(houseInfo);
            }

            // Sort by score
            for (int i = 0; i < houseInfoList.Count; i++) {
                for(int j = i + 1; j < houseInfoList.Count; j++) {
                    if (houseInfoList[j].score < houseInfoList[i].score) {
                        HouseInfo houseInfoA = houseInfoList[i];
                        HouseInfo houseInfoB = houseInfoList[j];

                        houseInfoList[i] = houseInfoB;
                        houseInfoList[j] = houseInfoA;
                    }
                }
            }

            // Choose best score
            if (houseInfoList.Count > 0) {
                QueueHouseInfo(houseInfoList[0]);
            }
        }
    }

    /// <summary>
    /// Tier 0 or any unlisted tier carries 1, tier 1 carries 2, and tiers 2 and 3 carry 3.
    /// </summary>
    private int GetCarryAmount() {
        switch (tier) {
            default:
            case 0: return 1;
            case 1: return 2;
            case 2:
            case 3: return 3;
        }
    }

    /// <summary>
    /// Takes up to the carry amount of the chosen good and reports it to global demand. It then
    /// spawns a transporter that starts at the route's first node and heads for its final position.
    /// </summary>
    private void SendTransporter(HouseInfo houseInfo) {
        Goods goodsGrabbed = this.GrabGoodsMaxAmount(houseInfo.goodsType, GetCarryAmount());
        GameState.GlobalDemand(goodsGrabbed.type, goodsGrabbed.amt);
        unitList.Add(new UnitMarketplaceTransporter(this, houseInfo.house, houseInfo.pathRoute.path[0], houseInfo.pathRoute.finalPos, goodsGrabbed));
        idleTransporters--;
    }

    /// <summary>
    /// Called when a transporter gets back. It stops tracking the unit and returns it to the idle
    /// pool.
    /// </summary>
    public void TransporterReturned(UnitMarketplaceTransporter unit) {
        this.unitList.Remove(unit);
        idleTransporters++;
    }

    // Rotations
    public static List<Pathfinding.Pos> GetBuildPositions(Layout layout) {
        switch (layout) {
            default:
            case Layout.Down: return GetPositionsFromParams(new int[] { 0, 0, 1, 0, 2, 0, 0, 1, 1, 1, 2, 1, 0, 2, 1, 2, 2, 2, 0, 3, 1, 3, 2, 3, 0, 4, 1, 4, 2, 4, 0, 5, 1, 5, 2, 5 });
            case Layout.Left:
            case Layout.Right: return GetPositionsFromParams(new int[] { 0, 0, 1, 0, 2, 0, 3, 0, 4, 0, 5, 0, 0, 1, 1, 1, 2, 1, 3, 1, 4, 1, 5, 1, 0, 2, 1, 2, 2, 2, 3, 2, 4, 2, 5, 2 });
        }
    }

    /// <summary>
    /// Gives six access points just outside the footprint: one past each short end and two on each
    /// long side. Each point's direction faces back toward the building.
    /// </summary>
    public static List<SpecialPosition> GetSpecialPositions(Building.Layout layout, int x = 0, int y = 0) {
        List<SpecialPosition> list = new List<SpecialPosition>();
        switch (layout) {
            default:
            case Layout.Down:
                list.Add(new SpecialPosition(new Pathfinding.Pos(x + 1, y + 6), SpecialPosition.Dir.Down, SpecialPosition.Type.None));
                list.Add(new SpecialPosition(new Pathfinding.Pos(x + 1, y - 1), SpecialPosition.Dir.Up, SpecialPosition.Type.None));
                list.Add(new SpecialPosition(new Pathfinding.Pos(x - 1, y + 1), SpecialPosition.Dir.Right, SpecialPosition.Type.None));
                list.Add(new SpecialPosition(new Pathfinding.Pos(x - 1, y + 4), SpecialPosition.Dir.Right, SpecialPosition.Type.None));
                list.Add(new SpecialPosition(new Pathfinding.Pos(x + 3, y + 1), SpecialPosition.Dir.Left, SpecialPosition.Type.None));
                list.Add(new SpecialPosition(new Pathfinding.Pos(x + 3, y + 4), SpecialPosition.Dir.Left, SpecialPosition.Type.None));
                break;
            case Layout.Left:
            case Layout.Right:
                list.Add(new SpecialPosition(new Pathfinding.Pos(x - 1, y + 1), SpecialPosition.Dir.Right, SpecialPosition.Type.None));
                list.Add(new SpecialPosition(new Pathfinding.Pos(x + 1, y - 1), SpecialPosition.Dir.Up, SpecialPosition.Type.None));
                list.Add(new SpecialPosition(new Pathfinding.Pos(x + 4, y - 1), SpecialPosition.Dir.Up, SpecialPosition.Type.None));
                list.Add(new SpecialPosition(new Pathfinding.Pos(x + 1, y + 3), SpecialPosition.Dir.Down, SpecialPosition.Type.None));
                list.Add(new SpecialPosition(new Pathfinding.Pos(x + 4, y + 3), SpecialPosition.Dir.Down, SpecialPosition.Type.None));
                list.Add(new SpecialPosition(new Pathfinding.Pos(x + 6, y + 1), SpecialPosition.Dir.Left, SpecialPosition.Type.None));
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
            "" + (idleTransporters + unitList.Count)
        };
        return string.Join("#MARKETPLACE#", saveStrings);
    }

    /// <summary>
    /// Reads the fields in Save's order. Building.Build runs the constructor, so the starting goods
    /// and base transporter count are then overwritten with the saved ones. SetUpgradeTier sets the
    /// tier without Upgrade's transporter additions, because the saved count already includes them.
    /// </summary>
    public static Building_Marketplace Load(string save) {
        if (save == string.Empty) return null;

        string[] splitData = save.Split(new string[] { "#MARKETPLACE#" }, System.StringSplitOptions.None);
        int x = int.Parse(splitData[0]);
        int y = int.Parse(splitData[1]);
        Layout layout = MyUtils.GetEnumFromString<Building.Layout>(splitData[2]);
        int islandId = int.Parse(splitData[3]);
        Building_Marketplace building_Marketplace = (Building_Marketplace)Building.Build(Building.Type.Marketplace, x, y, layout, false, null, true, true, Building_House.Type.Worker, islandId, false);
        building_Marketplace.SetUpgradeTier(int.Parse(splitData[4]));
        building_Marketplace.Load_Dictionary(splitData[5]);
        building_Marketplace.fullCost = Structs.Cost.Load(splitData[6]);
        building_Marketplace.idleTransporters = int.Parse(splitData[7]);
        return building_Marketplace;
    }

    /// <summary>
    /// A candidate delivery from one marketplace to one house, carrying the route, the good and the
    /// score used for ranking. It is a struct, so the sort and the queue hold copies.
    /// </summary>
    private struct HouseInfo {
        public Building_Marketplace marketplace;
        public Building_House house;
        public int storageAmount;
        public GoodsType goodsType;
        public float pathDistance;
        public float score;
        public PathRoute pathRoute;

        public HouseInfo(Building_Marketplace marketplace, Building_House house, int storageAmount, float pathDistance, float score, GoodsType goodsType) {
            this.marketplace = marketplace;
            this.house = house;
            this.storageAmount = storageAmount;
            this.pathDistance = pathDistance;
            this.score = score;
            this.goodsType = goodsType;
            pathRoute = null;
        }

        /// <summary>
        /// Lets the static dispatch loop hand the entry back to the marketplace that built it.
        /// </summary>
        public void SendTransporter() {
            marketplace.SendTransporter(this);
        }
    }
}

/*
 * Runs trading ships that carry goods from one port to another and back. Spawn or Load builds the
 * prefab, attaches this component and adds it to the static instance list. The public Setup gives
 * the ship its origin, destination and goods. Arrivals reported by UnitPathfinder and loading
 * ticks from Event_Speaker both call NextState, which moves through NewRoute → Grabbing → Going →
 * Dropping → Back → Grabbing. Demolishing either port clears the route and leaves the ship Idle.
 * SaveAll and LoadAll turn every ship into delimited text, and port and pathfinder links are
 * rebuilt later through SaveLoad.LinkReferences.
 */
using myNameSpace;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShipTrading : MonoBehaviour {

    /// <summary>
    /// Every live ship in creation order. Init_Static must run before Spawn or Load, because Setup
    /// and Load_Instance add to this list and take ship names from its size.
    /// </summary>
    public static List<ShipTrading> instanceList;

    public static void Init_Static() {
        instanceList = new List<ShipTrading>();
    }

    /// <summary>
    /// Creates a new ship docked at the given port with no route. A click opens its window unless
    /// the pointer is over UI or build mode is busy.
    /// </summary>
    public static void Spawn(Building_Port port) {
        // Spawn
        Transform pfShipTrading = Instantiate(Resource_Loader.Load("pfShipTrading", null));
        ShipTrading shipTrading = pfShipTrading.gameObject.AddComponent<ShipTrading>();
        shipTrading.Setup(port);

        // On-click show properties
        pfShipTrading.GetComponent<Button_Sprite>().ClickFunc = () => {
            if (UICanvas.IsPointerOverGameObject()) return;
            if (!GameHandler.IsBuildModeIdle()) return;
            Window_ShipTrading.Show(shipTrading);
        };
    }

    public string Name;

    private Building_Port from;
    private Building_Port to;
    private GoodsGroup goodsGroup;
    private Goods[] goodsSingle;
    private GoodsGroup carrying;
    private State state;

	private Vector3 toDir;
	private Vector3 fromDir;
    private Vector3 toPos;
    private Vector3 fromPos;
    private int carryingAmt;
    /// <summary>
    /// Upper bound for storageMax at the current tier: 40 at start, raised to 50 at tier 1 and to
    /// 70 at tier 2.
    /// </summary>
    private int storageMaxTotal = 40;
    /// <summary>
    /// Load limit the player can change. AddStorageMax and DelStorageMax keep it between 1 and
    /// storageMaxTotal, and grabbing stops once carryingAmt reaches it.
    /// </summary>
    private int storageMax;
    /// <summary>
    /// Index in goodsSingle of the next entry to grab. It wraps modulo the list length after each
    /// grab or skip.
    /// </summary>
    private int grabIndex;
    private int dropIndex;
    /// <summary>
    /// When set, TryGrabGoods moves on to the next entry instead of stopping when the origin lacks
    /// an entry (skipUnavailable) or the destination cannot accept it (skipUndeliverable).
    /// </summary>
    private bool skipUnavailable;
    private bool skipUndeliverable;
    public int tier; private int tierMax = 2;
    private UnitPathfinder unitPathfinder;
    private PathNode fromNode;
    private PathNode toNode;
    /// <summary>
    /// Value of grabIndex when the current tick's grab attempt began. The skipping search in
    /// TryGrabGoods stops when it comes back round to this index.
    /// </summary>
    private int firstGrabIndex;

    /// <summary>
    /// When true, a ship that cannot grab more stays in Grabbing even with cargo aboard. Here it is
    /// only saved and loaded.
    /// </summary>
    private bool waitUntilFull;

    /// <summary>
    /// Prepares a freshly spawned ship: registers it and names it from the list size, so the third
    /// ship is "Ship 3". It docks the ship at the port and gives it a pathfinder starting on the
    /// port's node at speed 50. It ends in NewRoute, so the first arrival after a route is set
    /// leads into Grabbing.
    /// </summary>
    private void Setup(Building_Port port) {
        instanceList.Add(this);
        Name = "Ship " + instanceList.Count;
        from = null;
        to = null;
        goodsGroup = null;
        goodsSingle = null;
        storageMax = storageMaxTotal;
        state = State.Idle;

        // Position ship
        Vector3 portPosition = port.GetShipPosition();
        // Ship positions use z = -3, the same value used for the route endpoints in the public
        // Setup.
        portPosition.z = -3f;
        transform.position = portPosition;
        // Pathfinding
        unitPathfinder = gameObject.AddComponent<UnitPathfinder>();
        unitPathfinder.Setup(port.GetPortPathNode(), GameState.ShipPathfinding);
        unitPathfinder.SetSpeed(50f);
        unitPathfinder.OnMoveFunc = OnMoveFunc;
        // Cached so that OnMoveFunc can flip only x and keep the prefab's y and z scale.
        localScale = transform.localScale;

        grabIndex = 0;
        dropIndex = 0;
        carrying = new GoodsGroup();
        carryingAmt = 0;

        state = State.NewRoute;

		// Registers Event_Callback so that loading ticks and building demolitions reach this ship.
		Event_Speaker.Add_Listener(Event_Callback, "ShipTrading");
    }

    private Vector3 localScale;
    private void OnMoveFunc(Vector3 moveAmount) {
        // Face movement dir
        localScale.x = (moveAmount.x > 0) ? -1 : 1;
        transform.localScale = localScale;
    }

    /// <summary>
    /// Assigns or replaces the route. goodsSingle is rebuilt from the group, and grabIndex goes
    /// back to 0 if the new list is shorter. If the ship is not loading or unloading and its
    /// pathfinder is idle, it is sent to the origin port, and that arrival calls NextState through
    /// PathCallback. An Idle ship becomes NewRoute so that this arrival moves it into Grabbing.
    /// </summary>
    public void Setup(Building_Port from, Building_Port to, GoodsGroup goodsGroup, bool skipUnavailable, bool skipUndeliverable) {
        this.from = from;
        this.to = to;
        this.goodsGroup = goodsGroup;
        this.skipUnavailable = skipUnavailable;
        this.skipUndeliverable = skipUndeliverable;
        this.goodsSingle = goodsGroup.GetListSingleUnits();
        if (grabIndex >= goodsSingle.Length) grabIndex = 0;

        // Air directions
        toPos = to.GetShipPosition();
        toPos.z = -3f;
        fromPos = from.GetShipPosition();
        fromPos.z = -3f;
        toDir = (toPos - fromPos).normalized;
        fromDir = (fromPos - toPos).normalized;

        fromNode = from.GetPortPathNode();
        toNode = to.GetPortPathNode();
        // Put path to port
        if (state != State.Grabbing && state != State.Dropping && unitPathfinder.isIdle) unitPathfinder.QueueSend(fromNode, PathCallback, UnitMovementCallbackType.Ship_From);
        if (state == State.Idle) state = State.NewRoute;
        Scenario_Event.Trigger(Scenario_Event.TriggerType.ShipTradingRoute_Added, null);
    }

    public Vector3 GetCenterWorldPosition() {
        return transform.position;
    }

    /// <summary>
    /// Applies the stats of a tier: tier 1 sets speed 60 and cap 50, tier 2 sets speed 70 and cap
    /// 70, and other values only store the tier. storageMax follows the cap only if it still equals
    /// the previous default (40 → 50, 50 → 70), so a limit the player changed is kept.
    /// </summary>
    private void SetUpgradeTier(int tier) {
        this.tier = tier;
        switch (tier) {
            case 1:
                unitPathfinder.SetSpeed(60f);
                storageMaxTotal = 50;
                if (storageMax == 40) storageMax = 50;
                transform.GetComponent<SpriteRenderer>().sprite = SpriteHolder.i.shipTrading_Tier3;
            break;
            case 2:
                Steamworks_Stats.TryAchievement("upgradeShipTier3");
                unitPathfinder.SetSpeed(70f);
                storageMaxTotal = 70;
                if (storageMax == 50) storageMax = 70;
                transform.GetComponent<SpriteRenderer>().sprite = SpriteHolder.i.shipTrading_Tier4;
            break;
        }
    }

    public bool HasRoute() {
        return from != null;
    }

    public Structs.RouteInfo GetRouteInfo() {
        return new Structs.RouteInfo(from, to, goodsGroup);
    }

    public string GetTierString() {
        return "" + (tier + 1);
    }

    /// <summary>
    /// Cost of moving from the current tier to the next. Tier 0 and any unexpected tier use the
    /// first cost, tier 1 uses the second.
    /// </summary>
    public Structs.Cost GetUpgradeCost() {
        switch (tier) {
            default:
            case 0: return Scenario_Info.costs.ship.upgradeCost1;
            case 1: return Scenario_Info.costs.ship.upgradeCost2;
        }
    }

    /// <summary>
    /// Same checks as CanUpgrade except affordability. With tierMax 2, only tiers 0 and 1 can
    /// upgrade.
    /// </summary>
    public bool CanUpgradeIgnoreCosts() {
        return Research.CanUpgrade(tier) && tier < tierMax;
    }

    public bool CanUpgrade() {
        return Research.CanUpgrade(tier) && tier < tierMax && GameState.CanAffordCost(GetUpgradeCost());
    }

    /// <summary>
    /// Checks everything first and spends the cost before raising the tier. Nothing is spent when
    /// it returns false.
    /// </summary>
    public bool TryUpgrade() {
        if (CanUpgrade()) {
            GameState.SpendCost(GetUpgradeCost(), Money_Event.ShipTrading_Upgraded);
            Upgrade();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Raises the tier without checks or charges, then broadcasts ShipTrading_Upgraded.
    /// </summary>
    public void Upgrade() {
        SetUpgradeTier(tier + 1);
        Event_Speaker.Broadcast(Event_Trigger.ShipTrading_Upgraded, this);
    }

    /// <summary>
    /// Clears the route and goes Idle. Cargo, carryingAmt and the pathfinder are left untouched.
    /// </summary>
    private void DestroyRoute() {
        this.from = null;
        this.to = null;
        goodsGroup = null;
        goodsSingle = null;
        state = State.Idle;
    }

    /// <summary>
    /// Clears the route when either port is demolished. On each loading tick it moves at most one
    /// unit of cargo, in or out depending on the state.
    /// </summary>
    private void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
            case Event_Trigger.Building_Demolished:
                Building building = (Building)obj;
                if (building == from || building == to) { // Destroy route
                    DestroyRoute();
                }
            break;
            case Event_Trigger.Time_Tick_LoadingUnloading:
                switch (state){
                    case State.Grabbing:
                        // Marks where this tick's search starts, so skipping in TryGrabGoods stops
                        // after one full lap.
                        firstGrabIndex = grabIndex;
                        // Grab more goods
                        if (TryGrabGoods(out Goods grabbedGoods)) {
                            carrying.AddGoods(grabbedGoods);
                            carryingAmt ++;
                            
                            // Departs once the hold reaches storageMax or the destination's own
                            // capacity. For example, with storageMax 40 and a destination max of
                            // 20, the ship leaves at 20.
                            if (carryingAmt >= storageMax || carryingAmt >= to.GetMaxGoods()) {
                                NextState();
                            }
                            Event_Speaker.Broadcast(Event_Trigger.ShipTrading_GrabGoods, this);
                        } else { // Can't grab more goods
                            // When nothing can be grabbed, a partly loaded ship departs unless
                            // waitUntilFull is set. An empty ship keeps retrying every tick.
                            if (carryingAmt > 0 && !waitUntilFull)
                                NextState();
                                
                        }
                    break;
                    case State.Dropping:
                        // Drops the first cargo entry the destination accepts, one per tick.
                        Goods[] All = carrying.GetList();
                        bool dropped = false;
                        for (int i = 0; i < All.Length; i++) {
                            // Drop More Goods
                            if (to.TryAddGoods(All[i])) {
                                carrying.Remove(All[i]);
                                carryingAmt --;
                                dropped = true;
                                // An emptied hold starts the return trip.
                                if (carryingAmt <= 0) {
                                    NextState();
                                }
                                Event_Speaker.Broadcast(Event_Trigger.ShipTrading_DropGoods, this);
                                break;
                            }
                        }
                        // If nothing fits, the ship returns with leftover cargo only while it
                        // holds less than both storageMax and the destination's capacity.
                        // Otherwise it stays in Dropping and retries next tick.
                        if (!dropped) { // Can't drop more goods
                            if (carryingAmt < storageMax && carryingAmt < to.GetMaxGoods())
                                NextState();
                                
                        }
                    break;
                }
            break;
        }
    }

    public int GetStorageMax() {
        return storageMax;
    }
    public int GetStorageMaxTotal() {
        return storageMaxTotal;
    }
    public void AddStorageMax(int amt = 1) {
        storageMax += amt;
        if (storageMax == 6) storageMax =5;
        if (storageMax > storageMaxTotal) storageMax = storageMaxTotal;
        CheckIfStorageMaxed();
    } 
    /// <summary>
    /// Lowers the limit but never below 1. If the cargo already meets the new limit while Grabbing,
    /// the ship departs at once: carrying 12 with limit 15, DelStorageMax(5) sets 10 and sends it
    /// off.
    /// </summary>
    public void DelStorageMax(int amt = 1) {
        storageMax -= amt;
        if (storageMax <= 0) storageMax = 1; // Keep Min of 1
        CheckIfStorageMaxed();
    } 
    private void CheckIfStorageMaxed() {
        if (state == State.Grabbing && carryingAmt >= storageMax) {
            NextState();
        }
    }

    /// <summary>
    /// Returns 0 when there is no cargo group.
    /// </summary>
    public int GetCarryingAmount(GoodsType goodsType) {
        if (carrying == null) return 0;
        return carrying.GetAmount(goodsType);
    }

    /// <summary>
    /// Tries to take the goodsSingle entry at grabIndex from the origin. It first checks that the
    /// destination could accept that entry plus everything of the same type already aboard: 1 wood
    /// with 3 aboard checks 4 wood. On success grabIndex advances and a copy is returned. On
    /// failure with the matching skip flag, it advances and recurses, returning false when
    /// grabIndex reaches firstGrabIndex again. Without the flag it returns false and keeps
    /// grabIndex, so the same entry is retried next tick.
    /// </summary>
    public bool TryGrabGoods(out Goods grabbedGoods) {
        Goods goods = goodsSingle[grabIndex];
        Goods goodsClone = goods.Clone();
        // How many we're gonna carry
        goodsClone.amt += carrying.GetAmount(goods.type);
        if (to.CanAddGoods(goodsClone)) {
            if (from.TryGrabGoods(goods)) { // Grab goods, done
                grabbedGoods = goods.Clone(); // Can't use the same ref, he will set to zero in storage
                if (goodsSingle.Length > 0) grabIndex = (grabIndex + 1) % goodsSingle.Length;
                return true;
            } else { // Failed to grab goods
                grabbedGoods = null;
                if (skipUnavailable) {
                    grabIndex = (grabIndex + 1) % goodsSingle.Length;
                    if (firstGrabIndex == grabIndex) return false;
                    return TryGrabGoods(out grabbedGoods);
                } else {
                    return false; // Stop grabbing what's left
                }
            }
        } else { // Storage full
            grabbedGoods = null;
            if (skipUndeliverable) {
                grabIndex = (grabIndex + 1) % goodsSingle.Length;
                if (firstGrabIndex == grabIndex) return false;
                return TryGrabGoods(out grabbedGoods);
            } else {
                return false; // Stop grabbing what's left
            }
        }
    }

    /// <summary>
    /// Arrival at either port only advances the state: Back→Grabbing at the origin, Going→Dropping
    /// at the destination, and NewRoute→Grabbing on the first trip.
    /// </summary>
    private void PathCallback(UnitMovementCallbackType callbackType, object obj) {
        switch (callbackType) {
            case UnitMovementCallbackType.Ship_To:
                NextState();
            break;
            case UnitMovementCallbackType.Ship_From:
                NextState();
            break;
        }
    }

    /// <summary>
    /// Only leaving Grabbing or Dropping queues movement, and the arrival returns through
    /// PathCallback. Idle has no case, so a ship without a route stays put.
    /// </summary>
    private void NextState() {
        switch (state) {
            
            case State.Going:
                state = State.Dropping;
                dropIndex = 0;
            break;
            case State.Back:
                state = State.Grabbing;
            break;
            case State.Grabbing:
                state = State.Going;
                // Put path to to
                unitPathfinder.QueueSend(toNode, PathCallback, UnitMovementCallbackType.Ship_To);
            break;
            case State.Dropping:
                state = State.Back;
                // Put path to from
                unitPathfinder.QueueSend(fromNode, PathCallback, UnitMovementCallbackType.Ship_From);
            break;
            case State.NewRoute:
                state = State.Grabbing;
            break;
        }
    }

    /// <summary>
    /// Saves every ship in list order, which is also the order in which LoadAll recreates and names
    /// them.
    /// </summary>
    public static string SaveAll() {
        return MyUtils.Save_List(instanceList, (ShipTrading single) => {
            return single.Save();
        }, "#SHIPTRADINGALL#");
    }

    public static void LoadAll(string save) {
        MyUtils.Load_List(save, (string str) => {
            return Load(str);
        }, "#SHIPTRADINGALL#");
    }
    
    /// <summary>
    /// Fields are joined with a separator and read back by position in Load_Instance, so the order
    /// here and the indices there must change together. Ports are stored as indices into
    /// Building.instanceList, and on load an index of -1 means no route.
    /// </summary>
    public string Save() {
        string[] content = new string[] {
            goodsGroup == null ? "" : goodsGroup.Save(),
            carrying == null ? "" : carrying.Save(),
            "" + state,
            "" + carryingAmt,
            "" + storageMaxTotal,
            "" + storageMax,
            "" + grabIndex,
            "" + dropIndex,
            skipUnavailable ? "1" : "0",
            skipUndeliverable ? "1" : "0",
            waitUntilFull ? "1" : "0",
            "" + tier,
            "" + firstGrabIndex,
            "" + MyUtils.Save_Index(Building.instanceList, from),
            "" + MyUtils.Save_Index(Building.instanceList, to),
            MyUtils.Save_Vector3(transform.position),
        };
        return string.Join("#SHIPTRADING#", content);
    }
    public static ShipTrading Load(string save) {
        // An empty entry produces no ship.
        if (save == string.Empty) return null;

        // Create another shiptrading
        Transform pfShipTrading = Instantiate(Resource_Loader.Load("pfShipTrading", null));
        ShipTrading shipTrading = pfShipTrading.gameObject.AddComponent<ShipTrading>();
        shipTrading.Load_Instance(save);

        pfShipTrading.GetComponent<Button_Sprite>().ClickFunc = () => {
            if (UICanvas.IsPointerOverGameObject()) return;
            if (!GameHandler.IsBuildModeIdle()) return;
            Window_ShipTrading.Show(shipTrading);
        };

        return shipTrading;
    }
    /// <summary>
    /// Restores plain fields at once. The pathfinder, tier stats, port lookups and resumed movement
    /// wait for the SaveLoad.LinkReferences delegate, because they index Building.instanceList and
    /// the port list.
    /// </summary>
    private void Load_Instance(string save) {
        instanceList.Add(this);
        string[] content = save.Split(new string[] {"#SHIPTRADING#"}, System.StringSplitOptions.None);
        Name = "Ship " + instanceList.Count;
        localScale = transform.localScale;
        goodsGroup = GoodsGroup.Load(content[0]);
        carrying = GoodsGroup.Load(content[1]);
        state = MyUtils.GetEnumFromString<State>(content[2]);
        carryingAmt = int.Parse(content[3]);
        storageMaxTotal = int.Parse(content[4]);
        storageMax = int.Parse(content[5]);
        grabIndex = int.Parse(content[6]);
        dropIndex = int.Parse(content[7]);
        skipUnavailable = content[8] == "1";
        skipUndeliverable = content[9] == "1";
        waitUntilFull = content[10] == "1";
        // The tier in content[11] is applied later inside the delegate, because SetUpgradeTier
        // needs the pathfinder.
        firstGrabIndex = int.Parse(content[12]);
        transform.position = MyUtils.Load_Vector3(content[15]);

        Event_Speaker.Add_Listener(Event_Callback, "ShipTrading");
        
        SaveLoad.LinkReferences += delegate () {
            unitPathfinder = gameObject.AddComponent<UnitPathfinder>();
            // Starts the pathfinder on the ship-grid node nearest the saved position, rounded to
            // whole units, or on the first port's node if none is found.
            PathNode _PathNode = GameState.ShipPathfinding.GetClosestNode(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y));
            if (_PathNode != null) {
                unitPathfinder.Setup(_PathNode, GameState.ShipPathfinding);
            } else {
                unitPathfinder.Setup(Building_Port.instanceList[0].GetPortPathNode(), GameState.ShipPathfinding);
            }
            // Base speed 50, which SetUpgradeTier below replaces for tiers 1 and 2.
            unitPathfinder.SetSpeed(50f);
            unitPathfinder.OnMoveFunc = OnMoveFunc;

            // storageMaxTotal and storageMax are already loaded, so this only moves storageMax
            // when it equals the old default.
            SetUpgradeTier(int.Parse(content[11]));

            if (content[13] != "-1" && content[14] != "-1") {
                this.from = (Building_Port) Building.instanceList[int.Parse(content[13])];
                this.to = (Building_Port) Building.instanceList[int.Parse(content[14])];
                this.goodsSingle = goodsGroup.GetListSingleUnits();

                // Air directions
                toPos = to.GetAirshipPosition();
                toPos.z = -3f;
                fromPos = from.GetAirshipPosition();
                fromPos.z = -3f;
                toDir = (toPos - fromPos).normalized;
                fromDir = (fromPos - toPos).normalized;

                fromNode = from.GetPortPathNode();
                toNode = to.GetPortPathNode();
                // Put path to port
                if (state != State.Grabbing && state != State.Dropping && unitPathfinder.isIdle) {
                    if (state == State.Going)
                        unitPathfinder.QueueSend(toNode, PathCallback, UnitMovementCallbackType.Ship_To);
                    else
                        unitPathfinder.QueueSend(fromNode, PathCallback, UnitMovementCallbackType.Ship_From);
                }
            } else {
                // If either port index is -1, the route is cleared and the ship is left Idle.
                Debug.Log("Ship bugged " + content[13] + " " + content[14]);
                DestroyRoute();
            }
        };
    }

    /// <summary>
    /// Idle: no route. NewRoute: route set, heading to the origin for the first load. Going/Back:
    /// sailing to the destination/origin. Grabbing/Dropping: loading or unloading one unit per
    /// tick.
    /// </summary>
    private enum State {
        Idle,
        Going,
        Back,
        Grabbing,
        Dropping,
        NewRoute,
    }
}

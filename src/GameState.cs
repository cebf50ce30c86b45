/*
 * Keeps the game's global simulation state in static fields and reacts to broadcast game events.
 * Init resets that state and registers Event_Callback. On each trigger the callback recomputes
 * worker totals, workers in use, the level score and maintenance, charges maintenance on its own
 * tick and redraws the world. PrintMap destroys and rebuilds every building sprite, wiring click
 * handlers and a shared updateWorldGoods delegate that Time_Tick runs to refresh counters and
 * status icons; the map editor gets a separate layout. Further helpers draw route and
 * road-placement previews, keep five daily supply/demand buckets, and check, spend or return build
 * costs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Every member is static and the four sprite lists are created only in Init, so Init has to run
/// before any Print, Show or Hide method is called, or those methods will hit null lists.
/// </summary>
public static class GameState {

    /// <summary>
    /// While this is non-null, clicking any building drawn by PrintMap hands that building to the
    /// delegate instead of opening its window. SetSelectBuilding assigns it and Init clears it.
    /// </summary>
    public static MyUtils.DelVoid_Building SelectBuilding;

    /// <summary>
    /// Worker totals per type read from the houses, with ten extra plain workers added in
    /// CalcWorkerCount. CalcLevel, the maintenance formulas and GetWorkersAvailable all read this
    /// value.
    /// </summary>
    private static Structs.WorkerTypesInt workerCount;
    /// <summary>
    /// House capacity per type plus the same ten extra plain workers, so the "count/max" text from
    /// GetWorkerCountString compares two values on the same basis.
    /// </summary>
    private static Structs.WorkerTypesInt workerCountMax;
    /// <summary>
    /// Workers assigned to buildings plus those on worker routes. Only CalcWorkersUsed writes it,
    /// and that runs only on the level-updater triggers such as Worker_Used.
    /// </summary>
    private static Structs.WorkerTypesInt workersUsed;

    public static Pathfinding ShipPathfinding;
    public static int activeIslandId;
    /// <summary>
    /// Score rebuilt from zero on every CalcLevel call, never adjusted in place, so it always
    /// reflects the current workers, research and buildings.
    /// </summary>
    public static int Level;
    /// <summary>
    /// Amount charged on each Time_Tick_Maintenance. CalcMaintenance sets it; the maintenance tick
    /// can zero it for one charge when the Assistant forbids a money net.
    /// </summary>
    public static int MaintenanceCosts;
    /// <summary>
    /// Init resets this to false. First_Tick reads it to choose between setting up a fresh scenario
    /// and calling SaveLoad.Load, so it must be set before that tick for a load to happen.
    /// </summary>
    public static bool isLoading = false;
    /// <summary>
    /// Five per-day buckets keyed by every storage goods type, allocated on First_Tick. Clock.date
    /// % 5 picks the bucket, so the array works as a rolling five-day window of counts.
    /// </summary>
    public static Dictionary<GoodsType, int>[] globalSupply;
    /// <summary>
    /// Demand counterpart of globalSupply, built the same way and read the same way through
    /// GetGlobalDemand.
    /// </summary>
    public static Dictionary<GoodsType, int>[] globalDemand;

    /// <summary>
    /// Multicast delegate of per-tick visual refreshers that PrintMap builds up for the sprites it
    /// creates. Time_Tick invokes it, and each redraw clears it before rebuilding.
    /// </summary>
    private static MyUtils.DelVoid updateWorldGoods;

    /// <summary>
    /// Countdown used by DemolishResearcherHouse to space out demolitions; Init resets it to 0.
    /// </summary>
    private static int demolishResearcherHouse_Timer;

    /// <summary>
    /// Resets the session to a fresh state and creates the sprite lists. The supply/demand buckets
    /// are not built here; they wait for First_Tick, which is why GlobalSupply and GlobalDemand
    /// check them for null. The listener is registered last, after all the state it touches already
    /// exists.
    /// </summary>
    public static void Init() {
        activeIslandId = 0;
        Level = 0;
        MaintenanceCosts = 0;
        demolishResearcherHouse_Timer = 0;
        isLoading = false;

        mapSprites = new List<Transform>();
        routeVisualTransforms = new List<Transform>();
        routeGhostTransforms = new List<Transform>();
        roadGhostTransforms = new List<Transform>();

        SelectBuilding = null;
        updateWorldGoods = null;

        Event_Speaker.Add_Listener(Event_Callback, "GameState");
    }

    /// <summary>
    /// Central dispatcher for the game's events. Most cases recompute derived totals in a fixed
    /// order, worker max, then worker count, then level, then maintenance, because each later step
    /// reads values the earlier ones set. Several cases then broadcast Worker_Used, which comes
    /// back here to refresh workersUsed.
    /// </summary>
    public static void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
        switch (trigger) {
            case myNameSpace.Event_Trigger.New_Day:
                // Clears today's bucket at the start of each day so it counts only today, while
                // the other four keep earlier days. For example, on date 12 bucket 2 is wiped;
                // until then it held the counts from date 7.
                int index = Clock.date % 5;
                foreach (GoodsType goodsType in GoodsType.GetAllGoodTypes_Storage()) {
                    globalSupply[index][goodsType] = 0;
                    globalDemand[index][goodsType] = 0;
                }
                break;
            case myNameSpace.Event_Trigger.First_Tick:
                // Pathfinding is rebuilt before any scenario buildings, routes or saved data are
                // put in place.
                MapManager.RebuildPathfinding();

                // Allocates the five buckets and seeds every storage goods type with 0.
                // GlobalSupply and GlobalDemand only count keys that already exist, so a goods
                // type not seeded here is never counted.
                globalSupply = new Dictionary<GoodsType, int>[5];
                globalDemand = new Dictionary<GoodsType, int>[5];
                for (int i = 0; i < 5; i++) {
                    globalSupply[i] = new Dictionary<GoodsType, int>();
                    globalDemand[i] = new Dictionary<GoodsType, int>();
                    foreach (GoodsType goodsType in GoodsType.GetAllGoodTypes_Storage()) {
                        globalSupply[i][goodsType] = 0;
                        globalDemand[i][goodsType] = 0;
                    }
                }
                
                // Only happens in first Tick
                if (!isLoading) {
                    // Editor sessions skip creating GameStats and the scenario defaults, so the
                    // map editor starts without default buildings, routes, contracts, objectives
                    // or unlocked research.
                    if (!GameHandler.isInEditorMode) {
                        new GameStats();
                        Scenario.BuildDefault();
                        Scenario.SetupDefaultRoutes();
                        Scenario.SetupDefaultContracts();

                        Objectives.FirstTick();
                        Research.UnlockDefaults();
                    }
                }
                else {
                    // Load
                    SaveLoad.Load();
                    Debug.Log("Load");
                }

                // Broadcasts Something_Built after either branch. Listeners, this callback
                // included, then redraw the map and recompute workers, level and maintenance for
                // the freshly built or loaded state.
                Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Something_Built);
                break;
            case myNameSpace.Event_Trigger.Time_Tick_Maintenance:
                // When the Assistant is on and forbids a money net, maintenance is zeroed for this
                // charge. CalcMaintenance at the end of this case restores the real figure.
                if (Assistant.IsEnabled() && !Assistant.CanHaveMoneyNet()) {
                    MaintenanceCosts = 0;
                }
                
                // Charges maintenance as a negative amount, so with MaintenanceCosts at zero
                // nothing is taken this tick.
                Money.AddMaintenance(-( MaintenanceCosts / 1 ) );

                // Publishes the resulting net only after the charge, so listeners see the net for
                // this tick.
                Money.Trigger(myNameSpace.Money_Event.Net, Money.GetNet(), null);

                // Passes the maintenance figure and the net to the main building's
                // treasury-upgrade check.
                Building_Main.CheckTreasuryUpgrade(MaintenanceCosts, Money.GetNet());

                // A negative net adds a side message and shows the top-bar warning; a zero or
                // positive net removes both. This way the warning follows the latest tick only.
                if (Money.GetNet() < 0) {
                    SideMessages.Add_Message(SideMessages.Thumb.Money_Negative, "Negative Net: " + Money.GetNet());

                    TopBar.ShowTreasuryDecreasingWarning();
                }
                else {
                    SideMessages.RemoveRelatedMessages(SideMessages.Thumb.Money_Negative);

                    TopBar.HideTreasuryDecreasingWarning();
                }

                // Pop Up
                MoneyPopup.SpawnPopup(new Vector2(135f, -105f), Money.GetNet());

                // Runs after the charge, so the unpaid-worker count uses the money balance and net
                // that include this tick's maintenance.
                CalcNumberOfAngryWorkers();

                // Recomputes maintenance only in the Assistant case, putting back the value zeroed
                // above so the UI and the next tick see the real cost.
                if (Assistant.IsEnabled() && !Assistant.CanHaveMoneyNet()) {
                    CalcMaintenance();
                }
                break;
            // Demolition and building share one sequence. Road sprites and the map are redrawn,
            // worker capacity and totals refreshed, level and maintenance recomputed, pathfinding
            // refreshed, and finally Worker_Used is broadcast.
            case myNameSpace.Event_Trigger.Building_Demolished:
                Building_Road.RefreshAllSprites();

                PrintMap();

                // Capacity is refreshed before the count, and the count before CalcLevel and
                // CalcMaintenance, because both of those read workerCount.
                RefreshWorkerCountMax();
                CalcWorkerCount();
                CalcLevel();
                // At this point workersUsed still holds the figure from before the change. The
                // Worker_Used broadcast below recomputes it and runs CalcMaintenance again with
                // the updated value.
                CalcMaintenance();

                MapManager.RefreshPathfinding();

                Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Worker_Used);
                break;
            // Same steps as Building_Demolished. A new building can change house capacity, worker
            // totals, level, roads and the set of workers in use.
            case myNameSpace.Event_Trigger.Something_Built:
                Building_Road.RefreshAllSprites();

                PrintMap();

                RefreshWorkerCountMax();
                CalcWorkerCount();
                CalcLevel();
                CalcMaintenance();

                MapManager.RefreshPathfinding();

                Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Worker_Used);
                break;
            // Route changes affect only worker figures, not the map. Capacity and totals are
            // refreshed, and Worker_Used then recalculates workers in use, level and maintenance.
            case myNameSpace.Event_Trigger.WorkerRoute_Added:
                RefreshWorkerCountMax();
                CalcWorkerCount();

                Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Worker_Used);

                break;
            case myNameSpace.Event_Trigger.WorkerRoute_ChangedWorkers:
                RefreshWorkerCountMax();
                CalcWorkerCount();

                Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Worker_Used);

                break;
            case myNameSpace.Event_Trigger.WorkerRoute_Removed:
                RefreshWorkerCountMax();
                CalcWorkerCount();

                Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Worker_Used);
                break;
            // Roads only change the drawn map and walkability, so worker and money figures are
            // left alone.
            case myNameSpace.Event_Trigger.Road_Built:
                PrintMap();

                MapManager.RefreshPathfinding();
                break;
            case myNameSpace.Event_Trigger.Road_Demolished:
                PrintMap();

                MapManager.RefreshPathfinding();
                break;
            // A new worker raises totals, level and maintenance. Capacity is not refreshed because
            // spawning does not change it. Scenario and Assistant hooks are then told about the
            // spawn.
            case myNameSpace.Event_Trigger.Worker_Spawned:
                CalcWorkerCount();
                CalcLevel();
                CalcMaintenance();

                Scenario_Event.Trigger(Scenario_Event.TriggerType.Worker_Spawned, null, false);
                Assistant.Trigger(Assistant.TriggerType.Worker_Spawned);
                break;
            // A death lowers totals and maintenance; the level is not recomputed in this case.
            case myNameSpace.Event_Trigger.Worker_Died:
                CalcWorkerCount();
                CalcMaintenance();
                break;
            // Level Updater
            case myNameSpace.Event_Trigger.Worker_Used:
            case myNameSpace.Event_Trigger.Building_Upgraded:
            case myNameSpace.Event_Trigger.Building_Sleep:
            case myNameSpace.Event_Trigger.Building_WakeUp:
            case myNameSpace.Event_Trigger.WorkerRoute_Upgraded:
                // workersUsed is refreshed first, because CalcMaintenance prices workers in use
                // separately from idle ones.
                CalcWorkersUsed();
                CalcLevel();
                CalcMaintenance();
                break;
            case myNameSpace.Event_Trigger.Time_Tick:
                // Runs every refresher PrintMap registered, updating counters, icons and
                // construction sprites once per tick.
                if (updateWorldGoods != null) {
                    updateWorldGoods();
                }
                break;
        }
    }

    /// <summary>
    /// Demolishes on the first call and then on every third call after it. Starting at 0, call 1
    /// drops the timer to -1, demolishes and resets it to 2; calls 2 and 3 take it to 1 and 0; call
    /// 4 reaches -1 and demolishes again.
    /// </summary>
    public static void DemolishResearcherHouse() {
        demolishResearcherHouse_Timer--;
        if (demolishResearcherHouse_Timer < 0) {
            demolishResearcherHouse_Timer = 2;

            // Bugfix: House needs to delete one time with some distance 
            Building_House.DemolishResearcherHouse();
        }
    }

    /// <summary>
    /// Puts every crafter making research goods to sleep, then every lab. Other crafters keep
    /// running.
    /// </summary>
    public static void PauseLabAndCrafters() {
        foreach(Building_Crafter building_Crafter in Building_Crafter.instanceList) {
            if (building_Crafter.IsResearchGoods()) {
                building_Crafter.Sleep();
            }
        }

        foreach(Building_Lab building_Lab in Building_Lab.instanceList) {
            building_Lab.Sleep();
        }
    }

    /// <summary>
    /// Counts starving houses and, when money has run out, estimates unpaid workers. It posts or
    /// clears the matching side messages, then feeds both counts into the happiness tick together
    /// with the contractors' happiness effect.
    /// </summary>
    private static void CalcNumberOfAngryWorkers() {
        // All Needs fulfilled?
        //  -> no?  -> Message Needs
        int starvingCount = 0;
        // Counts houses, not workers: each starving house adds one however many people live in it.
        foreach (Building_House building_House in Building_House.instanceList) {
            if (building_House.IsStarving()) {
                starvingCount++;
            }
        }

        // Maintenance fulfilled?
        //  -> no?  -> Message Workers
        int angryWorkers = 0;
        // With a positive balance nobody counts as unpaid this tick, so angryWorkers stays 0.
        if (Money.GetAmount() > 0) {
            // Has until the next Tick enough Money to cover Maintenance
        }
        else {
            int net = Money.GetNet();
            // Share of maintenance that the net fails to cover, taken as an absolute value. Zero
            // maintenance gives 0 and avoids a division by zero. Example: net -50 against
            // MaintenanceCosts 200 gives 0.25.
            float diffPercent = MaintenanceCosts > 0 ? Mathf.Abs((float)net / MaintenanceCosts) : 0f;
            int workerCount_Int = workerCount.GetTotal();
            // Applies that share to all workers; with 40 workers and 0.25 this gives 10 unpaid
            // workers.
            angryWorkers = Mathf.RoundToInt(workerCount_Int * diffPercent);
            Debug.Log("Angry Workers: " + angryWorkers);
        }

        if (starvingCount > 0) {
            SideMessages.Add_Message(SideMessages.Thumb.Starving, starvingCount + " Worker needs not fulfilled!");
        }
        else {
            SideMessages.RemoveRelatedMessages(SideMessages.Thumb.Starving);
        }

        if (angryWorkers > 0) {
            SideMessages.Add_Message(SideMessages.Thumb.WorkersUnpaid, angryWorkers + " Unpaid Workers!");
        }
        else {
            SideMessages.RemoveRelatedMessages(SideMessages.Thumb.WorkersUnpaid);
        }

        // HAPPINESS SYSTEM
        //  Needs not fulfilled + Unable to pay workers
        WorkerHappiness.TickHappiness(starvingCount, angryWorkers,workerCount.GetTotal(), Contractor.GetAllWorkerHappinessEffect());
    }

    /// <summary>
    /// Returns, per worker type, how much maintenance would rise if one more worker of that type
    /// were hired and put to work. It applies the same blended formula to counts raised by one and
    /// subtracts the current figure. Example for plain workers, 12 total and 8 used: now is 107 and
    /// next is 120, so the result is 13.
    /// </summary>
    public static Structs.WorkerTypesInt GetNextWorkerMaintenanceCost() {
        // These eight rates are repeated in GetMaintenanceCost and CalcMaintenance; all three must
        // agree, or the preview will not match the amount actually charged.
        int costWorker = 10;
        int costResearcher = 200;
        int costEngineer = 150;
        int costExpert = 300;
        float costIncreaseWorker = 0.3f;
        float costIncreaseResearcher = 4.0f;
        float costIncreaseEngineer = 0.7f;
        float costIncreaseExpert = 2.0f;

        // Works on a clone so the shared workerCount field is not changed by the preview.
        Structs.WorkerTypesInt countNext = workerCount.Clone();
        // All four types are raised together, and each field of the result answers "one more of
        // this type" on its own.
        countNext.workerCount++;
        countNext.researcherCount++;
        countNext.engineerCount++;
        countNext.expertCount++;
        // Full price per type for n workers: n times the base rate, plus the triangular sum 1+…+n
        // times the increase. With 13 workers that is 130 + 91 × 0.3 = 157.3, which rounds to 157.
        Structs.WorkerTypesInt maintenanceNext = new Structs.WorkerTypesInt(
            Mathf.RoundToInt(countNext.workerCount * costWorker + GetSum(1, countNext.workerCount) * costIncreaseWorker),
            Mathf.RoundToInt(countNext.researcherCount * costResearcher + GetSum(1, countNext.researcherCount) * costIncreaseResearcher),
            Mathf.RoundToInt(countNext.engineerCount * costEngineer + GetSum(1, countNext.engineerCount) * costIncreaseEngineer),
            Mathf.RoundToInt(countNext.expertCount * costExpert + GetSum(1, countNext.expertCount) * costIncreaseExpert)
            );

        // The in-use count is also raised by one, so the preview assumes the extra worker is
        // employed, not idle.
        Structs.WorkerTypesInt countUsedNext = workersUsed.Clone();
        countUsedNext.workerCount++;
        countUsedNext.researcherCount++;
        countUsedNext.engineerCount++;
        countUsedNext.expertCount++;
        Structs.WorkerTypesInt usedNext = new Structs.WorkerTypesInt(
            Mathf.RoundToInt(countUsedNext.workerCount * costWorker + GetSum(1, countUsedNext.workerCount) * costIncreaseWorker),
            Mathf.RoundToInt(countUsedNext.researcherCount * costResearcher + GetSum(1, countUsedNext.researcherCount) * costIncreaseResearcher),
            Mathf.RoundToInt(countUsedNext.engineerCount * costEngineer + GetSum(1, countUsedNext.engineerCount) * costIncreaseEngineer),
            Mathf.RoundToInt(countUsedNext.expertCount * costExpert + GetSum(1, countUsedNext.expertCount) * costIncreaseExpert)
            );

        // Next..
        // eg 1 more Worker = whats the costs
        Structs.WorkerTypesInt diffNext = maintenanceNext - usedNext;
        // Blends the two totals: full price for workers in use plus 30 percent of the extra price
        // of idle ones. Example: used 104 and difference 53 give 104 + 15.9, which rounds to 120.
        Structs.WorkerTypesInt addDiffNext = new Structs.WorkerTypesInt(
            Mathf.RoundToInt((usedNext.workerCount + diffNext.workerCount * 0.3f)),
            Mathf.RoundToInt((usedNext.researcherCount + diffNext.researcherCount * 0.3f)),
            Mathf.RoundToInt((usedNext.engineerCount + diffNext.engineerCount * 0.3f)),
            Mathf.RoundToInt((usedNext.expertCount + diffNext.expertCount * 0.3f))
            );

        // Now..
        // How much is the costs right now?
        Structs.WorkerTypesInt now = GetMaintenanceCost();
        
        // Next - Now
        return addDiffNext - now;
    }

    /// <summary>
    /// Current maintenance broken down by worker type, using the same blend CalcMaintenance
    /// charges. GetNextWorkerMaintenanceCost subtracts this from its preview.
    /// </summary>
    public static Structs.WorkerTypesInt GetMaintenanceCost() {
        int costWorker = 10;
        int costResearcher = 200;
        int costEngineer = 150;
        int costExpert = 300;
        float costIncreaseWorker = 0.3f;
        float costIncreaseResearcher = 4.0f;
        float costIncreaseEngineer = 0.7f;
        float costIncreaseExpert = 2.0f;

        // Price of all workers per type. Example: 12 plain workers give 120 + 78 × 0.3 = 143.4,
        // which rounds to 143; a count of 0 gives 0 because GetSum(1, 0) is 0.
        Structs.WorkerTypesInt maintenance = new Structs.WorkerTypesInt(
            Mathf.RoundToInt(workerCount.workerCount * costWorker + GetSum(1, workerCount.workerCount) * costIncreaseWorker),
            Mathf.RoundToInt(workerCount.researcherCount * costResearcher + GetSum(1, workerCount.researcherCount) * costIncreaseResearcher),
            Mathf.RoundToInt(workerCount.engineerCount * costEngineer + GetSum(1, workerCount.engineerCount) * costIncreaseEngineer),
            Mathf.RoundToInt(workerCount.expertCount * costExpert + GetSum(1, workerCount.expertCount) * costIncreaseExpert)
            );

        // Same formula applied to workers in use; 8 in use gives 80 + 36 × 0.3 = 90.8, which
        // rounds to 91.
        Structs.WorkerTypesInt used = new Structs.WorkerTypesInt(
            Mathf.RoundToInt(workersUsed.workerCount * costWorker + GetSum(1, workersUsed.workerCount) * costIncreaseWorker),
            Mathf.RoundToInt(workersUsed.researcherCount * costResearcher + GetSum(1, workersUsed.researcherCount) * costIncreaseResearcher),
            Mathf.RoundToInt(workersUsed.engineerCount * costEngineer + GetSum(1, workersUsed.engineerCount) * costIncreaseEngineer),
            Mathf.RoundToInt(workersUsed.expertCount * costExpert + GetSum(1, workersUsed.expertCount) * costIncreaseExpert)
            );

        // Extra price of idle workers per type; in the example, 143 - 91 = 52.
        Structs.WorkerTypesInt diff = maintenance - used;
        // Idle workers add 30 percent of their extra price: 91 + 52 × 0.3 = 106.6, which rounds to
        // 107.
        Structs.WorkerTypesInt addDiff = new Structs.WorkerTypesInt(
            Mathf.RoundToInt((used.workerCount + diff.workerCount * 0.3f)),
            Mathf.RoundToInt((used.researcherCount + diff.researcherCount * 0.3f)),
            Mathf.RoundToInt((used.engineerCount + diff.engineerCount * 0.3f)),
            Mathf.RoundToInt((used.expertCount + diff.expertCount * 0.3f))
            );

        return addDiff;
    }

    /// <summary>
    /// Sets MaintenanceCosts from the current totals and workers in use, and passes a per-type
    /// breakdown to MaintenanceDebug. The charged figure is blended once over the summed totals,
    /// not summed from the per-type results.
    /// </summary>
    private static void CalcMaintenance() {
        int costWorker = 10;
        int costResearcher = 200;
        int costEngineer = 150;
        int costExpert = 300;
        float costIncreaseWorker = 0.3f;
        float costIncreaseResearcher = 4.0f;
        float costIncreaseEngineer = 0.7f;
        float costIncreaseExpert = 2.0f;
        // Full price for each type, with the triangular increase making each extra worker cost
        // more than the one before.
        int workerMaintenance = Mathf.RoundToInt(workerCount.workerCount * costWorker + GetSum(1, workerCount.workerCount) * costIncreaseWorker);
        int researcherMaintenance = Mathf.RoundToInt(workerCount.researcherCount * costResearcher + GetSum(1, workerCount.researcherCount) * costIncreaseResearcher);
        int engineerMaintenance = Mathf.RoundToInt(workerCount.engineerCount * costEngineer + GetSum(1, workerCount.engineerCount) * costIncreaseEngineer);
        int expertMaintenance = Mathf.RoundToInt(workerCount.expertCount * costExpert + GetSum(1, workerCount.expertCount) * costIncreaseExpert);

        // The same prices for workers in use only.
        int workerUsedMaintenance = Mathf.RoundToInt(workersUsed.workerCount * costWorker + GetSum(1, workersUsed.workerCount) * costIncreaseWorker);
        int researcherUsedMaintenance = Mathf.RoundToInt(workersUsed.researcherCount * costResearcher + GetSum(1, workersUsed.researcherCount) * costIncreaseResearcher);
        int engineerUsedMaintenance = Mathf.RoundToInt(workersUsed.engineerCount * costEngineer + GetSum(1, workersUsed.engineerCount) * costIncreaseEngineer);
        int expertUsedMaintenance = Mathf.RoundToInt(workersUsed.expertCount * costExpert + GetSum(1, workersUsed.expertCount) * costIncreaseExpert);

        // The totals add up the already rounded per-type prices.
        int totalMaintenance = workerMaintenance + researcherMaintenance + engineerMaintenance + expertMaintenance;
        int totalUsedMaintenance = workerUsedMaintenance + researcherUsedMaintenance + engineerUsedMaintenance + expertUsedMaintenance;
        // Extra price of idle workers across all types.
        int diff = totalMaintenance - totalUsedMaintenance;

        // Calc the diff
        Structs.WorkerTypesInt maintenance = new Structs.WorkerTypesInt(
            Mathf.RoundToInt(workerCount.workerCount * costWorker + GetSum(1, workerCount.workerCount) * costIncreaseWorker),
            Mathf.RoundToInt(workerCount.researcherCount * costResearcher + GetSum(1, workerCount.researcherCount) * costIncreaseResearcher),
            Mathf.RoundToInt(workerCount.engineerCount * costEngineer + GetSum(1, workerCount.engineerCount) * costIncreaseEngineer),
            Mathf.RoundToInt(workerCount.expertCount * costExpert + GetSum(1, workerCount.expertCount) * costIncreaseExpert)
            );

        Structs.WorkerTypesInt used = new Structs.WorkerTypesInt(
            Mathf.RoundToInt(workersUsed.workerCount * costWorker + GetSum(1, workersUsed.workerCount) * costIncreaseWorker),
            Mathf.RoundToInt(workersUsed.researcherCount * costResearcher + GetSum(1, workersUsed.researcherCount) * costIncreaseResearcher),
            Mathf.RoundToInt(workersUsed.engineerCount * costEngineer + GetSum(1, workersUsed.engineerCount) * costIncreaseEngineer),
            Mathf.RoundToInt(workersUsed.expertCount * costExpert + GetSum(1, workersUsed.expertCount) * costIncreaseExpert)
            );

        Structs.WorkerTypesInt diff2 = maintenance - used;
        // Per-type breakdown built the same way as GetMaintenanceCost and used only for the debug
        // display. Adding its four fields can differ by a unit or so from MaintenanceCosts,
        // because it rounds per type.
        Structs.WorkerTypesInt addDiff = new Structs.WorkerTypesInt(
            Mathf.RoundToInt((used.workerCount + diff2.workerCount * 0.3f)),
            Mathf.RoundToInt((used.researcherCount + diff2.researcherCount * 0.3f)),
            Mathf.RoundToInt((used.engineerCount + diff2.engineerCount * 0.3f)),
            Mathf.RoundToInt((used.expertCount + diff2.expertCount * 0.3f))
            );

        MaintenanceDebug.Setup(addDiff, used, maintenance);
        // The charged figure: in-use price plus 30 percent of the idle extra, rounded once. With
        // only plain workers, 12 total and 8 used, this gives 91 + 52 × 0.3 = 106.6, which rounds
        // to 107.
        MaintenanceCosts = Mathf.RoundToInt(totalUsedMaintenance + diff * 0.3f);
    }

    /// <summary>
    /// Weights each worker type (2, 5, 20, 50), then adds research and building levels. Example: 30
    /// plain workers and 4 researchers give 60 + 20 = 80 before those additions. It announces
    /// Level_Updated after every recompute.
    /// </summary>
    private static void CalcLevel() {
        Level = 0;
        Level += workerCount.workerCount * 2;
        Level += workerCount.researcherCount * 5;
        Level += workerCount.engineerCount * 20;
        Level += workerCount.expertCount * 50;

        Level += Research.CalcLevel();

        Level += Building.CalcLevel();

        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Level_Updated);
    }

    private static void CalcWorkersUsed() {
        // Adds building and route usage together, so a worker on a route counts as used just like
        // one placed in a building.
        workersUsed = Building.GetAllWorkersUsed();

        workersUsed += WorkerRoute.GetAllWorkersUsed();
    }

    /// <summary>
    /// Inclusive sum from min to max, used as the triangular number for n workers: GetSum(1, 4) =
    /// 10. When max is below min the loop does not run and 0 comes back, which covers a count of
    /// zero.
    /// </summary>
    private static int GetSum(int min, int max) {
        int result = 0;
        for (int i = min; i <= max; i++) {
            result += i;
        }

        return result;
    }

    /// <summary>
    /// Reads totals from the houses, adds ten plain workers, and fires one-way milestones. The
    /// timeline thresholds compare with "greater than", so 251 workers triggers Workers250 but 250
    /// does not.
    /// </summary>
    private static void CalcWorkerCount() {
        workerCount = Building_House.GetAllWorkerCount();
        // Ten plain workers exist without any house. RefreshWorkerCountMax adds the same ten so
        // the count and the cap stay comparable.
        workerCount.workerCount += 10;

        if (workerCount.workerCount > 250) {
            GameTimeline.Trigger("Workers250");
        }

        if (workerCount.researcherCount > 50) {
            GameTimeline.Trigger("Researchers50");
        }
        if (workerCount.engineerCount > 50) {
            GameTimeline.Trigger("Engineers50");
        }
        if (workerCount.expertCount > 20) {
            GameTimeline.Trigger("Experts20");
        }

        // The ten base workers count toward this achievement, and it is only attempted while the
        // Assistant is off.
        if (workerCount.workerCount >= 100 && !Assistant.IsEnabled()) {
            Steamworks_Stats.TryAchievement("hire100Workers");
        }
    }

    private static void RefreshWorkerCountMax() {
        workerCountMax = Building_House.GetAllWorkerMax();
        // Mirrors the ten base workers added in CalcWorkerCount.
        workerCountMax.workerCount += 10;
    }

    public static void SupplyDrop() {
        Window_SupplyDrop.Show();
    }

    /// <summary>
    /// Refreshes ground, edge, building-area and fertility visuals before redrawing buildings and
    /// roads. RefreshMap alone redraws only the latter.
    /// </summary>
    public static void RefreshMap_Full() {
        Tile_Ground_Manager.Refresh();
        Tile_EdgeLine_Manager.Refresh();
        Tile_EdgeSquare_Manager.Refresh();
        Overlay_Building_Area_Manager.Refresh();

        Fertility_Visual_Manager.Refresh();

        RefreshMap();
    }

    /// <summary>
    /// Lightweight redraw used by the editor rotate buttons and by RefreshMap_Full; it just runs
    /// PrintMap.
    /// </summary>
    public static void RefreshMap() {
        PrintMap();
    }

    // Map
    private static void PrintMap_Editor() {
        foreach (Transform mapSprite in mapSprites) {
            UnityEngine.Object.Destroy(mapSprite.gameObject);
        }
        mapSprites.Clear();
        // Editor sprites register no per-tick refreshers, and clearing here stops closures from
        // the previous view touching destroyed objects.
        updateWorldGoods = null;


        // Main
        Vector3 worldPos = new Vector3(MapManager.GetOrigin(0).x * 10, MapManager.GetOrigin(0).y * 10);

        // Scenario positions are in tiles; TimesTen converts them to world units (10 per tile) and
        // adds island 0's origin, which is scaled the same way.
        Transform pfMain = UnityEngine.Object.Instantiate(GameHandler.instance.pfEditor_Main, worldPos + Scenario_Info.sMapBuildings.mainPos.TimesTen(), Quaternion.identity);
        // The move button switches the editor mouse into moving this named building; the drop
        // itself is handled by GameHandler.
        pfMain.Find("MoveBtn").GetComponent<Button_Sprite>().ClickFunc = () => {
            if (UICanvas.IsPointerOverGameObject()) {
                return;
            }
            GameHandler.SetEditorMouseMode(GameHandler.EditorMouseMode.MoveMainBuildings, "Main");
        };
        mapSprites.Add(pfMain);
        
        // Construction
        Transform pfConstruction = UnityEngine.Object.Instantiate(GameHandler.instance.pfEditor_Construction, worldPos + Scenario_Info.sMapBuildings.constructionPos.TimesTen(), Quaternion.identity);
        pfConstruction.Find("MoveBtn").GetComponent<Button_Sprite>().ClickFunc = () => {
            if (UICanvas.IsPointerOverGameObject()) {
                return;
            }
            GameHandler.SetEditorMouseMode(GameHandler.EditorMouseMode.MoveMainBuildings, "Construction");
        };
        // Clicking the body first offers the click to TryOnEditor_BuildingClick. Only when that
        // returns false does the goods editor open.
        pfConstruction.Find("Sprite").GetComponent<Button_Sprite>().ClickFunc = () => {
            if (UICanvas.IsPointerOverGameObject()) {
                return;
            }
            if (GameHandler.TryOnEditor_BuildingClick("Construction", null)) {
                return;
            }

            Editor_ConstructionGoods.Show();
        };
        mapSprites.Add(pfConstruction);

        // Delivery
        Transform pfDelivery = UnityEngine.Object.Instantiate(GameHandler.instance.pfEditor_Delivery, worldPos + Scenario_Info.sMapBuildings.deliveryPos.TimesTen(), Quaternion.identity);
        pfDelivery.Find("MoveBtn").GetComponent<Button_Sprite>().ClickFunc = () => {
            if (UICanvas.IsPointerOverGameObject()) {
                return;
            }
            GameHandler.SetEditorMouseMode(GameHandler.EditorMouseMode.MoveMainBuildings, "Delivery");
        };
        pfDelivery.Find("Sprite").GetComponent<Button_Sprite>().ClickFunc = () => {
            if (UICanvas.IsPointerOverGameObject()) {
                return;
            }
            if (GameHandler.TryOnEditor_BuildingClick("DeliveryStorage", null)) {
                return;
            }

            // Opens the goods editor on the scenario's delivery-storage goods list.
            Editor_BuildingGoods.Show(Scenario_Info.sMapBuildings.deliveryStorageGoods);
        };
        mapSprites.Add(pfDelivery);

        List<MapManager.MapSingle> fullMap = MapManager.GetMap();

        // mapSingle is declared inside the loop body, so each handler below captures its own
        // island rather than the last one.
        for (int i = 0; i < fullMap.Count; i++) {
            MapManager.MapSingle mapSingle = fullMap[i];

            // Move Button
            Transform pfIslandMoveBtn = GameHandler.instance.pfEditor_IslandMoveBtn;
            // The move handle sits one tile left of and below the island origin (-10, -10 world
            // units).
            pfDelivery = UnityEngine.Object.Instantiate(pfIslandMoveBtn, mapSingle.GetOrigin().TimesTen() - new Vector3(10, 10), Quaternion.identity);
            pfDelivery.Find("Button").GetComponent<Button_Sprite>().ClickFunc = () => {
                if (UICanvas.IsPointerOverGameObject()) {
                    return;
                }
                GameHandler.SetEditorMouseMode(GameHandler.EditorMouseMode.ModifyMapSingleOrigin, mapSingle);
            };
            mapSprites.Add(pfDelivery);

            Transform pfIslandScaleBtn = GameHandler.instance.pfEditor_IslandScaleBtn;
            // The resize handle sits at the island's far corner, origin plus width and height in
            // world units.
            pfDelivery = UnityEngine.Object.Instantiate(pfIslandScaleBtn, (mapSingle.GetOrigin().TimesTen() + new Vector3(mapSingle.width * 10, mapSingle.height * 10)) + new Vector3(0,0), Quaternion.identity);
            pfDelivery.Find("Button").GetComponent<Button_Sprite>().ClickFunc = () => {
                if (UICanvas.IsPointerOverGameObject()) {
                    return;
                }
                GameHandler.SetEditorMouseMode(GameHandler.EditorMouseMode.ModifyMapSingleSize, mapSingle);
            };
            mapSprites.Add(pfDelivery);

            // Port
            MapManager.MapSingle.PortInfo portInfo = mapSingle.portInfo;
            Transform pfPort = GameHandler.instance.pfEditor_Port;
            // The port is placed relative to its island's origin, both converted from tiles to
            // world units.
            pfDelivery = UnityEngine.Object.Instantiate(pfPort, mapSingle.GetOrigin().TimesTen() + portInfo.GetPos().TimesTen(), Quaternion.identity);
            pfDelivery.Find("MoveBtn").GetComponent<Button_Sprite>().ClickFunc = () => {
                if (UICanvas.IsPointerOverGameObject()) {
                    return;
                }
                GameHandler.SetEditorMouseMode(GameHandler.EditorMouseMode.MovePort, mapSingle);
            };
            // Like the other editor bodies, the port offers the click to TryOnEditor_BuildingClick
            // first, passing the island id so it knows which port was hit.
            pfDelivery.Find("Sprite").GetComponent<Button_Sprite>().ClickFunc = () => {
                if (UICanvas.IsPointerOverGameObject()) {
                    return;
                }
                if (GameHandler.TryOnEditor_BuildingClick("Port", mapSingle.islandIdString)) {
                    return;
                }

                Editor_BuildingGoods.Show(portInfo.goods);
            };

            // Layout Button
            pfDelivery.Find("RotateBtn").GetComponent<Button_Sprite>().ClickFunc = () => {
                if (UICanvas.IsPointerOverGameObject()) {
                    return;
                }
                // Rotate
                switch (portInfo.layout) {
                    // Each click turns the layout one step Left → Up → Right → Down → Left. The
                    // map is then redrawn so the new angle is applied.
                    case Building.Layout.Left:
                        portInfo.layout = Building.Layout.Up;
                        break;
                    case Building.Layout.Right:
                        portInfo.layout = Building.Layout.Down;
                        break;
                    case Building.Layout.Up:
                        portInfo.layout = Building.Layout.Right;
                        break;
                    case Building.Layout.Down:
                        portInfo.layout = Building.Layout.Left;
                        break;
                }

                RefreshMap();
            };

            // Layout
            float rotationLayout = 0;
            // Layout to angle: Down 0°, Right +90°, Up 180°, Left -90°.
            switch (portInfo.layout) {
                case Building.Layout.Left:  rotationLayout = -90; break;
                case Building.Layout.Right: rotationLayout = +90; break;
                case Building.Layout.Up:    rotationLayout = 180; break;
                case Building.Layout.Down:  rotationLayout = 0; break;
            }

            pfDelivery.Find("Rotation").localEulerAngles = new Vector3(0, 0, rotationLayout);
            // The ship child is rotated back by the same angle, so it keeps its orientation while
            // the port around it turns.
            pfDelivery.Find("Rotation").Find("Ship").localEulerAngles = new Vector3(0, 0, -rotationLayout);
            mapSprites.Add(pfDelivery);

            // Map Border
            // Island Lines
            Transform pfEditor_MapBorder_H = GameHandler.instance.pfEditor_MapBorder_H;
            // Tiles are drawn centred on multiples of 10, so the -5 offset puts each border line
            // on the cell edge. This bottom line is stretched across the island's width.
            pfDelivery = UnityEngine.Object.Instantiate(pfEditor_MapBorder_H, mapSingle.GetOrigin().TimesTen() + new Vector3(-5, -5), Quaternion.identity);
            pfDelivery.localScale = new Vector3(mapSingle.width, 1);
            mapSprites.Add(pfDelivery);

            Transform pfEditor_MapBorder_V = GameHandler.instance.pfEditor_MapBorder_V;
            // Left border, stretched up the island's height from the same corner.
            pfDelivery = UnityEngine.Object.Instantiate(pfEditor_MapBorder_V, mapSingle.GetOrigin().TimesTen() + new Vector3(-5, -5), Quaternion.identity);
            pfDelivery.localScale = new Vector3(1, mapSingle.height);
            mapSprites.Add(pfDelivery);

            // Top border, moved up by the island height in tiles before conversion.
            pfDelivery = UnityEngine.Object.Instantiate(pfEditor_MapBorder_H, (mapSingle.GetOrigin() + new Pathfinding.Pos(0, mapSingle.height)).TimesTen() + new Vector3(-5, -5), Quaternion.identity);
            pfDelivery.localScale = new Vector3(mapSingle.width, 1);
            mapSprites.Add(pfDelivery);

            // Right border, moved right by the island width.
            pfDelivery = UnityEngine.Object.Instantiate(pfEditor_MapBorder_V, (mapSingle.GetOrigin() + new Pathfinding.Pos(mapSingle.width, 0)).TimesTen() + new Vector3(-5, -5), Quaternion.identity);
            pfDelivery.localScale = new Vector3(1, mapSingle.height);
            mapSprites.Add(pfDelivery);

        }

        // Storages / Labs / Housing Pre Buildings
        List<Scenario_Info.S_MapBuildings.ExtraBuilding> list = Scenario_Info.sMapBuildings.extraBuildingList;
        pfDelivery = null;
        for (int i = 0; i < list.Count; i++) {
            Scenario_Info.S_MapBuildings.ExtraBuilding extraBuilding = list[i];
            // Reset every iteration, so a type that creates no sprite (such as a crafter whose
            // recipe is not found) is not mistaken for the previous iteration's instance by the
            // null check after the switch.
            pfDelivery = null;

            // Check if island exists!
            if (!MapManager.ExistsMapSingleFromIdString(extraBuilding.islandIdString)) {
                // Doesnt exist!
                continue;
            }

            // Extra buildings on islands that no longer exist have already been skipped. Each case
            // places the prefab for its type at the island origin plus the building's tile
            // position, both scaled by ten.
            switch (extraBuilding.type) {
                case Building.Type.Storage:
                    pfDelivery = UnityEngine.Object.Instantiate(GameHandler.instance.pfEditor_Storage, MapManager.GetOrigin(extraBuilding.islandIdString).TimesTen() + extraBuilding.pos.TimesTen(), Quaternion.identity);
                    pfDelivery.Find("Sprite").GetComponent<Button_Sprite>().ClickFunc = () => {
                        if (UICanvas.IsPointerOverGameObject()) {
                            return;
                        }
                        // Storage bodies open the goods editor for their own goods list when
                        // TryOnEditor_BuildingClick does not claim the click.
                        if (GameHandler.TryOnEditor_BuildingClick("ExtraBuilding", extraBuilding.id)) {
                            return;
                        }

                        Editor_BuildingGoods.Show(extraBuilding.goods);
                    };
                    break;
                case Building.Type.Lab:
                    pfDelivery = UnityEngine.Object.Instantiate(GameHandler.instance.pfEditor_Lab, MapManager.GetOrigin(extraBuilding.islandIdString).TimesTen() + extraBuilding.pos.TimesTen(), Quaternion.identity);
                    pfDelivery.Find("Sprite").GetComponent<Button_Sprite>().ClickFunc = () => {
                        if (UICanvas.IsPointerOverGameObject()) {
                            return;
                        }
                        // Lab bodies only offer the click to TryOnEditor_BuildingClick; nothing
                        // else opens.
                        if (GameHandler.TryOnEditor_BuildingClick("ExtraBuilding", extraBuilding.id)) {
                            return;
                        }
                    };
                    break;
                case Building.Type.WasteDisposal:
                    pfDelivery = UnityEngine.Object.Instantiate(GameHandler.instance.pfEditor_WasteDisposal, MapManager.GetOrigin(extraBuilding.islandIdString).TimesTen() + extraBuilding.pos.TimesTen(), Quaternion.identity);
                    pfDelivery.Find("Sprite").GetComponent<Button_Sprite>().ClickFunc = () => {
                        if (UICanvas.IsPointerOverGameObject()) {
                            return;
                        }
                        if (GameHandler.TryOnEditor_BuildingClick("ExtraBuilding", extraBuilding.id)) {
                            return;
                        }
                    };
                    break;
                case Building.Type.Marketplace:
                    // Marketplaces have two prefabs: Up and Down layouts use the UD variant, Left
                    // and Right use the LR variant.
                    if (extraBuilding.layout == Building.Layout.Up || extraBuilding.layout == Building.Layout.Down) {
                        pfDelivery = UnityEngine.Object.Instantiate(GameHandler.instance.pfEditor_Marketplace_UD, MapManager.GetOrigin(extraBuilding.islandIdString).TimesTen() + extraBuilding.pos.TimesTen(), Quaternion.identity);
                    }
                    else {
                        pfDelivery = UnityEngine.Object.Instantiate(GameHandler.instance.pfEditor_Marketplace_LR, MapManager.GetOrigin(extraBuilding.islandIdString).TimesTen() + extraBuilding.pos.TimesTen(), Quaternion.identity);
                    }
                    pfDelivery.Find("Sprite").GetComponent<Button_Sprite>().ClickFunc = () => {
                        if (UICanvas.IsPointerOverGameObject()) {
                            return;
                        }
                        if (GameHandler.TryOnEditor_BuildingClick("ExtraBuilding", extraBuilding.id)) {
                            return;
                        }
                    };
                    pfDelivery.Find("RotateBtn").GetComponent<Button_Sprite>().ClickFunc = () => {
                        if (UICanvas.IsPointerOverGameObject()) {
                            return;
                        }
                        // Rotate
                        switch (extraBuilding.layout) {
                            case Building.Layout.Left:
                                extraBuilding.layout = Building.Layout.Up;
                                break;
                            case Building.Layout.Right:
                                extraBuilding.layout = Building.Layout.Down;
                                break;
                            case Building.Layout.Up:
                                extraBuilding.layout = Building.Layout.Right;
                                break;
                            case Building.Layout.Down:
                                extraBuilding.layout = Building.Layout.Left;
                                break;
                        }

                        RefreshMap();
                    };
                    break;
                case Building.Type.House:
                    // House prefab chosen by worker type.
                    switch (extraBuilding.houseType) {
                        case Building_House.Type.Worker:
                            pfDelivery = UnityEngine.Object.Instantiate(GameHandler.instance.pfEditor_HouseWorker, MapManager.GetOrigin(extraBuilding.islandIdString).TimesTen() + extraBuilding.pos.TimesTen(), Quaternion.identity);
                            break;
                        case Building_House.Type.Researcher:
                            pfDelivery = UnityEngine.Object.Instantiate(GameHandler.instance.pfEditor_HouseResearcher, MapManager.GetOrigin(extraBuilding.islandIdString).TimesTen() + extraBuilding.pos.TimesTen(), Quaternion.identity);
                            break;
                        case Building_House.Type.Engineer:
                            pfDelivery = UnityEngine.Object.Instantiate(GameHandler.instance.pfEditor_HouseEngineer, MapManager.GetOrigin(extraBuilding.islandIdString).TimesTen() + extraBuilding.pos.TimesTen(), Quaternion.identity);
                            break;
                        case Building_House.Type.Expert:
                            pfDelivery = UnityEngine.Object.Instantiate(GameHandler.instance.pfEditor_HouseExpert, MapManager.GetOrigin(extraBuilding.islandIdString).TimesTen() + extraBuilding.pos.TimesTen(), Quaternion.identity);
                            break;
                    }
                    // Like the lab, the house body only reports the click through
                    // TryOnEditor_BuildingClick.
                    pfDelivery.Find("Sprite").GetComponent<Button_Sprite>().ClickFunc = () => {
                        if (UICanvas.IsPointerOverGameObject()) {
                            return;
                        }
                        if (GameHandler.TryOnEditor_BuildingClick("ExtraBuilding", extraBuilding.id)) {
                            return;
                        }
                    };
                    pfDelivery.Find("RotateBtn").GetComponent<Button_Sprite>().ClickFunc = () => {
                        if (UICanvas.IsPointerOverGameObject()) {
                            return;
                        }
                        // Rotate
                        switch (extraBuilding.layout) {
                            case Building.Layout.Left:
                                extraBuilding.layout = Building.Layout.Up;
                                break;
                            case Building.Layout.Right:
                                extraBuilding.layout = Building.Layout.Down;
                                break;
                            case Building.Layout.Up:
                                extraBuilding.layout = Building.Layout.Right;
                                break;
                            case Building.Layout.Down:
                                extraBuilding.layout = Building.Layout.Left;
                                break;
                        }

                        RefreshMap();
                    };

                    // Rotation
                    float rotationLayout2 = 0;
                    // Same layout-to-angle table as the port, applied to the house's Rotation
                    // child.
                    switch (extraBuilding.layout) {
                        case Building.Layout.Left:  rotationLayout2 = -90; break;
                        case Building.Layout.Right: rotationLayout2 = +90; break;
                        case Building.Layout.Up:    rotationLayout2 = 180; break;
                        case Building.Layout.Down:  rotationLayout2 = 0; break;
                    }
                    pfDelivery.Find("Rotation").localEulerAngles = new Vector3(0, 0, rotationLayout2);
                    break;
                case Building.Type.Crafter:
                    // Get Sprite
                    Crafting.Recipe recipe = Crafting.GetRecipe(extraBuilding.recipeName);
                    // Without a matching recipe no sprite is created, and the null check below
                    // leaves this building out of the editor view.
                    if (recipe != null) {
                        // Harvester recipes use the Crafter2 prefab and all other recipes use
                        // Crafter3. The recipe icon is then placed on it.
                        if (recipe.IsHarvester()) {
                            pfDelivery = UnityEngine.Object.Instantiate(GameHandler.instance.pfEditor_Crafter2, MapManager.GetOrigin(extraBuilding.islandIdString).TimesTen() + extraBuilding.pos.TimesTen(), Quaternion.identity);
                        }
                        else {
                            pfDelivery = UnityEngine.Object.Instantiate(GameHandler.instance.pfEditor_Crafter3, MapManager.GetOrigin(extraBuilding.islandIdString).TimesTen() + extraBuilding.pos.TimesTen(), Quaternion.identity);
                        }

                        pfDelivery.Find("Recipe").GetComponent<SpriteRenderer>().sprite = SpriteHolder.GetSprite(recipe.spriteName);
                        pfDelivery.Find("Sprite").GetComponent<Button_Sprite>().ClickFunc = () => {
                            if (UICanvas.IsPointerOverGameObject()) {
                                return;
                            }
                            if (GameHandler.TryOnEditor_BuildingClick("ExtraBuilding", extraBuilding.id)) {
                                return;
                            }
                        };
                        pfDelivery.Find("RotateBtn").GetComponent<Button_Sprite>().ClickFunc = () => {
                            if (UICanvas.IsPointerOverGameObject()) {
                                return;
                            }
                            // Rotate
                            switch (extraBuilding.layout) {
                                case Building.Layout.Left:
                                    extraBuilding.layout = Building.Layout.Up;
                                    break;
                                case Building.Layout.Right:
                                    extraBuilding.layout = Building.Layout.Down;
                                    break;
                                case Building.Layout.Up:
                                    extraBuilding.layout = Building.Layout.Right;
                                    break;
                                case Building.Layout.Down:
                                    extraBuilding.layout = Building.Layout.Left;
                                    break;
                            }

                            RefreshMap();
                        };

                        float rotationLayout3 = 0;
                        switch (extraBuilding.layout) {
                            case Building.Layout.Left: rotationLayout3 = -90; break;
                            case Building.Layout.Right: rotationLayout3 = +90; break;
                            case Building.Layout.Up: rotationLayout3 = 180; break;
                            case Building.Layout.Down: rotationLayout3 = 0; break;
                        }
                        // Only the Rotation child turns, so the recipe icon and buttons keep their
                        // orientation.
                        pfDelivery.Find("Rotation").localEulerAngles = new Vector3(0, 0, rotationLayout3);
                    }
                    break;
            }

            // Every created extra building gets a move button tied to itself and is tracked in
            // mapSprites, so the next redraw destroys it.
            if (pfDelivery != null) {
                pfDelivery.Find("MoveBtn").GetComponent<Button_Sprite>().ClickFunc = () => {
                    if (UICanvas.IsPointerOverGameObject()) {
                        return;
                    }
                    GameHandler.SetEditorMouseMode(GameHandler.EditorMouseMode.MoveExtraBuilding, extraBuilding);
                };
                mapSprites.Add(pfDelivery);
            }
        }

        // Roads
        foreach (MapManager.MapSingle mapSingle in MapManager.GetMap()) {
            // One road sprite for each true cell of the island's road grid. The grid is indexed
            // [x, y] from the island origin.
            bool[,] roadMap = mapSingle.roadMap;

            for (int x = 0; x < roadMap.GetLength(0); x++) {
                for (int y = 0; y < roadMap.GetLength(1); y++) {
                    if (roadMap[x, y]) {
                        pfDelivery = UnityEngine.Object.Instantiate(GameHandler.instance.pfEditor_Road, mapSingle.GetOrigin().TimesTen() + new Vector3(x * 10, y * 10), Quaternion.identity);
                        mapSprites.Add(pfDelivery);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Game view. It destroys the previous sprites, adds colonize buttons for free islands, then
    /// draws every building with its entrances, counters and status icons, registering each live
    /// visual in updateWorldGoods. In editor mode it hands over to PrintMap_Editor.
    /// </summary>
    private static void PrintMap() {
        if (GameHandler.isInEditorMode) {
            PrintMap_Editor();
            return;
        }

        foreach (Transform mapSprite in mapSprites) {
            UnityEngine.Object.Destroy(mapSprite.gameObject);
        }
        // Old refreshers hold references to the sprites just destroyed; clearing the delegate on
        // the next line keeps them from running against destroyed objects.
        mapSprites.Clear();

        // Malfunction-Prevention
        updateWorldGoods = null;

        // Add Colonize Buttons
        for (int i = 0; i < MapManager.GetIslandCount(); i++) {
            // Only islands not yet colonized get a colonize button, placed at the island centre.
            if (!MapManager.IsIslandColonized(i)) {
                Transform pfColonizeBtn = UnityEngine.Object.Instantiate(Resource_Loader.Load("pfColonizeBtn", null), MapManager.GetCenterPos(i), Quaternion.identity);
                // Copies the loop index because all closures share the single for-loop variable.
                // Capturing i directly would make every button act on the final value.
                int tmpI = i;

                // With the Assistant on, colonizing also needs its permission. Tokens are spent
                // first; when that fails nothing changes and the click ends after the scenario
                // check below.
                pfColonizeBtn.Find("Sprite").GetComponent<Button_Sprite>().ClickFunc = () => {
                    // Colonize
                    if (!Assistant.IsEnabled() || (Assistant.IsEnabled() && Assistant.CanColonizeIsland())) {
                        // GetColonyCount is read before Colonize, so a value of 1 means this click
                        // is adding the second colony. That is when the first trading ship is
                        // spawned at the first port in the list.
                        if (Building_Main.TrySpendTokens(MapManager.GetColonizeCost(tmpI))) {
                            // Has enough Tokens
                            if (MapManager.GetColonyCount() == 1) {
                                // First Ship to arrive
                                ShipTrading.Spawn(Building_Port.instanceList[0]);
                            }

                            Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.ColonyCount, 1);

                            GameTimeline.IslandColonized(tmpI);

                            // Colonize runs after the stats and timeline calls but before the
                            // scenario and Assistant triggers, so those last two see the island as
                            // colonized.
                            MapManager.Colonize(tmpI);

                            Scenario_Event.Trigger(Scenario_Event.TriggerType.Colonize_Island, tmpI);

                            Assistant.Trigger(Assistant.TriggerType.Colonize);
                        }
                        else {
                            // Dont have enough Tokens
                        }

                        // Runs after every permitted click, even when tokens were short. In the
                        // named scenario it grants the achievement once no island is left
                        // uncolonized.
                        if (Scenario.name == "dBestEmployer") {
                            // Check if all Islands where colonized
                            // Achievment
                            bool colonizedAllIslands = true;
                            for (int j = 0; j < MapManager.GetIslandCount(); j++) {
                                if (!MapManager.IsIslandColonized(j)) {
                                    colonizedAllIslands = false;
                                }
                            }

                            if (colonizedAllIslands) {
                                Steamworks_Stats.TryAchievement("colonizeAllIslandsBestEmployer");
                            }
                        }
                    }
                };
                // Hovering shows the colonize cost in the left bar and in a tooltip; moving out
                // hides both.
                pfColonizeBtn.Find("Sprite").GetComponent<Button_Sprite>().MouseOverOnceFunc = () => {
                    // Show Missing Resources
                        LeftCostBar.Show(MapManager.GetColonizeCost(tmpI));

                        // Price-Popup
                        Tooltip_Cost.ShowTip(MapManager.GetColonizeCost(tmpI));
                        
                };
                pfColonizeBtn.Find("Sprite").GetComponent<Button_Sprite>().MouseOutOnceFunc = () => {
                    // Show Missing Resources
                    LeftCostBar.Hide();

                    // Price-Popup
                    Tooltip_Cost.HideTip();
                };
                // Makes a click also run the mouse-out handler, so the cost bar and tooltip close
                // when the button is pressed.
                pfColonizeBtn.Find("Sprite").GetComponent<Button_Sprite>().triggerMouseOutFuncOnClick = true;

                // Moves the label into the Units layer at order 10 so it draws above the island
                // sprites.
                pfColonizeBtn.Find("Text").GetComponent<MeshRenderer>().sortingLayerName = "Units";
                pfColonizeBtn.Find("Text").GetComponent<MeshRenderer>().sortingOrder = 10;

                mapSprites.Add(pfColonizeBtn);
            }
        }

        // Ground
        Tile_Ground_Manager.RefreshTiles();

        // Each case builds that building's sprite, sizes its collider to the footprint (tiles ×
        // 10), wires a click and registers refreshers. Some cases also add entrances, goods
        // counters and missing-road markers.
        foreach (Building building in Building.instanceList) {
            switch (building.type) {
                case Building.Type.Storage:
                    // Main Sprite
                    Vector3 worldPos = building.GetCenterWorldPosition();
                    Transform pfStorage = UnityEngine.Object.Instantiate(GameHandler.instance.pfStorage, worldPos, Quaternion.identity);
                    // Sizing the collider from the footprint makes the whole area clickable
                    // whatever the prefab's default size.
                    pfStorage.GetComponent<BoxCollider2D>().size = new Vector3(building.GetWidth() * 10, building.GetHeight() * 10, 1);
                    mapSprites.Add(pfStorage);

                    Building_Storage storage = (Building_Storage)building;

                    pfStorage.GetComponent<Overlay_Storage>().SetBuilding(storage);

                    // Clicks are ignored over UI and while a build mode is active. Otherwise
                    // SelectBuilding, if set, takes the building; if not, the storage window
                    // opens.
                    pfStorage.GetComponent<Button_Sprite>().ClickFunc = () => {
                        // Show Storage
                        if (UICanvas.IsPointerOverGameObject()) {
                            return;
                        }
                        if (!GameHandler.IsBuildModeIdle()) {
                            return;
                        }
                        if (SelectBuilding != null) {
                            SelectBuilding(storage);
                        } else {
                            Window_Storage.Show(storage);
                        }
                    };

                    // A storage under construction keeps its construction sprite until a tick sees
                    // construction finished. A finished one has that sprite removed at once.
                    if (storage.IsUnderConstruction()) {
                        // Under-Construction
                        GameObject inConstructionSprite = pfStorage.Find("InConstruction").gameObject;

                        // Declared as null first so the lambda can refer to itself and unsubscribe
                        // from inside its own body.
                        MyUtils.DelVoid handleUnderConstruction = null;
                        handleUnderConstruction = () => {
                            // Is under construction
                            if (!storage.IsUnderConstruction()) {
                                // Construction is complete
                                UnityEngine.Object.Destroy(inConstructionSprite);

                                // Stop-Check
                                updateWorldGoods -= handleUnderConstruction;
                            }
                        };
                        // The refresher removes itself once the construction sprite is gone, so
                        // finished buildings cost nothing per tick.
                        updateWorldGoods += handleUnderConstruction;
                    } else {
                        // Delete Under-Construction-Sprite
                        UnityEngine.Object.Destroy(pfStorage.Find("InConstruction").gameObject);
                    }

                    // Free Maintenancke -> Different Sprite
                    if (storage.freeMaintenance) {
                        // Storages with free maintenance use the delivery-storage artwork, and
                        // their entrances below are swapped the same way.
                        pfStorage.GetComponent<SpriteRenderer>().sprite = SpriteHolder.i.deliveryStorage;
                    }

                    // Upgrade Sprite
                    Transform upgradeTrans = pfStorage.Find("Upgrade");
                    // Tier 0 hides the upgrade overlay. Tiers 1, 2 and 3 show upgradeVisual2, 3
                    // and 4. Any higher tier keeps the overlay visible with whatever sprite it
                    // already had.
                    updateWorldGoods += () => {
                        if (storage.tier == 0) {
                            // No Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(false);
                        }
                        else {
                            // Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(true);

                            SpriteRenderer upgradeSprite = upgradeTrans.GetComponent<SpriteRenderer>();
                            switch (storage.tier) {
                                case 1:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual2;
                                    break;
                                case 2:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual3;
                                    break;
                                case 3:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual4;
                                    break;
                            }
                        }
                    };

                    // Entrance
                    List<SpecialPosition> specialPositionList = building.GetSpecialPositionsUsed();
                    // Only entrances in use get sprites. The default case covers Left and any
                    // other direction, each direction with its own hand-tuned offset from the
                    // entrance tile.
                    foreach (SpecialPosition specialPosition in specialPositionList) {
                        // Add Sprites to special Position
                        worldPos = specialPosition.GetWorldVector();

                        switch (specialPosition.dir) {
                            default:
                                pfStorage = UnityEngine.Object.Instantiate(GameHandler.instance.pfEntrance_Storage_L, worldPos + new Vector3(-6.77f, 0), Quaternion.identity);
                                if (storage.freeMaintenance) {
                                    pfStorage.GetComponent<SpriteRenderer>().sprite = SpriteHolder.i.deliveryStorageEntrance_L;
                                }
                                break;
                            case SpecialPosition.Dir.Right:
                                pfStorage = UnityEngine.Object.Instantiate(GameHandler.instance.pfEntrance_Storage_R, worldPos + new Vector3(+6.57f, 0), Quaternion.identity);
                                if (storage.freeMaintenance) {
                                    pfStorage.GetComponent<SpriteRenderer>().sprite = SpriteHolder.i.deliveryStorageEntrance_R;
                                }
                                break;
                            case SpecialPosition.Dir.Up:
                                pfStorage = UnityEngine.Object.Instantiate(GameHandler.instance.pfEntrance_Storage_U, worldPos + new Vector3(0, +6.38f), Quaternion.identity);
                                if (storage.freeMaintenance) {
                                    pfStorage.GetComponent<SpriteRenderer>().sprite = SpriteHolder.i.deliveryStorageEntrance_U;
                                }
                                break;
                            case SpecialPosition.Dir.Down:
                                pfStorage = UnityEngine.Object.Instantiate(GameHandler.instance.pfEntrance_Storage_D, worldPos + new Vector3(0, -5.16f), Quaternion.identity);
                                if (storage.freeMaintenance) {
                                    pfStorage.GetComponent<SpriteRenderer>().sprite = SpriteHolder.i.deliveryStorageEntrance_D;
                                }
                                break;
                        }

                        mapSprites.Add(pfStorage);

                    }

                    // Queue Counter
                    Transform queueCounterTrans = UnityEngine.Object.Instantiate(Resource_Loader.Load("pfWorldCounterBitmap", null), building.GetCenterWorldPosition() + new Vector3(15, 16.5f), Quaternion.identity);
                    // Counter label on the bitmap font, drawn in the Buildings layer at order 10
                    // so it sits above the building.
                    BitmapFontLabel queueCounter = queueCounterTrans.Find("Text").GetComponent<BitmapFontLabel>();
                    queueCounter.SetFont(Dont_Destroy_Creator.bitmapFont_20000);
                    queueCounter.SortingLayer = "Buildings";
                    queueCounter.SortingOrder = 10;
                    queueCounter.SetText(storage.GetTotalQueueCount() + "");

                    // Red Pulse
                    GameObject queueRed = queueCounterTrans.Find("Circle").gameObject;
                    Color queueRedColor = new Color(1, 0, 0, 1f);
                    SpriteRenderer queueRedSprite = queueRed.GetComponent<SpriteRenderer>();
                    queueRedSprite.color = queueRedColor;
                    queueRed.SetActive(false);

                    // Updates the queue total each tick. The red circle turns on at 6 or more
                    // queued and off below 6; checking activeSelf first avoids calling SetActive
                    // when nothing changes.
                    updateWorldGoods += () => {
                        int diff = storage.GetTotalQueueCount();
                        queueCounter.SetText(diff.ToString());

                        if (queueRed.activeSelf && diff < 6) {
                            queueRed.SetActive(false);
                        }
                        if (!queueRed.activeSelf && diff >= 6) {
                            queueRed.SetActive(true);
                        }
                    };

                    mapSprites.Add(queueCounterTrans);
                    break;
                // Ports follow the storage pattern: sprite, collider, overlay, click and upgrade
                // overlay. Their entrances depend on which edge they sit on.
                case Building.Type.Port:
                    worldPos = building.GetCenterWorldPosition();
                    Transform pfPort = UnityEngine.Object.Instantiate(GameHandler.instance.pfPort, worldPos, Quaternion.identity);
                    mapSprites.Add(pfPort);

                    Building_Port port = (Building_Port)building;
                    pfPort.GetComponent<BoxCollider2D>().size = new Vector3(building.GetWidth() * 10, building.GetHeight() * 10, 1);

                    pfPort.GetComponent<Overlay_Port>().SetBuilding(port);

                    pfPort.GetComponent<Button_Sprite>().ClickFunc = () => {
                        // Show Port
                        if (UICanvas.IsPointerOverGameObject()) {
                            return;
                        }
                        if (!GameHandler.IsBuildModeIdle()) {
                            return;
                        }
                        if (SelectBuilding != null) {
                            SelectBuilding(port);
                        } else {
                            Window_Port.Show(port);
                        }
                    };

                    upgradeTrans = pfPort.Find("Upgrade");
                    updateWorldGoods += () => {
                        if (port.tier == 0) {
                            // No Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(false);
                        }
                        else {
                            // Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(true);

                            SpriteRenderer upgradeSprite = upgradeTrans.GetComponent<SpriteRenderer>();
                            switch (port.tier) {
                                case 1:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual2;
                                    break;
                                case 2:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual3;
                                    break;
                                case 3:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual4;
                                    break;
                            }
                        }
                    };

                    specialPositionList = building.GetSpecialPositionsUsed();
                    foreach (SpecialPosition specialPosition in specialPositionList) {
                        // Add Sprites to special Position
                        worldPos = specialPosition.GetWorldVector();

                        switch (specialPosition.dir) {
                            // Vertical entrances use dedicated up and down prefabs with small
                            // fixed offsets.
                            case SpecialPosition.Dir.Up:
                                pfPort = GameHandler.instance.pfEntrance_Port_U;
                                worldPos += new Vector3(0, 5.6f);
                                pfStorage = UnityEngine.Object.Instantiate(pfPort, worldPos, Quaternion.identity);
                                break;
                            case SpecialPosition.Dir.Down:
                                pfPort = GameHandler.instance.pfEntrance_Port_D;
                                worldPos += new Vector3(-0.11f, -4.5f);
                                pfStorage = UnityEngine.Object.Instantiate(pfPort, worldPos, Quaternion.identity);
                                break;
                            default:
                            case SpecialPosition.Dir.Left:
                            case SpecialPosition.Dir.Right:
                                // For side entrances, a tile on the building's own y row gets the
                                // bottom-line prefab and any other row gets the top-line prefab.
                                // Each variant has its own offsets.
                                if (specialPosition.localPos.y == building.y) {
                                    // Bottom Line
                                    pfPort = GameHandler.instance.pfEntrance_Port_HB;
                                    if (specialPosition.dir == SpecialPosition.Dir.Left) {
                                        worldPos += new Vector3(-6.22f, 0);
                                    }
                                    if (specialPosition.dir == SpecialPosition.Dir.Right) {
                                        worldPos += new Vector3(6.35f, 0);
                                    }
                                }
                                else {
                                    // Top Line
                                    pfPort = GameHandler.instance.pfEntrance_Port_HT;
                                    if (specialPosition.dir == SpecialPosition.Dir.Left) {
                                        worldPos += new Vector3(-6.4f, -0.6f);
                                    }
                                    if (specialPosition.dir == SpecialPosition.Dir.Right) {
                                        worldPos += new Vector3(6.35f, -1.0f);
                                    }
                                }
                                pfStorage = UnityEngine.Object.Instantiate(pfPort, worldPos, Quaternion.identity);
                                // Right-side entrances reuse the left-facing art mirrored with an
                                // x scale of -1.
                                if (specialPosition.dir == SpecialPosition.Dir.Right) {
                                    pfStorage.localScale = new Vector3(-1, 1);
                                }
                                break;
                        }

                        mapSprites.Add(pfStorage);
                    }

                    // Queue Counter
                    Transform pfQueueCounterTrans = UnityEngine.Object.Instantiate(Resource_Loader.Load("pfWorldCounterBitmap", null), building.GetCenterWorldPosition() + new Vector3(15, 16.5f), Quaternion.identity);
                    // Same counter and red-pulse setup as storages, driven by the port's queue
                    // total, with the same threshold of 6.
                    BitmapFontLabel pfQueueCounter = pfQueueCounterTrans.Find("Text").GetComponent<BitmapFontLabel>();
                    pfQueueCounter.SetFont(Dont_Destroy_Creator.bitmapFont_20000);
                    pfQueueCounter.SortingLayer = "Buildings";
                    pfQueueCounter.SortingOrder = 10;
                    pfQueueCounter.SetText(port.GetTotalQueueCount() + "");

                    // Red Pulse
                    GameObject pfQueueRed = pfQueueCounterTrans.Find("Circle").gameObject;
                    Color pfQueueColor = new Color(1, 0, 0, 1f);
                    SpriteRenderer pfQueueRedSprite = pfQueueRed.GetComponent<SpriteRenderer>();
                    pfQueueRedSprite.color = pfQueueColor;
                    pfQueueRed.SetActive(false);

                    updateWorldGoods += () => {
                        int diff = port.GetTotalQueueCount();
                        pfQueueCounter.SetText(diff.ToString());

                        if (pfQueueRed.activeSelf && diff < 6) {
                            pfQueueRed.SetActive(false);
                        }
                        if (!pfQueueRed.activeSelf && diff >= 6) {
                            pfQueueRed.SetActive(true);
                        }
                    };

                    mapSprites.Add(pfQueueCounterTrans);

                    break;
                // The main building's transform is handed to Building_Main, and its click raises
                // the main window above others. It has no entrances or counters.
                case Building.Type.Main:
                    // Main Sprite
                    worldPos = building.GetCenterWorldPosition();
                    Transform pfMain = UnityEngine.Object.Instantiate(GameHandler.instance.pfMain, worldPos, Quaternion.identity);
                    pfMain.GetComponent<BoxCollider2D>().size = new Vector3(building.GetWidth() * 10, building.GetHeight() * 10, 1);
                    mapSprites.Add(pfMain);

                    Building_Main main = (Building_Main)building;
                    main.SetTransform(pfMain);

                    pfMain.GetComponent<Button_Sprite>().ClickFunc = () => {
                        // Show Main
                        if (UICanvas.IsPointerOverGameObject()) {
                            return;
                        }
                        if (!GameHandler.IsBuildModeIdle()) {
                            return;
                        }
                        if (SelectBuilding != null) {
                            SelectBuilding(main);
                        } else {
                            Window_Main.Show();
                            Window_Main.SendToTop();
                        }
                    };

                    upgradeTrans = pfMain.Find("Upgrade");
                    updateWorldGoods += () => {
                        if (main.tier == 0) {
                            // No Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(false);
                        }
                        else {
                            // Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(true);

                            SpriteRenderer upgradeSprite = upgradeTrans.GetComponent<SpriteRenderer>();
                            switch (main.tier) {
                                case 1:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual2;
                                    break;
                                case 2:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual3;
                                    break;
                                case 3:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual4;
                                    break;
                            }
                        }
                    };
                    break;
                // Delivery buildings get a sprite, collider, click and upgrade overlay only.
                case Building.Type.Delivery:
                    // Main Sprite
                    worldPos = building.GetCenterWorldPosition();
                    Transform pfDelivery = UnityEngine.Object.Instantiate(GameHandler.instance.pfDelivery, worldPos, Quaternion.identity);
                    mapSprites.Add(pfDelivery);

                    Building_Delivery delivery = (Building_Delivery)building;
                    pfDelivery.GetComponent<BoxCollider2D>().size = new Vector3(building.GetWidth() * 10, building.GetHeight() * 10, 1);

                    pfDelivery.GetComponent<Button_Sprite>().ClickFunc = () => {
                        // Show Delivery
                        if (UICanvas.IsPointerOverGameObject()) {
                            return;
                        }
                        if (!GameHandler.IsBuildModeIdle()) {
                            return;
                        }
                        if (SelectBuilding != null) {
                            SelectBuilding(delivery);
                        } else {
                            Window_Delivery.Show(delivery);
                        }
                    };

                    upgradeTrans = pfDelivery.Find("Upgrade");
                    updateWorldGoods += () => {
                        if (delivery.tier == 0) {
                            // No Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(false);
                        }
                        else {
                            // Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(true);

                            SpriteRenderer upgradeSprite = upgradeTrans.GetComponent<SpriteRenderer>();
                            switch (delivery.tier) {
                                case 1:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual2;
                                    break;
                                case 2:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual3;
                                    break;
                                case 3:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual4;
                                    break;
                            }
                        }
                    };
                    break;
                // Crafters draw the most state: construction, sleep, blueprint, input-route and
                // output-route icons, missing-road markers, typed entrances, and rows of input and
                // output goods counters.
                case Building.Type.Crafter:
                    // Alle Positions
                    List<Vector3> posList = building.GetPositionListWorld();
                    // Seeds for the corner search below. leftBottom starts at the far right and
                    // bottom so the first point replaces it; rightTop starts the opposite way.
                    Vector3 leftBottom = new Vector3(int.MaxValue, -int.MaxValue);
                    Vector3 rightTop = new Vector3(-int.MaxValue, int.MaxValue);
                    Building_Crafter crafter = (Building_Crafter)building;
                    // A point replaces leftBottom only when it is no further right and no lower,
                    // so for a full rectangle of tiles it ends on the top-left tile (smallest x,
                    // largest y). rightTop ends on the bottom-right tile.
                    foreach (Vector3 p in posList) {
                        if (p.x <= leftBottom.x && p.y >= leftBottom.y) {
                            leftBottom = p;
                        }

                        if (p.x >= rightTop.x && p.y <= rightTop.y) {
                            rightTop = p;
                        }
                    }

                    // Main Sprite
                    worldPos = building.GetCenterWorldPosition();
                    Transform pfCrafter;
                    // Width 2 uses the smaller crafter prefab; any other width uses Crafter3.
                    if (crafter.GetWidth() == 2) {
                        pfCrafter = UnityEngine.Object.Instantiate(GameHandler.instance.pfCrafter2, worldPos, Quaternion.identity);
                    }
                    else {
                        pfCrafter = UnityEngine.Object.Instantiate(GameHandler.instance.pfCrafter3, worldPos, Quaternion.identity);
                    }
                    mapSprites.Add(pfCrafter);
                    pfCrafter.GetComponent<BoxCollider2D>().size = new Vector3(building.GetWidth() * 10, building.GetHeight() * 10, 1);
                    
                    pfCrafter.GetComponent<Button_Sprite>().ClickFunc = () => {
                        // Show Crafter
                        if (UICanvas.IsPointerOverGameObject()) {
                            return;
                        }
                        if (!GameHandler.IsBuildModeIdle()) {
                            return;
                        }
                        if (SelectBuilding != null) {
                            SelectBuilding(crafter);
                        } else {
                            Window_Crafter.Show(crafter);
                        }
                    };




                    if (crafter.IsUnderConstruction()) {
                        // Under-Construction
                        GameObject inConstructionSprite = pfCrafter.Find("InConstruction").gameObject;

                        MyUtils.DelVoid handleUnderConstruction = null;
                        handleUnderConstruction = () => {
                            // Is under construction
                            if (!crafter.IsUnderConstruction()) {
                                // Construction is complete
                                UnityEngine.Object.Destroy(inConstructionSprite);

                                // Stop-Check
                                updateWorldGoods -= handleUnderConstruction;
                            }
                        };
                        updateWorldGoods += handleUnderConstruction;
                    } else {
                        // Delete Under-Construction-Sprite
                        UnityEngine.Object.Destroy(pfCrafter.Find("InConstruction").gameObject);
                    }

                    // Sleeping Sprite
                    GameObject sleepingIcon = pfCrafter.Find("SleepingIcon").gameObject;
                    // Starts hidden and then follows IsSleeping on every tick.
                    sleepingIcon.SetActive(false);

                    updateWorldGoods += () => {
                        sleepingIcon.SetActive(crafter.IsSleeping());
                    };

                    // No Blueprint Sprite
                    GameObject noBlueprintIcon = pfCrafter.Find("NoBlueprintIcon").gameObject;
                    // Shown now if no blueprint is set. It is watched each tick only when missing
                    // at draw time, so a blueprint removed later shows up only after the next
                    // redraw.
                    noBlueprintIcon.SetActive(!crafter.HasBlueprint());
                    if (!crafter.HasBlueprint()) {
                        updateWorldGoods += () => {
                            noBlueprintIcon.SetActive(!crafter.HasBlueprint());
                        };
                    }

                    // No Input Sprite
                    GameObject noInputIcon = pfCrafter.Find("NoInputIcon").gameObject;
                    // Crafters with input goods show the icon while they lack an input route.
                    // Crafters with none keep it hidden.
                    if (crafter.HasInputGoods()) {
                        updateWorldGoods += () => {
                            noInputIcon.SetActive(!crafter.HasInputRoute());
                        };
                    } else {
                        noInputIcon.SetActive(false);
                    }

                    // No Output Sprite
                    GameObject noOutputIcon = pfCrafter.Find("NoOutputIcon").gameObject;
                    // Same rule for outputs, driven by HasOutputRoute.
                    if (crafter.HasOutputGoods()) {
                        updateWorldGoods += () => {
                            noOutputIcon.SetActive(!crafter.HasOutputRoute());
                        };
                    } else {
                        noOutputIcon.SetActive(false);
                    }

                    // Upgrade Sprite
                    upgradeTrans = pfCrafter.Find("Upgrade");
                    updateWorldGoods += () => {
                        if (crafter.tier == 0) {
                            // No Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(false);
                        }
                        else {
                            // Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(true);

                            SpriteRenderer upgradeSprite = upgradeTrans.GetComponent<SpriteRenderer>();
                            switch (crafter.tier) {
                                case 1:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual2;
                                    break;
                                case 2:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual3;
                                    break;
                                case 3:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual4;
                                    break;
                            }

                        }
                    };

                    // Extra Positions
                    foreach (SpecialPosition specialPosition in building.GetSpecialPositions()) {
                        // Checks every special position, used or not. Each one without a road gets
                        // a marker.
                        Pathfinding.Pos specLocalPos = specialPosition.localPos;
                        int islandId = building.islandId;
                        if (!MapManager.HasRoadAt_Bool(specLocalPos.x, specLocalPos.y, islandId)) {
                            Transform noRoadTrans = UnityEngine.Object.Instantiate(Resource_Loader.Load("pfNoRoad", null), specialPosition.GetWorldVector(), Quaternion.identity);
                            mapSprites.Add(noRoadTrans);

                            MyUtils.DelVoid updateNoRoad = null;
                            int counter = 0;
                            updateNoRoad = () => {
                                // The road check runs on every fifth tick: the counter goes 1, 2,
                                // 3, 4, 0 and only 0 checks. Once a road is found the marker is
                                // removed from mapSprites, destroyed, and the refresher
                                // unsubscribes itself.
                                counter = (counter + 1) % 5;
                                if (counter == 0 && MapManager.HasRoadAt_Bool(specLocalPos.x, specLocalPos.y, islandId)) {
                                    // Has Road now
                                    mapSprites.Remove(noRoadTrans);
                                    UnityEngine.Object.Destroy(noRoadTrans.gameObject);

                                    // Stop-Check
                                    updateWorldGoods -= updateNoRoad;
                                }
                            };
                            updateWorldGoods += updateNoRoad;
                        }
                    }

                    // Entrance
                    List<SpecialPosition> specPosList = building.GetSpecialPositions();
                    // Draws all special positions as entrances, used or not. Left and right share
                    // top/bottom art chosen by row, and right is mirrored.
                    foreach (SpecialPosition specialPosition in specPosList) {
                        // Add Sprites to special Position
                        worldPos = specialPosition.GetWorldVector();
                        Transform entranceTrans;
                        switch (specialPosition.dir) {
                            default:
                            case SpecialPosition.Dir.Left:
                            case SpecialPosition.Dir.Right:
                                if (specialPosition.localPos.y == building.y) {
                                    entranceTrans = GameHandler.instance.pfEntrance_Crafter_HB;
                                }
                                else {
                                    entranceTrans = GameHandler.instance.pfEntrance_Crafter_HT;
                                }
                                if (specialPosition.dir == SpecialPosition.Dir.Left) {
                                    worldPos += new Vector3(-6.22f, 0);
                                }
                                if (specialPosition.dir == SpecialPosition.Dir.Right) {
                                    worldPos += new Vector3(6.35f, -1.0f);
                                }
                                pfCrafter = UnityEngine.Object.Instantiate(entranceTrans, worldPos, Quaternion.identity);
                                if (specialPosition.dir == SpecialPosition.Dir.Right) {
                                    pfCrafter.localScale = new Vector3(-1, 1);
                                }
                                break;
                            case SpecialPosition.Dir.Up:
                                entranceTrans = GameHandler.instance.pfEntrance_Crafter_VU;
                                worldPos += new Vector3(0, 5.6f);
                                pfCrafter = UnityEngine.Object.Instantiate(entranceTrans, worldPos, Quaternion.identity);
                                break;
                            case SpecialPosition.Dir.Down:
                                entranceTrans = GameHandler.instance.pfEntrance_Crafter_VD;
                                worldPos += new Vector3(-0.11f, -4f);
                                pfCrafter = UnityEngine.Object.Instantiate(entranceTrans, worldPos, Quaternion.identity);
                                break;
                        }

                        // Input/Ouput needs 4x8 Sprite
                        Sprite typeSprite = SpriteHolder.i.entranceInput;
                        // The overlay on the next line marks the entrance as input, output or
                        // both; type None gets the combined sprite.
                        switch (specialPosition.type) {
                            case SpecialPosition.Type.None: 
                                typeSprite = SpriteHolder.i.entranceInputOutput;
                            break;
                            case SpecialPosition.Type.Input:
                                typeSprite = SpriteHolder.i.entranceInput;
                            break;
                            case SpecialPosition.Type.Output:
                                typeSprite = SpriteHolder.i.entranceOutput;
                            break;
                        }
                        pfCrafter.Find("SpriteInputOutput").GetComponent<SpriteRenderer>().sprite = typeSprite;

                        mapSprites.Add(pfCrafter);
                    }
                    
                    // Add WorldGoods Display
                    // pfWorldGoods
                    // - Input
                    // - Output
                    List<Goods> inputGoods = crafter.GetInputGoodsUnique();
                    // Input counters fill a row from the top-left corner and output counters from
                    // the bottom-right corner.
                    List<Goods> outputGoods = crafter.GetOutputGoodsUnique();

                    // Moves each corner half a tile outward to the footprint edge; the next step
                    // pulls it back 2 units. The net shift is 3 units: a top-left tile centre at
                    // (100, 120) becomes (97, 123).
                    leftBottom.x -= 5;
                    leftBottom.y += 5;
                    rightTop.x += 5;
                    rightTop.y -= 5;

                    leftBottom.x += 2;
                    leftBottom.y -= 2;
                    rightTop.x -= 2;
                    rightTop.y += 2;
                    

                    // Need 
                    for (int i = 0; i < inputGoods.Count; i++) {
                        // Input counters advance 6 units to the right per goods type.
                        Transform pfWorldGoods = UnityEngine.Object.Instantiate(Resource_Loader.Load("pfWorldGoodsBitmap", null), leftBottom + new Vector3(6 * i, 0), Quaternion.identity);
                        GoodsType goodsType = inputGoods[i].type;
                        pfWorldGoods.Find("Sprite").GetComponent<SpriteRenderer>().sprite = goodsType.sprite;
                        pfWorldGoods.Find("Sprite").localScale = goodsType.spriteScaleNormalized * 10f;
                        BitmapFontLabel countLabel = pfWorldGoods.Find("Text").GetComponent<BitmapFontLabel>();
                        countLabel.SetFont(Dont_Destroy_Creator.bitmapFont_20000);
                        countLabel.SortingLayer = "Buildings";
                        countLabel.SortingOrder = 10;
                        countLabel.SetText("" + crafter.GetStorageCount(goodsType));
                        // Red Pulse
                        GameObject circleRed = pfWorldGoods.Find("Circle").gameObject;
                        circleRed.GetComponent<SpriteRenderer>().color = new Color(1,0,0);
                        circleRed.SetActive(false);

                        // Each tick refreshes the stock count. The red circle shows while the
                        // stock is zero or below, marking a missing input.
                        updateWorldGoods += () => {
                            int diff = crafter.GetStorageCount(goodsType);
                            countLabel.SetText(diff.ToString());
                            circleRed.SetActive(diff <= 0);
                        };

                        mapSprites.Add(pfWorldGoods);
                    }

                    // out
                    for (int i = 0; i < outputGoods.Count; i++) {
                        // Output counters advance 6 units to the left from the bottom-right
                        // corner, mirroring the inputs.
                        Transform pfWorldGoods = UnityEngine.Object.Instantiate(Resource_Loader.Load("pfWorldGoodsBitmap", null), rightTop - new Vector3(6 * i, 0), Quaternion.identity);
                        GoodsType goodsType = outputGoods[i].type;
                        pfWorldGoods.Find("Sprite").GetComponent<SpriteRenderer>().sprite = goodsType.sprite;
                        pfWorldGoods.Find("Sprite").localScale = goodsType.spriteScaleNormalized * 10f;
                        BitmapFontLabel countLabel = pfWorldGoods.Find("Text").GetComponent<BitmapFontLabel>();
                        countLabel.SetFont(Dont_Destroy_Creator.bitmapFont_20000);
                        countLabel.SortingLayer = "Buildings";
                        countLabel.SortingOrder = 10;
                        countLabel.SetText("" + crafter.GetStorageCount(goodsType));
                        // Red Pulse
                        GameObject circleRed = pfWorldGoods.Find("Circle").gameObject;
                        circleRed.GetComponent<SpriteRenderer>().color = new Color(1,0,0);
                        circleRed.SetActive(false);

                        // Only the Waste output gets a red circle, which turns on at 10 or more
                        // and off below 10. Other outputs never show it.
                        bool isWaste = goodsType == GoodsType.Waste;
                        updateWorldGoods += () => {
                            int diff = crafter.GetStorageCount(goodsType);
                            countLabel.SetText(diff.ToString());

                            if (isWaste) {
                                if (circleRed.activeSelf && diff < 10) {
                                    circleRed.SetActive(false);
                                }
                                if (!circleRed.activeSelf && diff >= 10) {
                                    circleRed.SetActive(true);
                                }
                            }
                        };

                        mapSprites.Add(pfWorldGoods);
                    }
                    break;
                // Labs follow the crafter layout with fewer icons. Their goods corners sit half a
                // tile outside the footprint with no inward step, and their counters have no red
                // circle.
                case Building.Type.Lab:
                    List<Vector3> posList2 = building.GetPositionListWorld();
                    Vector3 leftBottom2 = new Vector3(int.MaxValue, -int.MaxValue);
                    Vector3 rightTop2 = new Vector3(-int.MaxValue, int.MaxValue);
                    Building_Lab lab = (Building_Lab)building;
                    foreach (Vector3 p in posList2) {
                        if (p.x <= leftBottom2.x && p.y >= leftBottom2.y) {
                            leftBottom2 = p;
                        }
                        if (p.x >= rightTop2.x && p.y <= rightTop2.y) {
                            rightTop2 = p;
                        }
                    }

                    // Main Sprite
                    worldPos = building.GetCenterWorldPosition();
                    Transform pfLab = UnityEngine.Object.Instantiate(GameHandler.instance.pfLab, worldPos, Quaternion.identity);
                    mapSprites.Add(pfLab);
                    pfLab.GetComponent<BoxCollider2D>().size = new Vector3(building.GetWidth() * 10, building.GetHeight() * 10, 1);


                    pfLab.GetComponent<Button_Sprite>().ClickFunc = () => {
                        // Show Lab
                        if (UICanvas.IsPointerOverGameObject()) {
                            return;
                        }
                        if (!GameHandler.IsBuildModeIdle()) {
                            return;
                        }
                        if (SelectBuilding != null) {
                            SelectBuilding(lab);
                        } else {
                            Window_Lab.Show(lab);
                        }
                    };

                    if (lab.IsUnderConstruction()) {
                        // Under-Construction
                        GameObject inConstructionSprite = pfLab.Find("InConstruction").gameObject;

                        MyUtils.DelVoid handleUnderConstruction = null;
                        handleUnderConstruction = () => {
                            // Is under construction
                            if (!lab.IsUnderConstruction()) {
                                // Construction is complete
                                UnityEngine.Object.Destroy(inConstructionSprite);

                                // Stop-Check
                                updateWorldGoods -= handleUnderConstruction;
                            }
                        };
                        updateWorldGoods += handleUnderConstruction;
                    }
                    else {
                        // Delete Under-Construction-Sprite
                        UnityEngine.Object.Destroy(pfLab.Find("InConstruction").gameObject);
                    }

                    // Upgrade Sprite
                    upgradeTrans = pfLab.Find("Upgrade");
                    updateWorldGoods += () => {
                        if (lab.tier == 0) {
                            // No Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(false);
                        }
                        else {
                            // Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(true);

                            SpriteRenderer upgradeSprite = upgradeTrans.GetComponent<SpriteRenderer>();
                            switch (lab.tier) {
                                case 1:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual2;
                                    break;
                                case 2:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual3;
                                    break;
                                case 3:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual4;
                                    break;
                            }
                        }
                    };

                    // Sleeping Sprite
                    GameObject sleepingIcon2 = pfLab.Find("SleepingIcon").gameObject;
                    sleepingIcon2.SetActive(false);

                    updateWorldGoods += () => {
                        sleepingIcon2.SetActive(lab.IsSleeping());
                    };

                    // No Blueprint Sprite
                    GameObject noBlueprintIcon2 = pfLab.Find("NoBlueprintIcon").gameObject;
                    // Unlike crafters, the lab watches its blueprint state on every tick, whatever
                    // it was at draw time.
                    noBlueprintIcon2.SetActive(!lab.HasBlueprint());

                    updateWorldGoods += () => {
                        noBlueprintIcon2.SetActive(!lab.HasBlueprint());
                    };

                    // No Input Sprite
                    GameObject noInputIcon2 = pfLab.Find("NoInputIcon").gameObject;

                    // The no-input icon follows HasInputRoute each tick; there is no check for
                    // whether the lab takes input goods.
                    updateWorldGoods += () => {
                        noInputIcon2.SetActive(!lab.HasInputRoute());
                    };

                    // Extra Positions
                    specialPositionList = building.GetSpecialPositionsUsed();
                    foreach (SpecialPosition specialPosition in specialPositionList) {
                        // Add Sprites to special Position
                        worldPos = specialPosition.GetWorldVector();

                        switch (specialPosition.dir) {
                            default:
                            case SpecialPosition.Dir.Left:
                            case SpecialPosition.Dir.Right:
                                pfLab = GameHandler.instance.pfEntrance_Lab_Horiz;
                                if (specialPosition.dir == SpecialPosition.Dir.Left) {
                                    worldPos += new Vector3(-5.23f, -1f);
                                }
                                if (specialPosition.dir == SpecialPosition.Dir.Right) {
                                    worldPos += new Vector3(+5.24f, -1f);
                                }
                                pfLab = UnityEngine.Object.Instantiate(pfLab, worldPos, Quaternion.identity);
                                // Lab side entrances mirror on the Left side, the reverse of
                                // crafters and ports.
                                if (specialPosition.dir == SpecialPosition.Dir.Left) {
                                    pfLab.localScale = new Vector3(-1, 1);
                                }
                                break;
                            case SpecialPosition.Dir.Up:
                                pfLab = GameHandler.instance.pfEntrance_Lab_U;
                                worldPos += new Vector3(0, 5.73f);
                                pfLab = UnityEngine.Object.Instantiate(pfLab, worldPos, Quaternion.identity);
                                break;
                            case SpecialPosition.Dir.Down:
                                pfLab = GameHandler.instance.pfEntrance_Lab_D;
                                worldPos += new Vector3(-0.2f, -4.72f);
                                pfLab = UnityEngine.Object.Instantiate(pfLab, worldPos, Quaternion.identity);
                                break;
                        }
                        mapSprites.Add(pfLab);

                    }

                    // Add WorldGoods Display
                    // pfWorldGoods
                    // - Input
                    // - Output
                    List<Goods> inputGoods2 = lab.GetInputGoodsUnique();
                    List<Goods> outputGoods2 = lab.GetOutputGoodsUnique();

                    // Moves the corners half a tile outward, to the footprint edge.
                    leftBottom2.x -= 5;
                    leftBottom2.y += 5;
                    rightTop2.x += 5;
                    rightTop2.y -= 5;

                    // Need 
                    for (int i = 0; i < inputGoods2.Count; i++) {
                        // Input counters run right from the top-left edge and output counters left
                        // from the bottom-right edge, 6 units apart, showing stock only.
                        Transform pfWorldGoods = UnityEngine.Object.Instantiate(Resource_Loader.Load("pfWorldGoodsBitmap", null), leftBottom2 + new Vector3(6 * i, 0), Quaternion.identity);
                        GoodsType goodsType = inputGoods2[i].type;
                        pfWorldGoods.Find("Sprite").GetComponent<SpriteRenderer>().sprite = goodsType.sprite;
                        pfWorldGoods.Find("Sprite").localScale = goodsType.spriteScaleNormalized * 10f;
                        BitmapFontLabel countLabel = pfWorldGoods.Find("Text").GetComponent<BitmapFontLabel>();
                        countLabel.SetFont(Dont_Destroy_Creator.bitmapFont_20000);
                        countLabel.SortingLayer = "Buildings";
                        countLabel.SortingOrder = 10;
                        countLabel.SetText("" + lab.GetStorageCount(goodsType));

                        updateWorldGoods += () => {
                            countLabel.SetText("" + lab.GetStorageCount(goodsType));
                        };

                        mapSprites.Add(pfWorldGoods);
                    }

                    // out
                    for (int i = 0; i < outputGoods2.Count; i++) {
                        Transform pfWorldGoods = UnityEngine.Object.Instantiate(Resource_Loader.Load("pfWorldGoodsBitmap", null), rightTop2 - new Vector3(6 * i, 0), Quaternion.identity);
                        GoodsType goodsType = outputGoods2[i].type;
                        pfWorldGoods.Find("Sprite").GetComponent<SpriteRenderer>().sprite = goodsType.sprite;
                        pfWorldGoods.Find("Sprite").localScale = goodsType.spriteScaleNormalized * 10f;
                        BitmapFontLabel countLabel = pfWorldGoods.Find("Text").GetComponent<BitmapFontLabel>();
                        countLabel.SetFont(Dont_Destroy_Creator.bitmapFont_20000);
                        countLabel.SortingLayer = "Buildings";
                        countLabel.SortingOrder = 10;
                        countLabel.SetText("" + lab.GetStorageCount(goodsType));

                        updateWorldGoods += () => {
                            countLabel.SetText("" + lab.GetStorageCount(goodsType));
                        };

                        mapSprites.Add(pfWorldGoods);
                    }
                    break;
                // Waste disposals reuse the crafter approach with the Crafter4 prefab and show
                // input counters only.
                case Building.Type.WasteDisposal:
                    // Alle Positions
                    List<Vector3> posList3 = building.GetPositionListWorld();
                    Vector3 leftBottom3 = new Vector3(int.MaxValue, -int.MaxValue);
                    Vector3 rightTop3 = new Vector3(-int.MaxValue, int.MaxValue);
                    Building_WasteDisposal wasteDisposal = (Building_WasteDisposal)building;
                    foreach (Vector3 p in posList3) {
                        if (p.x <= leftBottom3.x && p.y >= leftBottom3.y) {
                            leftBottom3 = p;
                        }

                        if (p.x >= rightTop3.x && p.y <= rightTop3.y) {
                            rightTop3 = p;
                        }
                    }

                    // Main Sprite
                    worldPos = building.GetCenterWorldPosition();
                    Transform pfWasteDisposal = UnityEngine.Object.Instantiate(GameHandler.instance.pfCrafter4, worldPos, Quaternion.identity);
                    mapSprites.Add(pfWasteDisposal);
                    pfWasteDisposal.GetComponent<BoxCollider2D>().size = new Vector3(building.GetWidth() * 10, building.GetHeight() * 10, 1);
                    
                    pfWasteDisposal.GetComponent<Button_Sprite>().ClickFunc = () => {
                        // Show WasteDisposal
                        if (UICanvas.IsPointerOverGameObject()) {
                            return;
                        }
                        if (!GameHandler.IsBuildModeIdle()) {
                            return;
                        }
                        if (SelectBuilding != null) {
                            SelectBuilding(wasteDisposal);
                        } else {
                            Window_WasteDisposal.Show(wasteDisposal);
                        }
                    };



                    if (wasteDisposal.IsUnderConstruction()) {
                        // Under-Construction
                        GameObject inConstructionSprite = pfWasteDisposal.Find("InConstruction").gameObject;

                        MyUtils.DelVoid handleUnderConstruction = null;
                        handleUnderConstruction = () => {
                            // Is under construction
                            if (!wasteDisposal.IsUnderConstruction()) {
                                // Construction is complete
                                UnityEngine.Object.Destroy(inConstructionSprite);

                                // Stop-Check
                                updateWorldGoods -= handleUnderConstruction;
                            }
                        };
                        updateWorldGoods += handleUnderConstruction;
                    }
                    else {
                        // Delete Under-Construction-Sprite
                        UnityEngine.Object.Destroy(pfWasteDisposal.Find("InConstruction").gameObject);
                    }

                    // Upgrade Sprite
                    upgradeTrans = pfWasteDisposal.Find("Upgrade");
                    updateWorldGoods += () => {
                        if (wasteDisposal.tier == 0) {
                            // No Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(false);
                        }
                        else {
                            // Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(true);

                            SpriteRenderer upgradeSprite = upgradeTrans.GetComponent<SpriteRenderer>();
                            switch (wasteDisposal.tier) {
                                case 1:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual2;
                                    break;
                                case 2:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual3;
                                    break;
                                case 3:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual4;
                                    break;
                            }
                        }
                    };

                    // Sleeping Sprite
                    GameObject sleepingIcon3 = pfWasteDisposal.Find("SleepingIcon").gameObject;
                    sleepingIcon3.SetActive(false);

                    updateWorldGoods += () => {
                        sleepingIcon3.SetActive(wasteDisposal.IsSleeping());
                    };

                    // No Blueprint Sprite
                    GameObject noBlueprintIcon3 = pfWasteDisposal.Find("NoBlueprintIcon").gameObject;
                    // As with crafters, the blueprint icon is watched only while missing at draw
                    // time.
                    noBlueprintIcon3.SetActive(!wasteDisposal.HasBlueprint());
                    if (!wasteDisposal.HasBlueprint()) {
                        updateWorldGoods += () => {
                            noBlueprintIcon3.SetActive(!wasteDisposal.HasBlueprint());
                        };
                    }

                    // No Input Sprite 
                    GameObject noInputIcon3 = pfWasteDisposal.Find("NoInputIcon").gameObject;
                    updateWorldGoods += () => {
                        noInputIcon3.SetActive(!wasteDisposal.HasInputRoute());
                    };

                    // Entrance
                    List<SpecialPosition> specPosList2 = building.GetSpecialPositionsUsed();
                    foreach (SpecialPosition specialPosition in specPosList2) {
                        // Add Sprites to special Position
                        worldPos = specialPosition.GetWorldVector();
                        Transform entranceTrans;
                        switch (specialPosition.dir) {
                            default:
                            case SpecialPosition.Dir.Left:
                            case SpecialPosition.Dir.Right:
                                if (specialPosition.localPos.y == building.y) {
                                    entranceTrans = GameHandler.instance.pfEntrance_Crafter_HB;
                                }
                                else {
                                    entranceTrans = GameHandler.instance.pfEntrance_Crafter_HT;
                                }
                                if (specialPosition.dir == SpecialPosition.Dir.Left) {
                                    worldPos += new Vector3(-6.22f, 0);
                                }
                                if (specialPosition.dir == SpecialPosition.Dir.Right) {
                                    worldPos += new Vector3(6.35f, -1.0f);
                                }
                                pfWasteDisposal = UnityEngine.Object.Instantiate(entranceTrans, worldPos, Quaternion.identity);
                                if (specialPosition.dir == SpecialPosition.Dir.Right) {
                                    pfWasteDisposal.localScale = new Vector3(-1, 1);
                                }
                                break;
                            case SpecialPosition.Dir.Up:
                                entranceTrans = GameHandler.instance.pfEntrance_Crafter_VU;
                                worldPos += new Vector3(0, 5.6f);
                                pfWasteDisposal = UnityEngine.Object.Instantiate(entranceTrans, worldPos, Quaternion.identity);
                                break;
                            case SpecialPosition.Dir.Down:
                                entranceTrans = GameHandler.instance.pfEntrance_Crafter_VD;
                                worldPos += new Vector3(-0.11f, -4f);
                                pfWasteDisposal = UnityEngine.Object.Instantiate(entranceTrans, worldPos, Quaternion.identity);
                                break;
                        }
                        mapSprites.Add(pfWasteDisposal);
                    }

                    // Uses GetInputGoods rather than the unique list the crafter and lab use, so
                    // one counter is drawn per entry returned.
                    List<Goods> inputGoods3 = wasteDisposal.GetInputGoods();

                    leftBottom3.x -= 5;
                    leftBottom3.y += 5;
                    rightTop3.x += 5;
                    rightTop3.y -= 5;

                    leftBottom3.x += 2;
                    leftBottom3.y -= 2;
                    rightTop3.x -= 2;
                    rightTop3.y += 2;

                    // Need 
                    for (int i = 0; i < inputGoods3.Count; i++) {
                        // Same inset corner and 6-unit spacing as crafter inputs, with counts
                        // refreshed each tick.
                        Transform pfWorldGoods = UnityEngine.Object.Instantiate(Resource_Loader.Load("pfWorldGoodsBitmap", null), leftBottom3 + new Vector3(6 * i, 0), Quaternion.identity);
                        GoodsType goodsType = inputGoods3[i].type;
                        pfWorldGoods.Find("Sprite").GetComponent<SpriteRenderer>().sprite = goodsType.sprite;
                        pfWorldGoods.Find("Sprite").localScale = goodsType.spriteScaleNormalized * 10f;
                        BitmapFontLabel countLabel = pfWorldGoods.Find("Text").GetComponent<BitmapFontLabel>();
                        countLabel.SetFont(Dont_Destroy_Creator.bitmapFont_20000);
                        countLabel.SortingLayer = "Buildings";
                        countLabel.SortingOrder = 10;
                        countLabel.SetText("" + wasteDisposal.GetStorageCount(goodsType));
                        updateWorldGoods += () => {
                            countLabel.SetText("" + wasteDisposal.GetStorageCount(goodsType));
                        };

                        mapSprites.Add(pfWorldGoods);
                    }


                    break;
                // Houses pick prefab and entrance art by worker type, mark entrances lacking
                // roads, and show a centred row of needs counters.
                case Building.Type.House:
                    // Alle Positions
                    List<Vector3> posList4 = building.GetPositionListWorld();
                    Vector3 leftBottom4 = new Vector3(int.MaxValue, -int.MaxValue);
                    Vector3 rightTop4 = new Vector3(-int.MaxValue, int.MaxValue);
                    Building_House house = (Building_House)building;
                    foreach (Vector3 p in posList4) {
                        if (p.x <= leftBottom4.x && p.y >= leftBottom4.y) {
                            leftBottom4 = p;
                        }

                        if (p.x >= rightTop4.x && p.y <= rightTop4.y) {
                            rightTop4 = p;
                        }
                    }

                    // Main Sprite
                    worldPos = building.GetCenterWorldPosition();
                    Transform pfHouse;

                    // A null house type falls back to the worker prefab; any unmatched value uses
                    // the default branch, which is also the worker prefab.
                    Building_House.Type? houseType = house.GetHouseType();
                    if (houseType != null) {
                        switch (houseType) {
                            default:
                            case Building_House.Type.Worker:
                                pfHouse = GameHandler.instance.pfHouse_Worker;
                                break;
                            case Building_House.Type.Researcher:
                                pfHouse = GameHandler.instance.pfHouse_Researcher;
                                break;
                            case Building_House.Type.Engineer:
                                pfHouse = GameHandler.instance.pfHouse_Engineer;
                                break;
                            case Building_House.Type.Expert:
                                pfHouse = GameHandler.instance.pfHouse_Expert;
                                break;
                        }
                    }
                    else {
                        pfHouse = GameHandler.instance.pfHouse_Worker;
                    }

                    // pfHouse held the prefab and now holds the spawned instance.
                    pfHouse = UnityEngine.Object.Instantiate(pfHouse, worldPos, Quaternion.identity);
                    mapSprites.Add(pfHouse);

                    pfHouse.GetComponent<BoxCollider2D>().size = new Vector3(building.GetWidth() * 10, building.GetHeight() * 10, 1);

                    pfHouse.GetComponent<Button_Sprite>().ClickFunc = () => {
                        // Show House
                        if (UICanvas.IsPointerOverGameObject()) {
                            return;
                        }
                        if (!GameHandler.IsBuildModeIdle()) {
                            return;
                        }
                        if (SelectBuilding != null) {
                            SelectBuilding(house);
                        }
                        else {
                            Window_House.Show(house);
                        }
                    };



                    if (house.IsUnderConstruction()) {
                        // Under-Construction
                        GameObject inConstructionSprite = pfHouse.Find("InConstruction").gameObject;

                        MyUtils.DelVoid handleUnderConstruction = null;
                        handleUnderConstruction = () => {
                            // Is under construction
                            if (!house.IsUnderConstruction()) {
                                // Construction is complete
                                UnityEngine.Object.Destroy(inConstructionSprite);

                                // Stop-Check
                                updateWorldGoods -= handleUnderConstruction;
                            }
                        };
                        updateWorldGoods += handleUnderConstruction;
                    }
                    else {
                        // Delete Under-Construction-Sprite
                        UnityEngine.Object.Destroy(pfHouse.Find("InConstruction").gameObject);
                    }

                    // Upgrade Sprite
                    upgradeTrans = pfHouse.Find("Upgrade");
                    updateWorldGoods += () => {
                        if (house.tier == 0) {
                            // No Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(false);
                        }
                        else {
                            // Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(true);

                            SpriteRenderer upgradeSprite = upgradeTrans.GetComponent<SpriteRenderer>();
                            switch (house.tier) {
                                case 1:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual2;
                                    break;
                                case 2:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual3;
                                    break;
                                case 3:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual4;
                                    break;
                            }
                        }
                    };

                    // Entrance
                    List<SpecialPosition> specPosList3 = building.GetSpecialPositions();

                    // Holds the four entrance prefabs in Left, Right, Up, Down order; the
                    // direction switch below indexes it 0 to 3.
                    Transform[] arr = { };
                    // A null houseType goes to the default branch, so typeless houses get worker
                    // entrances, matching the prefab fallback above.
                    switch (houseType) {
                        default:
                        case Building_House.Type.Worker:

                            arr = new Transform[] {
                            GameHandler.instance.pfEntrance_HouseWorker_L,
                            GameHandler.instance.pfEntrance_HouseWorker_R,
                            GameHandler.instance.pfEntrance_HouseWorker_U,
                            GameHandler.instance.pfEntrance_HouseWorker_D
                        };
                        break;
                        case Building_House.Type.Researcher:
                            arr = new Transform[] {
                            GameHandler.instance.pfEntrance_HouseResearcher_L,
                            GameHandler.instance.pfEntrance_HouseResearcher_R,
                            GameHandler.instance.pfEntrance_HouseResearcher_U,
                            GameHandler.instance.pfEntrance_HouseResearcher_D
                        };
                        break;
                        case Building_House.Type.Engineer:
                            arr = new Transform[] {
                            GameHandler.instance.pfEntrance_HouseEngineer_L,
                            GameHandler.instance.pfEntrance_HouseEngineer_R,
                            GameHandler.instance.pfEntrance_HouseEngineer_U,
                            GameHandler.instance.pfEntrance_HouseEngineer_D
                        };
                        break;
                        case Building_House.Type.Expert:
                            arr = new Transform[] {
                            GameHandler.instance.pfEntrance_HouseExpert_L,
                            GameHandler.instance.pfEntrance_HouseExpert_R,
                            GameHandler.instance.pfEntrance_HouseExpert_U,
                            GameHandler.instance.pfEntrance_HouseExpert_D
                        };
                        break;
                    }
                    // Uses all special positions, each with a per-direction offset. Unknown
                    // directions fall into the Left case.
                    foreach (SpecialPosition specialPosition in specPosList3) {
                        // Add Sprites to special Position
                        worldPos = specialPosition.GetWorldVector();

                        switch (specialPosition.dir) {
                            default:
                            case SpecialPosition.Dir.Left:
                                pfHouse = UnityEngine.Object.Instantiate(arr[0], worldPos + new Vector3(-6.1f, -0.32f), Quaternion.identity);
                                break;
                            case SpecialPosition.Dir.Right:
                                pfHouse = UnityEngine.Object.Instantiate(arr[1], worldPos + new Vector3(+5.9f, -0.18f), Quaternion.identity);
                                break;
                            case SpecialPosition.Dir.Up:
                                pfHouse = UnityEngine.Object.Instantiate(arr[2], worldPos + new Vector3(-0.22f, 5.9f), Quaternion.identity);
                                break;
                            case SpecialPosition.Dir.Down:
                                pfHouse = UnityEngine.Object.Instantiate(arr[3], worldPos + new Vector3(-0.65f, -6.26f), Quaternion.identity);
                                break;
                        }

                        mapSprites.Add(pfHouse);

                        Pathfinding.Pos specLocalPos = specialPosition.localPos;
                        int islandId = building.islandId;
                        // Same missing-road marker as crafters: checked on every fifth tick and
                        // removed once a road exists.
                        if (!MapManager.HasRoadAt_Bool(specLocalPos.x, specLocalPos.y, islandId)) {
                            Transform noRoadTrans = UnityEngine.Object.Instantiate(Resource_Loader.Load("pfNoRoad", null), worldPos, Quaternion.identity);
                            mapSprites.Add(noRoadTrans);

                            MyUtils.DelVoid updateNoRoad = null;
                            int counter = 0;
                            updateNoRoad = () => {
                                counter = (counter + 1) % 5;
                                if (counter == 0 && MapManager.HasRoadAt_Bool(specLocalPos.x, specLocalPos.y, islandId)) {
                                    // Has Road now
                                    mapSprites.Remove(noRoadTrans);
                                    UnityEngine.Object.Destroy(noRoadTrans.gameObject);

                                    // Stop-Check
                                    updateWorldGoods -= updateNoRoad;
                                }
                            };
                            updateWorldGoods += updateNoRoad;

                        }
                    }


                    // Add WorldGoods Display
                    // pfWorldGoods
                    List<GoodsType> needsList = house.GetNeedsGoodsType();

                    // Centres the needs row on the building. With three needs the first starts 10
                    // units left of centre, and 10-unit steps give -10, 0 and +10.
                    leftBottom4 = building.GetCenterWorldPosition() - new Vector3(5, 0) * (needsList.Count - 1);

                    for (int i = 0; i < needsList.Count; i++) {
                        Transform pfWorldGoods = UnityEngine.Object.Instantiate(Resource_Loader.Load("pfWorldGoods_House", null), leftBottom4 + new Vector3(10, 0) * i, Quaternion.identity);
                        GoodsType goodsType = needsList[i];
                        pfWorldGoods.Find("Sprite").GetComponent<SpriteRenderer>().sprite = goodsType.sprite;
                        pfWorldGoods.Find("Sprite").localScale = goodsType.spriteScaleNormalized * 10f;
                        BitmapFontLabel countLabel = pfWorldGoods.Find("Text").GetComponent<BitmapFontLabel>();
                        countLabel.SetFont(Dont_Destroy_Creator.bitmapFont_20000);
                        countLabel.SortingLayer = "Buildings";
                        countLabel.SortingOrder = 10;
                        countLabel.SetText("" + house.GetStorageCount(goodsType));
                        GameObject goodsRed = pfWorldGoods.Find("Red").gameObject;
                        // Each tick refreshes the count. The red marker is on while the stock is
                        // zero or below and off once it is positive.
                        updateWorldGoods += () => {
                            int diff = house.GetStorageCount(goodsType);

                            countLabel.SetText(diff.ToString());

                            if (goodsRed.activeSelf && diff > 0) {
                                goodsRed.SetActive(false);
                            }
                            if (!goodsRed.activeSelf && diff <= 0) {
                                goodsRed.SetActive(true);
                            }
                        };

                        mapSprites.Add(pfWorldGoods);
                    }

                    break;
                // Marketplaces draw every needs goods type in a grid centred on the building. Row
                // length depends on layout and on how many needs types exist.
                case Building.Type.Marketplace:
                    // Alle Positions
                    List<Vector3> posList5 = building.GetPositionListWorld();
                    Vector3 leftBottom5 = new Vector3(int.MaxValue, -int.MaxValue);
                    Vector3 rightTop5 = new Vector3(-int.MaxValue, int.MaxValue);
                    Building_Marketplace marketplace = (Building_Marketplace)building;
                    foreach (Vector3 p in posList5) {
                        if (p.x <= leftBottom5.x && p.y >= leftBottom5.y) {
                            leftBottom5 = p;
                        }

                        if (p.x >= rightTop5.x && p.y <= rightTop5.y) {
                            rightTop5 = p;
                        }
                    }

                    // Main Sprite
                    worldPos = building.GetCenterWorldPosition();
                    Transform pfMarketplace;

                    // The main sprite uses the UD prefab for Up and Down layouts and the LR prefab
                    // otherwise, matching the editor view.
                    if (marketplace.layout == Building.Layout.Up || marketplace.layout == Building.Layout.Down) {
                        pfMarketplace = UnityEngine.Object.Instantiate(GameHandler.instance.pfMarketplace_UD, worldPos, Quaternion.identity);
                    }
                    else {
                        pfMarketplace = UnityEngine.Object.Instantiate(GameHandler.instance.pfMarketplace_LR, worldPos, Quaternion.identity);
                    }


                    mapSprites.Add(pfMarketplace);

                    pfMarketplace.GetComponent<BoxCollider2D>().size = new Vector3(building.GetWidth() * 10, building.GetHeight() * 10, 1);

                    pfMarketplace.GetComponent<Button_Sprite>().ClickFunc = () => {
                        // Show Marketplace
                        if (UICanvas.IsPointerOverGameObject()) {
                            return;
                        }
                        if (!GameHandler.IsBuildModeIdle()) {
                            return;
                        }
                        if (SelectBuilding != null) {
                            SelectBuilding(marketplace);
                        }
                        else {
                            Window_Marketplace.Show(marketplace);
                        }
                    };


                    if (marketplace.IsUnderConstruction()) {
                        // Under-Construction
                        GameObject inConstructionSprite = pfMarketplace.Find("InConstruction").gameObject;

                        MyUtils.DelVoid handleUnderConstruction = null;
                        handleUnderConstruction = () => {
                            // Is under construction
                            if (!marketplace.IsUnderConstruction()) {
                                // Construction is complete
                                UnityEngine.Object.Destroy(inConstructionSprite);

                                // Stop-Check
                                updateWorldGoods -= handleUnderConstruction;
                            }
                        };
                        updateWorldGoods += handleUnderConstruction;
                    }
                    else {
                        // Delete Under-Construction-Sprite
                        UnityEngine.Object.Destroy(pfMarketplace.Find("InConstruction").gameObject);
                    }

                    // Upgrade Sprite
                    upgradeTrans = pfMarketplace.Find("Upgrade");
                    updateWorldGoods += () => {
                        if (marketplace.tier == 0) {
                            // No Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(false);
                        }
                        else {
                            // Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(true);

                            SpriteRenderer upgradeSprite = upgradeTrans.GetComponent<SpriteRenderer>();
                            switch (marketplace.tier) {
                                case 1:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual2;
                                    break;
                                case 2:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual3;
                                    break;
                                case 3:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual4;
                                    break;
                            }
                        }
                    };

                    // No Input Sprite
                    GameObject noInputIcon4 = pfMarketplace.Find("NoInputIcon").gameObject;

                    updateWorldGoods += () => {
                        noInputIcon4.SetActive(!marketplace.HasInputRoute());
                    };

                    // Extra Positions
                    specialPositionList = building.GetSpecialPositionsUsed();
                    // Entrances follow the lab's rules, including mirroring on the Left side.
                    foreach (SpecialPosition specialPosition in specialPositionList) {
                        // Add Sprites to special Position
                        worldPos = specialPosition.GetWorldVector();

                        switch (specialPosition.dir) {
                            default:
                            case SpecialPosition.Dir.Left:
                            case SpecialPosition.Dir.Right:
                                pfMarketplace = GameHandler.instance.pfEntrance_Marketplace_Horiz;
                                if (specialPosition.dir == SpecialPosition.Dir.Left) {
                                    worldPos += new Vector3(-5.23f, -1f);
                                }
                                if (specialPosition.dir == SpecialPosition.Dir.Right) {
                                    worldPos += new Vector3(+5.24f, -1f);
                                }
                                pfMarketplace = UnityEngine.Object.Instantiate(pfMarketplace, worldPos, Quaternion.identity);
                                if (specialPosition.dir == SpecialPosition.Dir.Left) {
                                    pfMarketplace.localScale = new Vector3(-1, 1);
                                }
                                break;
                            case SpecialPosition.Dir.Up:
                                pfMarketplace = GameHandler.instance.pfEntrance_Marketplace_U;
                                worldPos += new Vector3(0, 5.73f);
                                pfMarketplace = UnityEngine.Object.Instantiate(pfMarketplace, worldPos, Quaternion.identity);
                                break;
                            case SpecialPosition.Dir.Down:
                                pfMarketplace = GameHandler.instance.pfEntrance_Marketplace_D;
                                worldPos += new Vector3(-0.2f, -4.72f);
                                pfMarketplace = UnityEngine.Object.Instantiate(pfMarketplace, worldPos, Quaternion.identity);
                                break;
                        }

                        mapSprites.Add(pfMarketplace);
                    }

                    // Add WorldGoods Display
                    // pfWorldGoods
                    Transform pfWorldGoods4;

                    // Grid state: column index, row index, items per row, and the x and y of the
                    // first cell.
                    int multipleCurIndex = 0;
                    int multipleCurLevel = 0;
                    int maxThings = 2;
                    float xOff = -0f;
                    float yOff = 0f;

                    // Turns the two corner tiles into their midpoint, the building centre. For
                    // corners (100, 120) and (120, 100), x becomes 100 + 10 = 110 and y becomes
                    // 120 - 10 = 110.
                    leftBottom5.x -= (leftBottom5.x - rightTop5.x) / 2;
                    leftBottom5.y += (rightTop5.y - leftBottom5.y) / 2;

                    GoodsType[] goodsList = GoodsType.allNeedsTypes;

                    // Vertical layouts allow at most 3 per row: 1 for up to 4 types, 2 for up to
                    // 8, otherwise 3. The grid is also raised 10 units.
                    if (marketplace.layout == Building.Layout.Up || marketplace.layout == Building.Layout.Down) {
                        if (goodsList.Length <= 4) {
                            maxThings = 1;
                        }
                        else if (goodsList.Length <= 8) {
                            maxThings = 2;
                        }
                        else {
                            maxThings = 3;
                        }
                        // 5 = 5,5 - downshift
                        leftBottom5.y += 10;
                    }
                    else {
                        // Horizontal layouts allow up to 5 per row: one more for every two types,
                        // capped at 5. The grid is raised 5 units.
                        if (goodsList.Length <= 2) {
                            maxThings = 1;
                        } else if(goodsList.Length <= 4) {
                            maxThings = 2;
                        } else if (goodsList.Length <= 6) {
                            maxThings = 3;
                        } else if (goodsList.Length <= 8) {
                            maxThings = 4;
                        } else {
                            maxThings = 5;
                        }
                        leftBottom5.y += 5;
                    }

                    if (goodsList.Length > 1) {
                        if (maxThings > 1) {
                            // Centres a full row: with 3 per row, xOff = -(2 × 8) / 2 = -8, so the
                            // columns sit at -8, 0 and +8.
                            xOff = -(((maxThings - 1) * 8) / 2f);
                        }
                        // The integer division happens before Ceil, so the rows above the first
                        // are counted by truncation. With 5 types and 3 per row, (5 - 1) / 3 = 1
                        // and yOff = 2.
                        yOff = 2f * Mathf.Ceil((goodsList.Length - 1) / maxThings);
                    }

                    for (int i = 0; i < goodsList.Length; i++) {
                        // Cells are 8 units apart and rows step down 8. For 5 types, 3 per row,
                        // the positions are (-8, 2), (0, 2), (8, 2), then (-8, -6) and (0, -6).
                        Vector3 multipleOff = new Vector3(xOff + (multipleCurIndex * 8), yOff - (8 * multipleCurLevel), 0);
                        pfWorldGoods4 = UnityEngine.Object.Instantiate(Resource_Loader.Load("pfWorldGoodsBitmap", null), leftBottom5 + multipleOff, Quaternion.identity);
                        pfWorldGoods4.Find("Sprite").GetComponent<SpriteRenderer>().sprite = goodsList[i].sprite;
                        pfWorldGoods4.Find("Sprite").localScale = goodsList[i].spriteScaleNormalized * 10f;
                        BitmapFontLabel countLabel = pfWorldGoods4.Find("Text").GetComponent<BitmapFontLabel>();
                        countLabel.SetFont(Dont_Destroy_Creator.bitmapFont_20000);
                        countLabel.SortingLayer = "Buildings";
                        countLabel.SortingOrder = 10;
                        countLabel.SetText("" + marketplace.GetStorageCount(goodsList[i]));
                        // Copies the goods type so the closure does not read goodsList[i] through
                        // the shared loop variable after the loop has moved on.
                        GoodsType tmpGoods = goodsList[i];
                        updateWorldGoods += () => {
                            countLabel.SetText("" + marketplace.GetStorageCount(tmpGoods));
                        };

                        mapSprites.Add(pfWorldGoods4);

                        // After maxThings columns the grid wraps to the next row down.
                        multipleCurIndex++;
                        if (multipleCurIndex == maxThings) {
                            multipleCurLevel++;
                            multipleCurIndex = 0;
                        }
                    }

                    break;
                // The construction building gets its overlay, a click, the upgrade overlay, a
                // no-input-route icon and storage-style entrances.
                case Building.Type.Construction:
                    // Main Sprite
                    worldPos = building.GetCenterWorldPosition();
                    Transform pfConstruction = UnityEngine.Object.Instantiate(GameHandler.instance.pfConstruction, worldPos, Quaternion.identity);
                    mapSprites.Add(pfConstruction);
                    pfConstruction.GetComponent<BoxCollider2D>().size = new Vector3(building.GetWidth() * 10, building.GetHeight() * 10, 1);

                    Building_Construction construction = (Building_Construction)building;
                    pfConstruction.GetComponent<Overlay_Construction>().SetBuilding(construction);

                    pfConstruction.GetComponent<Button_Sprite>().ClickFunc = () => {
                        // Show Construction
                        if (UICanvas.IsPointerOverGameObject()) {
                            return;
                        }
                        if (!GameHandler.IsBuildModeIdle()) {
                            return;
                        }
                        if (SelectBuilding != null) {
                            SelectBuilding(construction);
                        } else {
                            Window_Construction.Show(construction);
                        }
                    };

                    // Upgrade Sprite
                    upgradeTrans = pfConstruction.Find("Upgrade");
                    updateWorldGoods += () => {
                        if (construction.tier == 0) {
                            // No Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(false);
                        }
                        else {
                            // Upgrade Sprite
                            upgradeTrans.gameObject.SetActive(true);

                            SpriteRenderer upgradeSprite = upgradeTrans.GetComponent<SpriteRenderer>();
                            switch (construction.tier) {
                                case 1:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual2;
                                    break;
                                case 2:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual3;
                                    break;
                                case 3:
                                    upgradeSprite.sprite = SpriteHolder.i.upgradeVisual4;
                                    break;
                            }
                        }
                    };

                    // No Input Sprite
                    GameObject noInputIcon5 = pfConstruction.Find("NoInputIcon").gameObject;

                    updateWorldGoods += () => {
                        noInputIcon5.SetActive(!construction.HasInputRoute());
                    };

                    // Entrance
                    specPosList = building.GetSpecialPositionsUsed();
                    foreach (SpecialPosition specialPosition in specPosList) {
                        // Add Sprites to special Position
                        worldPos = specialPosition.GetWorldVector();

                        // Same four entrance offsets as storages, with Left as the default for any
                        // other direction.
                        switch (specialPosition.dir) {
                            default:
                                pfConstruction = UnityEngine.Object.Instantiate(GameHandler.instance.pfEntrance_Construction_L, worldPos + new Vector3(-6.77f, 0), Quaternion.identity);
                                break;
                            case SpecialPosition.Dir.Right:
                                pfConstruction = UnityEngine.Object.Instantiate(GameHandler.instance.pfEntrance_Construction_R, worldPos + new Vector3(+6.57f, 0), Quaternion.identity);
                                break;
                            case SpecialPosition.Dir.Up:
                                pfConstruction = UnityEngine.Object.Instantiate(GameHandler.instance.pfEntrance_Construction_U, worldPos + new Vector3(0, +6.38f), Quaternion.identity);
                                break;
                            case SpecialPosition.Dir.Down:
                                pfConstruction = UnityEngine.Object.Instantiate(GameHandler.instance.pfEntrance_Construction_D, worldPos + new Vector3(0, -5.16f), Quaternion.identity);
                                break;
                        }

                        mapSprites.Add(pfConstruction);
                    }
                    break;
            }
        }

        // Runs every new refresher once straight away, so counters and icons show the current
        // state without waiting for the next Time_Tick.
        if (updateWorldGoods != null) {
            updateWorldGoods();
        }
    }
    /// <summary>
    /// Redraws all worker routes. Each gets a coloured circle on its source building, a scrolling
    /// dash stretched toward its target and goods icons on the circle. Earlier route visuals are
    /// destroyed first.
    /// </summary>
    public static void PrintRouteVisuals() {
        HideRouteVisuals();

        // Resetting the colour sequence gives each route the same colour on every redraw, as long
        // as the route list order is unchanged.
        MyUtils.ResetSequencialColors();
        
        // Draw Routes
        foreach (WorkerRoute workerRoute in WorkerRoute.instanceList) {
            Color tempColor = MyUtils.GetSequencialColor();

            // From
            Transform routeTrans = UnityEngine.Object.Instantiate(GameHandler.instance.pfRouteVisual_Circle, workerRoute.from.GetCenterWorldPosition(), Quaternion.identity);
            routeVisualTransforms.Add(routeTrans);

            SpriteRenderer background = routeTrans.Find("Background").GetComponent<SpriteRenderer>();
            background.color = tempColor;

            // Dash
            Transform dash = UnityEngine.Object.Instantiate(GameHandler.instance.pfRouteVisual_Dash, workerRoute.from.GetCenterWorldPosition(), Quaternion.identity);
            routeVisualTransforms.Add(dash);

            // Magic Numbers
            // Size = Begin -> End
            float dist = Vector3.Distance(workerRoute.from.GetCenterWorldPosition(), workerRoute.to.GetCenterWorldPosition());
            // The dash is stretched to the distance and its texture tiled once per 10 units. From
            // (0, 0) to (30, 40) the distance is 50, the x scale 50 and the tiling 5.
            Transform spriteTrans = dash.Find("Sprite");
            MeshRenderer meshRenderer = spriteTrans.GetComponent<MeshRenderer>();
            meshRenderer.material.mainTextureScale = new Vector2(dist / 10, 1);
            meshRenderer.material.color = tempColor;
            dash.localScale = new Vector3(dist, 1, 1);

            // Sort above Buildings
            meshRenderer.sortingLayerName = "Buildings";
            meshRenderer.sortingOrder = 18;
            
            // Rotation
            // End with Begin
            Vector3 dis = workerRoute.to.GetCenterWorldPosition() - workerRoute.from.GetCenterWorldPosition();
            // Rotates the dash toward the target; the example above gives atan2(40, 30) ≈ 53.13°.
            float angle = Mathf.Atan2(dis.y, dis.x) * Mathf.Rad2Deg;
            dash.localEulerAngles = new Vector3(0, 0, angle);

            // Dynamic Flow
            Material uvSprite = meshRenderer.material;
            Vector2 curUV = new Vector2(0f, 0);
            // Scrolls the texture 0.7 units per second toward negative x each frame. The updater
            // returns true, ending itself, once the dash has been destroyed, which Unity's null
            // comparison reports.
            FunctionUpdater.NewFunc(() => {
                if (dash == null) {
                    return true;
                }
                curUV.x -= Time.deltaTime * 0.7f;
                uvSprite.mainTextureOffset = curUV;
                return false;
            }, "");

            // Goods
            List<Goods> goodsList = workerRoute.goodsList;

            if (goodsList.Count > 0) {
                // Turns on the child group named after the number of goods and fills its children
                // in order. The prefab needs a Goods_N group with at least N children for every
                // route size used.
                routeTrans.Find("Goods_" + goodsList.Count).gameObject.SetActive(true);
                int i = 0;
                foreach (Transform goodsGD in routeTrans.Find("Goods_" + goodsList.Count)) {
                    goodsGD.GetComponent<SpriteRenderer>().sprite = goodsList[i].GetSprite();
                    goodsGD.localScale = goodsList[i].type.spriteScaleNormalized * 10f;
                    i++;
                }
            }

        }
    }
    /// <summary>
    /// Destroys every route visual and empties the list. Their scroll updaters end on the next
    /// frame, when they see the destroyed dash.
    /// </summary>
    public static void HideRouteVisuals() {
        foreach (Transform routeVisualTransform in routeVisualTransforms) {
            UnityEngine.Object.Destroy(routeVisualTransform.gameObject);
        }
        routeVisualTransforms.Clear();
    }
    /// <summary>
    /// Preview of a route still being dragged: a circle on the source building and a dash that
    /// follows the mouse every frame until HideRouteGhost destroys it.
    /// </summary>
    public static void PrintRouteGhost(Building from) {
        HideRouteGhost();

        MyUtils.ResetSequencialColors();
        Color tempColor = MyUtils.GetSequencialColor();

        // From
        Transform routeTrans = UnityEngine.Object.Instantiate(GameHandler.instance.pfRouteVisual_Circle, from.GetCenterWorldPosition(), Quaternion.identity);
        routeGhostTransforms.Add(routeTrans);

        SpriteRenderer background = routeTrans.Find("Background").GetComponent<SpriteRenderer>();
        background.color = tempColor;

        // Dash
        Transform dash = UnityEngine.Object.Instantiate(GameHandler.instance.pfRouteVisual_Dash, from.GetCenterWorldPosition(), Quaternion.identity);
        routeGhostTransforms.Add(dash);

        Transform spriteTrans = dash.Find("Sprite");
        MeshRenderer meshRenderer = spriteTrans.GetComponent<MeshRenderer>();
        meshRenderer.material.color = tempColor;

        // Sort above Buildings
        meshRenderer.sortingLayerName = "Buildings";
        meshRenderer.sortingOrder = 18;

        // Dynamic Flow
        Material uvSprite = meshRenderer.material;
        Vector2 curUV = new Vector2(0f, 0);
        FunctionUpdater.NewFunc(() => {
            if (dash == null) {
                return true;
            }
            curUV.x -= Time.deltaTime * 0.7f;
            uvSprite.mainTextureOffset = curUV;

            // Set the Position
            // updatePosition
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Each frame recomputes length, tiling and angle from the source centre to the mouse
            // world position, using the same 1-per-10-units tiling as fixed routes.
            float tempDistance = Vector3.Distance(from.GetCenterWorldPosition(), mousePosition);
            uvSprite.mainTextureScale = new Vector2(tempDistance / 10, 1);
            dash.localScale = new Vector3(tempDistance, 1, 1);

            Vector3 center = mousePosition - from.GetCenterWorldPosition();
            float angle = Mathf.Atan2(center.y, center.x) * Mathf.Rad2Deg;
            dash.localEulerAngles = new Vector3(0, 0, angle);

            return false;
        }, "");
    }
    /// <summary>
    /// Preview of a route whose target is already chosen: drawn once like a fixed route, with only
    /// the texture scrolling afterwards.
    /// </summary>
    public static void PrintRouteGhost(Building from, Building to) {
        HideRouteGhost();

        MyUtils.ResetSequencialColors();
        Color tempColor = MyUtils.GetSequencialColor();

        // From
        Transform routeTrans = UnityEngine.Object.Instantiate(GameHandler.instance.pfRouteVisual_Circle, from.GetCenterWorldPosition(), Quaternion.identity);
        routeGhostTransforms.Add(routeTrans);

        SpriteRenderer background = routeTrans.Find("Background").GetComponent<SpriteRenderer>();
        background.color = tempColor;

        // Dash
        Transform dash = UnityEngine.Object.Instantiate(GameHandler.instance.pfRouteVisual_Dash, from.GetCenterWorldPosition(), Quaternion.identity);
        routeGhostTransforms.Add(dash);

        // Magic Numbers
        // Size = Begin -> End
        float dist = Vector3.Distance(from.GetCenterWorldPosition(), to.GetCenterWorldPosition());
        Transform spriteTrans = dash.Find("Sprite");
        MeshRenderer meshRenderer = spriteTrans.GetComponent<MeshRenderer>();
        meshRenderer.material.mainTextureScale = new Vector2(dist / 10, 1);
        meshRenderer.material.color = tempColor;
        dash.localScale = new Vector3(dist, 1, 1);

        // Sort above Buildings
        meshRenderer.sortingLayerName = "Buildings";
        meshRenderer.sortingOrder = 18;

        // Rotation
        // End with Begin
        Vector3 dis = to.GetCenterWorldPosition() - from.GetCenterWorldPosition();
        float angle = Mathf.Atan2(dis.y, dis.x) * Mathf.Rad2Deg;
        dash.localEulerAngles = new Vector3(0, 0, angle);

        // Dynamic Flow
        Material uvSprite = meshRenderer.material;
        Vector2 curUV = new Vector2(0f, 0);
        FunctionUpdater.NewFunc(() => {
            if (dash == null) {
                return true;
            }
            curUV.x -= Time.deltaTime * 0.7f;
            uvSprite.mainTextureOffset = curUV;
            return false;
        }, "");
    }
    /// <summary>
    /// Destroys every route preview; their updaters then stop because their dash is gone.
    /// </summary>
    public static void HideRouteGhost() {
        foreach (Transform routeGhostTrans in routeGhostTransforms) {
            UnityEngine.Object.Destroy(routeGhostTrans.gameObject);
        }
        routeGhostTransforms.Clear();
    }
    /// <summary>
    /// Clearing the start makes the RoadGhost updater return true and end on its next frame; the
    /// drawn tiles are removed at once.
    /// </summary>
    public static void StopRoadGhost() {
        roadGhostStart = null;
        HideRoadGhost();
    }
    /// <summary>
    /// Starts a road-drag preview from the tile under the mouse. Each frame it shows the road path
    /// to the tile now under the mouse, while both tiles lie on the same island.
    /// </summary>
    public static void ShowRoadGhost() {
        StopRoadGhost();
        Pathfinding.Pos _start = new Pathfinding.Pos(0, 0);

        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // World to tile: divide by 10 and round. The mouse at (47, -12) gives tile (5, -1).
        _start = new Pathfinding.Pos(Mathf.RoundToInt(mousePosition.x / 10), Mathf.RoundToInt(mousePosition.y / 10));
        roadGhostStart = _start;

        // Stops any earlier RoadGhost updater by name, so only one preview runs at a time.
        FunctionUpdater.StopFunc("RoadGhost");
        Pathfinding.Pos lastPos = new Pathfinding.Pos(0,0);
        MapManager.PositionInfo positionInfoGhostStart;
        // The start tile's island info is looked up once here; a start off the map disables
        // drawing for the whole drag.
        bool hasPositionInfoGhostStart = MapManager.TryGetPositionInfoGlobal(_start.x, _start.y, out positionInfoGhostStart);
        FunctionUpdater.NewFunc(
            () => {
                // ONLY if mouse is over a position
                if (roadGhostStart == null) {
                    return true;
                }

                Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Pathfinding.Pos pos = new Pathfinding.Pos(Mathf.RoundToInt(mousePos.x / 10), Mathf.RoundToInt(mousePos.y / 10));

                // Redraws only when the mouse enters a different tile, not on every frame.
                if (pos != lastPos) {
                    lastPos = pos;
                    HideRoadGhost();

                    MapManager.PositionInfo positionInfoGhostEnd;
                    bool hasPositionInfoGhostEnd = MapManager.TryGetPositionInfoGlobal(lastPos.x, lastPos.y, out positionInfoGhostEnd);
                    // Both ends must lie on the map and on the same island. Otherwise the old
                    // preview stays cleared and nothing new is drawn.
                    if (hasPositionInfoGhostStart && hasPositionInfoGhostEnd) {
                        if (positionInfoGhostStart.islandId == positionInfoGhostEnd.islandId) {
                            PrintRoadGhost(positionInfoGhostStart, positionInfoGhostEnd);
                        }
                    }
                }

                return false;
            }, "RoadGhost"
        );
    }
    /// <summary>
    /// Converts both ends to island-local tiles, asks Building.GetRoadDrag for the path, then
    /// places a ghost tile at each path cell converted back to global world units.
    /// </summary>
    public static void PrintRoadGhost(MapManager.PositionInfo positionInfoGhostStart, MapManager.PositionInfo positionInfoGhostEnd) {
        Pathfinding.Pos posStart = new Pathfinding.Pos(positionInfoGhostStart.localX, positionInfoGhostStart.localY);
        Pathfinding.Pos posEnd = new Pathfinding.Pos(positionInfoGhostEnd.localX, positionInfoGhostEnd.localY);
        List<Pathfinding.Pos> rList = Building.GetRoadDrag(posStart, posEnd, positionInfoGhostStart.islandId);

        Pathfinding.Pos origin = MapManager.GetOrigin(positionInfoGhostStart.islandId);

        foreach(Pathfinding.Pos pos in rList) {
            // Local path cell plus the island origin gives the global tile, which is then scaled
            // by 10 for its world position.
            Pathfinding.Pos pGlobal = new Pathfinding.Pos(pos.x + origin.x, pos.y + origin.y);

            Transform sprite = UnityEngine.Object.Instantiate(GameHandler.instance.pfRoadGhost, new Vector3(pGlobal.x * 10, pGlobal.y * 10), Quaternion.identity);
            roadGhostTransforms.Add(sprite);
        }
    }
    public static void HideRoadGhost() {
        foreach (Transform roadGhostTransform in roadGhostTransforms) {
            UnityEngine.Object.Destroy(roadGhostTransform.gameObject);
        }
        roadGhostTransforms.Clear();
    }

    // Building Input Stuff
    public static void SetSelectBuilding(MyUtils.DelVoid_Building newSelectBuilding) {
        // Pass a delegate to put building clicks into picking mode, or null to return to opening
        // building windows.
        SelectBuilding = newSelectBuilding;
    }

    /// <summary>
    /// Shows only plain workers as "count/max"; both numbers include the ten base workers.
    /// </summary>
    public static string GetWorkerCountString() {
        return workerCount.workerCount + "/" + workerCountMax.workerCount;
    }

    public static Structs.WorkerTypesInt GetWorkerCount() {
        return workerCount;
    }

    public static Structs.WorkerTypesInt GetWorkersUsed() {
        return workersUsed;
    }

    /// <summary>
    /// Idle workers per type: totals minus those in use.
    /// </summary>
    public static Structs.WorkerTypesInt GetWorkersAvailable() {
        return workerCount - workersUsed;
    }

    /// <summary>
    /// Compares with the total researcher count, not the researchers left idle.
    /// </summary>
    public static bool HasEnoughResearchers(int researchers) {
        return researchers <= workerCount.researcherCount;
    }

    public static bool HasWorkersAvailable(Structs.WorkerTypesInt workers) {
        return workers <= GetWorkersAvailable();
    }

    /// <summary>
    /// Delegates to the struct's helper on idle workers, which by its name skips zero entries; its
    /// exact rule is set there.
    /// </summary>
    public static bool HasWorkersAvailableIgnoreZero(Structs.WorkerTypesInt workers) {
        return Structs.WorkerTypesInt.HasWorkersAvailableIgnoreZero(GetWorkersAvailable(), workers);
    }

    /// <summary>
    /// Returns false at the first check that fails: goods stocked in the construction building,
    /// then free workers, then gold, then tokens. Goods are checked one entry at a time against the
    /// construction building.
    /// </summary>
    public static bool CanAffordCost(Structs.Cost cost) {
        // Goods
        Goods[] goodsList = cost.goodsList;
        foreach (Goods goodSingle in goodsList) {
            if (!Building_Construction.instance.HasGoods(goodSingle)) {
                return false;
            }
        }

        // Workers
        if (HasWorkersAvailableIgnoreZero(cost.workers)) {

        }
        else {
            return false;
        }

        // Money
        if (Money.CanAfford(cost.gold)) {

        }
        else {
            return false;
        }

        // Tokens
        if (!Building_Main.HasTokens(cost.tokenCost)) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Puts the goods back into the construction building. Tokens and gold are not refunded here.
    /// </summary>
    public static void ReturnCost(Structs.Cost cost, myNameSpace.Money_Event moneyEvent) {
        // Goods
        Goods[] goodsList = cost.goodsList;
        foreach (Goods goodSingle in goodsList) {
            Building_Construction.instance.AddGoods(goodSingle);
        }

        // Workers (Always free!)
    }

    /// <summary>
    /// Takes the goods from the construction building and spends the tokens, then returns the same
    /// cost object. Callers should confirm CanAffordCost first, since no checks are made here.
    /// </summary>
    public static Structs.Cost SpendCost(Structs.Cost cost, myNameSpace.Money_Event moneyEvent) {
        // Goods
        Goods[] goodsList = cost.goodsList;
        foreach (Goods goodSingle in goodsList) {
            Building_Construction.instance.GrabGoods(goodSingle);
        }

        // Workers (Always free!)

        // Tokens
        Building_Main.SpendTokens(cost.tokenCost);

        return cost;
    }

    /// <summary>
    /// Unlocks the researcher UI. Unless silent, it posts an info message, but only in the listed
    /// scenarios. It then broadcasts Researchers_Available and fires the scenario Worker_Available
    /// trigger with the silent flag.
    /// </summary>
    public static void ResearchersAvailable(bool silent) {
        UIButtonsLeft.ResearchersAvailable(silent);

        if (!silent) {
            if (Scenario_Info.sMapInfo.scenarioName == "dRobotSupplier" || Scenario_Info.sMapInfo.scenarioName == "dBestEmployer" || Scenario_Info.sMapInfo.scenarioName == "dJeweler" || Scenario_Info.sMapInfo.scenarioName == "dBuildingBasics" || Scenario_Info.sMapInfo.scenarioName == "dMakinMoney" || Scenario_Info.sMapInfo.scenarioName == "dCraftingBlueprints") {
                SideMessages.Add_Message(SideMessages.Thumb.Info, "Researchers now available!");
            }
        }

        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Researchers_Available);
        Scenario_Event.Trigger(Scenario_Event.TriggerType.Worker_Available, null, silent);
    }

    /// <summary>
    /// Same flow as ResearchersAvailable for engineers, without the side message.
    /// </summary>
    public static void EngineersAvailable(bool silent) {
        UIButtonsLeft.EngineersAvailable(silent);

        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Engineers_Available);
        Scenario_Event.Trigger(Scenario_Event.TriggerType.Worker_Available, null, silent);
    }

    /// <summary>
    /// Same flow for experts, also without the side message.
    /// </summary>
    public static void ExpertsAvailable(bool silent) {
        UIButtonsLeft.ExpertsAvailable(silent);

        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Experts_Available);
        Scenario_Event.Trigger(Scenario_Event.TriggerType.Worker_Available, null, silent);
    }

    public static void LabAvailable(bool silent) {
        UIButtonsLeft.LabAvailable(silent);
    }

    /// <summary>
    /// Average over the five day buckets, using integer division: 3, 4, 0, 5 and 2 sum to 14,
    /// giving 2. The buckets must exist and goodsType must be a storage type, because the
    /// dictionary indexer throws for a missing key.
    /// </summary>
    public static int GetGlobalSupply(GoodsType goodsType) {
        return (globalSupply[0][goodsType] + globalSupply[1][goodsType] + globalSupply[2][goodsType] + globalSupply[3][goodsType] + globalSupply[4][goodsType]) / 5;
    }

    public static int GetGlobalDemand(GoodsType goodsType) {
        return (globalDemand[0][goodsType] + globalDemand[1][goodsType] + globalDemand[2][goodsType] + globalDemand[3][goodsType] + globalDemand[4][goodsType]) / 5;
    }

    /// <summary>
    /// Adds one to today's bucket. It does nothing before First_Tick has built the buckets, or for
    /// goods types outside the storage set.
    /// </summary>
    public static void GlobalSupply(GoodsType goodsType) {
        if (globalSupply == null) {
            return;
        }

        int index = Clock.date % 5;

        if (globalSupply[index].ContainsKey(goodsType)) {
            globalSupply[index][goodsType]++;
        }
    }

    /// <summary>
    /// Adds amount, default 1, to today's demand bucket under the same null and key guards as
    /// GlobalSupply.
    /// </summary>
    public static void GlobalDemand(GoodsType goodsType, int amount = 1) {
        if (globalDemand == null) {
            return;
        }

        int index = Clock.date % 5;

        if (globalDemand[index].ContainsKey(goodsType)) {
            globalDemand[index][goodsType] += amount;
        }
    }

    /// <summary>
    /// Transforms owned by this class. Each Print method destroys and clears its list before
    /// refilling it, and Init creates all four.
    /// </summary>
    private static List<Transform> mapSprites, routeVisualTransforms, routeGhostTransforms, roadGhostTransforms;
    /// <summary>
    /// Tile where the current road drag began. Null means no drag is active, which is also what
    /// ends the RoadGhost updater.
    /// </summary>
    private static Pathfinding.Pos? roadGhostStart = null;
}

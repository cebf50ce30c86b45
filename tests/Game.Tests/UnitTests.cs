/*
 * Drives units and airships frame by frame through the TestGame helpers and checks where they end
 * up and what goods moved. The first test builds its own three-node graph and a lone pathfinder;
 * the others start the default new game, place buildings with typed key and tile commands, and
 * then wait with RunUntil, each wait capped by a frame count so a stalled unit fails the test
 * instead of hanging it. Results are read back through static lists such as
 * WorkerRoute.instanceList and Building_Construction.airshipList.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestGame;

// Units and airships, frame by frame: they walk and fly, and the goods they carry move between buildings.
public class UnitTests {

    [Fact]
    public void AUnitWalksItsPathNodeByNodeAndCallsBackOnceOnArrival() {
        Boot();
        Pathfinding graph = new Pathfinding(false);
        // The path turns at the corner, so arrival needs both links to be walked.
        PathNode start = graph.AddNode_Instance(0, 0), corner = graph.AddNode_Instance(3, 0), end = graph.AddNode_Instance(3, 2);
        start.AddConnection(corner);
        corner.AddConnection(end);
        GameObject unit = new GameObject("Unit");
        UnitPathfinder pathfinder = unit.AddComponent<UnitPathfinder>();
        pathfinder.Setup(start, graph);
        pathfinder.SetSpeed(40f);
        List<object> arrivals = new List<object>();
        pathfinder.QueueSend(end, (type, obj) => arrivals.Add(type + " " + obj), UnitMovementCallbackType.WorkerRoute_To);
        // 40 units a second at 30 frames a second: 40 units walked after 30 frames, 30 along the first link.
        Host.Run("frames 30");
        Assert.True(Vector3.Distance(new Vector3(30, 10), unit.transform.position) < .01f);
        Assert.Empty(arrivals);
        // The asserted (30, 10) puts the corner 30 units from the start, and the second link is 20
        // more, so 50 units take 37.5 frames; the extra frames check that nothing fires again
        // after arrival.
        Host.Run("frames 60");
        // One entry, type then node, proves the callback ran exactly once.
        Assert.Equal(new object[] { "WorkerRoute_To " + end }, arrivals);
        Assert.Equal(end.vector, unit.transform.position);
        Assert.Same(end, pathfinder.GetCurrentNode());
        Assert.True(pathfinder.isIdle);
    }

    [Fact]
    public void ARouteWorkerCarriesGoodsToAnotherStorageAndARemovedOneStillDeliversItsLoad() {
        NewGame();
        Run("key E"); Tiles(16, 6, 16, 8);
        // The right click ends the storage build mode before frames run.
        Run("key F"); Tiles(14, 2); Run("tile 0 0 1");
        Building from = B("Delivery Storage"), to = B("Storage 2");
        GoodsType vegetables = G("dVegetables");
        // The route is made only after Storage 2 is built.
        Assert.True(RunUntil(() => !to.IsUnderConstruction(), 900));
        // Window_NewRoute's call.
        WorkerRoute route = new WorkerRoute(from, to, new List<Goods> { new Goods(vegetables, 1) }, WorkerRoute.Type.Normal, true, true, WorkerRoute.Tier.Worker);
        Assert.True(RunUntil(() => to.GetStorageCount(vegetables) == 2, 2700));
        Assert.True(RunUntil(() => from.GetStorageCount(vegetables) == 17, 900));
        // A route window's remove-worker button: the last worker goes, and with it the route.
        route.DelWorker(true);
        Assert.Empty(WorkerRoute.instanceList);
        // The walking unit outlives its route, so the load it held at removal still arrives:
        // Storage 2 goes from 2 to 3, and Delivery Storage stays at 17.
        Assert.True(RunUntil(() => UnitWorkerRoute.instanceList.Count == 0, 900));
        Assert.Equal(3, to.GetStorageCount(vegetables));
        Assert.Equal(17, from.GetStorageCount(vegetables));
    }

    [Fact]
    public void AMarketplaceTransporterCarriesVegetablesToTheHouseAndComesBack() {
        NewGame();
        BuildColony();
        Building_Marketplace market = (Building_Marketplace)B("Marketplace 1");
        Building house = B("Worker House 1");
        GoodsType vegetables = G("dVegetables");
        Assert.True(RunUntil(() => market.unitList.Count > 0, 5400));
        UnitMarketplaceTransporter transporter = market.unitList[0];
        Assert.Same(house, transporter.house);
        int inHouse = house.GetStorageCount(vegetables);
        Assert.True(RunUntil(() => transporter.GetGoods() == null, 900));
        Assert.Equal(inHouse + 1, house.GetStorageCount(vegetables));
        // A transporter leaves the list only once it is back at the marketplace.
        Assert.True(RunUntil(() => !market.unitList.Contains(transporter), 900));
        Assert.Equal(2, market.idleTransporters);
    }

    [Fact]
    public void AConstructionAirshipFliesToAQueuedBuildingCompletesItAndFliesHome() {
        NewGame();
        AirshipConstruction airship = Building_Construction.airshipList[0];
        Vector3 home = airship.transform.position;
        Run("key F"); Tiles(14, 2); Run("tile 0 0 1");
        Building storage = B("Storage 2");
        Assert.True(storage.IsUnderConstruction());
        // Placing the storage queues it for the airship at once, before any frame runs.
        Assert.True(airship.IsGoingTo(storage));
        Assert.True(RunUntil(() => !storage.IsUnderConstruction(), 900));
        // Only x is compared, so the airship's height at the building is not checked.
        Assert.Equal(storage.GetAirshipPosition().x, airship.transform.position.x);
        Assert.True(RunUntil(airship.IsIdle, 900));
        Assert.Equal(home, airship.transform.position);
    }
}

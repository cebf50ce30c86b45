/*
 * Drives worker routes and building windows as a player would, by drags between tiles, clicks on
 * world sprites and on UI paths under the canvas, and key presses, then checks the routes,
 * workers, tokens and window text that result. A drag either waits for a confirm window or opens
 * the goods picker, and rows in the storage, route-list and waste-disposal windows then edit the
 * route. Upgrades are reached by completing tier research and granting tokens directly. Window
 * text is read through Host.Run("show ..."), whose output holds each object's name, screen
 * position and quoted text.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

// Worker routes through their windows, and the building windows a click on a building opens.
public class RouteWindowTests {

    /// <summary>
    /// Every window path below starts with this prefix, trailing slash included, so paths are
    /// joined by plain concatenation.
    /// </summary>
    const string Canvas = "GameHandler/UI/Canvas/";

    // Clicks the Sprite of the index-th goods item of a goods grid as "click" would: the items
    // share one name, so no path tells them apart.
    static void ClickGoodsItem(string grid, int index) {
        // Cast<Transform>() walks the grid's direct children in sibling order, so index counts
        // items as laid out; ElementAt throws if the grid has fewer than index + 1 items.
        Click(Host.Find(grid).transform.Cast<Transform>().ElementAt(index).Find("Sprite"));
    }

    static List<GoodsType> Goods(WorkerRoute route) {
        // ConvertAll keeps the route's order and any repeats, so assertions compare the exact
        // ordered list of types, not a set.
        return route.goodsList.ConvertAll(goods => goods.type);
    }

    [Fact]
    public void ADraggedRouteWithFourGoodsWaitsForTheConfirmWindow() {
        NewGame();
        DragRoute(5, 3, 5, 13);
        string confirm = Canvas + "pfWindow_NewRouteConfirm(Clone)";
        // Right after the drag no route exists yet; only the confirm button creates it.
        Assert.Empty(WorkerRoute.instanceList);
        // The show line pins both the To label's screen position and its text.
        Assert.Contains("To (606.7,393.3) \"Construction\"", Host.Run("show " + confirm));
        Run("click " + confirm + "/ConfirmBtn");
        WorkerRoute route = Assert.Single(WorkerRoute.instanceList);
        Assert.Same(B("Delivery Storage"), route.from);
        Assert.Same(B("Construction"), route.to);
        Assert.Equal(GoodsType.constructionTypes, Goods(route));
        // Find returns null here, so the confirm window is destroyed after confirming, unlike the
        // goods picker, which is only hidden.
        Assert.Null(Host.Find(confirm));
    }

    [Fact]
    public void ADragBetweenStoragesOpensTheGoodsPickerWhichBuildsTheChosenRouteWithItsWorkers() {
        NewGame();
        BuildColony();
        DragRoute(5, 3, 15, 3);
        string window = Canvas + "Window_NewRoute";
        Assert.True(Host.Find(window).activeSelf);
        ClickGoodsItem(window + "/GoodsContainer", 4);
        // Items 4 and 0 come out as vegetables then wood, so the route keeps the order in which
        // types were picked.
        ClickGoodsItem(window + "/GoodsContainer", 0);
        // A type already picked is not added twice.
        ClickGoodsItem(window + "/GoodsContainer", 4);
        // One added worker on top of the route's first gives the 2 checked below.
        Run("click " + window + "/Workers/AddWorkerBtn", "click " + window + "/ConfirmBtn");
        WorkerRoute route = Assert.Single(WorkerRoute.instanceList);
        Assert.Same(B("Storage 2"), route.to);
        Assert.Equal(new[] { G("dVegetables"), G("dWood") }, Goods(route));
        Assert.Equal(2, route.GetWorkerCount());
        Assert.False(Host.Find(window).activeSelf);
    }

    [Fact]
    public void TheRouteRowOfAStorageWindowAddsAndRemovesWorkersEditsGoodsUpgradesAndCentersOnTheOtherEnd() {
        NewGame();
        BuildColony();
        DragRoute(23, 20, 5, 3);
        WorkerRoute route = Assert.Single(WorkerRoute.instanceList);
        Run("click pfStorage(Clone)");
        string row = Canvas + "pfWindow_Storage(Clone)/RouteContainer/Container/Route1/";
        Run("click " + row + "AddWorkerBtn");
        Assert.Equal(2, route.GetWorkerCount());
        Run("click " + row + "DelWorkerBtn");
        Assert.Equal(1, route.GetWorkerCount());
        // Editing opens the same Window_NewRoute used for a new route, with its title changed.
        Run("click " + row + "EditGoodsBtn");
        Assert.Contains("\"EDIT ROUTE\"", Host.Run("show " + Canvas + "Window_NewRoute/Title"));
        ClickGoodsItem(Canvas + "Window_NewRoute/GoodsContainer", 4);
        Run("click " + Canvas + "Window_NewRoute/ConfirmBtn");
        // Wood was already on the route and vegetables were picked in the editor, so the new type
        // goes after the existing one.
        Assert.Equal(new[] { G("dWood"), G("dVegetables") }, Goods(route));
        // The pointer rests on the window, away from the screen's scrolling edges.
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2);
        // The camera moves over frames, so 120 frames pass before its distance to Wood 1 is
        // checked against 2 world units.
        Run("click " + row + "CenterBuilding", "frames 120");
        Assert.True(Vector2.Distance(Camera.main.transform.position, B("Wood 1").GetCenterWorldPosition()) < 2);
        // Tier 2 researched (the lab's call) and a green token crafted (Main's).
        Research.ResearchCompleted(Research.GetResearchSingle("sTier2"), true);
        Building_Main.AddToken(1, 1);
        // The storage window is opened again before upgrading, and the upgrade keeps the single
        // worker left after DelWorkerBtn.
        Run("click pfStorage(Clone)", "click " + row + "UpgradeBtn");
        Assert.Equal(WorkerRoute.Tier.Cart, route.GetTier());
        Assert.Equal(0, Building_Main.token1);
        Assert.Equal(1, route.GetWorkerCount());
    }

    [Fact]
    public void TheRouteListOpensWithXAndItsLastWorkerRemovedDeletesTheRoute() {
        NewGame();
        BuildColony();
        DragRoute(23, 20, 14, 2);
        Run("key X");
        string row = Canvas + "Window_RouteList/Container/Container/pfWindow_RouteList_Item(Clone)/";
        Assert.Contains("\"Wood 1\"", Host.Run("show " + row + "From"));
        Run("click " + row + "AddWorkerBtn");
        Assert.Equal(2, WorkerRoute.instanceList[0].GetWorkerCount());
        Assert.Contains("Workers (606.7,393.3) \"2\"", Host.Run("show " + row + "Workers"));
        // Two removals take the route from 2 workers to 0; the route and its row in the list are
        // then both gone.
        Run("click " + row + "DelWorkerBtn", "click " + row + "DelWorkerBtn");
        Assert.Empty(WorkerRoute.instanceList);
        Assert.Null(Host.Find(row));
    }

    [Fact]
    public void TheColonizeButtonShowsTheMissingTokenAndOnceItIsThereBuildsAPortAndSendsAShip() {
        Sandbox();
        string colonize = "pfColonizeBtn(Clone)/Sprite";
        // The pointer over the button shows the cost on the left, the token missing in red.
        EngineLoop.Hover(Host.Find(colonize));
        string token = Canvas + "LeftBar/LeftCostBar/Token1";
        // The exact show text is compared, so this pins the position (640,360) of both objects and
        // a cost of 1 token.
        Assert.Equal("Token1 (640,360)\n  Text (640,360) \"1\"\n", Host.Run("show " + token));
        // Red (1, .25, .25) is checked while no token is held, the cost the player cannot yet pay.
        Assert.Equal(new Color(1f, .25f, .25f), Host.Find(token + "/Text").GetComponent<UnityEngine.UI.Text>().color);
        Run("click " + colonize);
        Assert.False(MapManager.IsIslandColonized(1));
        // A refused click leaves the island uncolonized and also hides the cost bar.
        Assert.False(Host.Find(Canvas + "LeftBar/LeftCostBar").activeSelf);
        // A green token crafted at Main.
        Building_Main.AddToken(1, 1);
        Run("click " + colonize);
        Assert.True(MapManager.IsIslandColonized(1));
        Assert.Equal(0, Building_Main.token1);
        // The new port is the second entry of Building_Port.instanceList, after the starting one,
        // and island 1 reports it as its port.
        Assert.Same(Building_Port.instanceList[1], MapManager.GetMap()[1].GetPort());
        Assert.Single(ShipTrading.instanceList);
    }

    // Tier 2 researched (the lab's call) and green tokens crafted (Main's): what the
    // first upgrades ask.
    static void Tier2AndTokens(int tokens) {
        // Both calls together meet what the first upgrades ask, so a test can upgrade without
        // running the lab or Main.
        Research.ResearchCompleted(Research.GetResearchSingle("sTier2"), true);
        Building_Main.AddToken(1, tokens);
    }

    [Fact]
    public void UpgradingTheDeliveryInItsWindowSpendsATokenAndHiresTransporters() {
        NewGame();
        Tier2AndTokens(1);
        // Counted before the upgrade so the checks hold however many transporters the starting
        // game has.
        int transporters = UnitDeliveryTransporter.instanceList.Count;
        Run("click pfDelivery(Clone)", "click " + Canvas + "pfWindow_Delivery(Clone)/UpgradeBtn");
        Assert.Equal(1, B("Delivery").tier);
        Assert.Equal(0, Building_Main.token1);
        Assert.Equal(transporters + 2, UnitDeliveryTransporter.instanceList.Count);
        Assert.Contains("\"Tier 2\"", Host.Run("show " + Canvas + "pfWindow_Delivery(Clone)/Tier"));
        // The next upgrade hires one more, as many as a save at that tier loads.
        Research.ResearchCompleted(Research.GetResearchSingle("sTier3"), true);
        // The tier 3 upgrade is paid with AddToken(2, 1) rather than the green tokens of
        // Tier2AndTokens.
        Building_Main.AddToken(2, 1);
        Run("click " + Canvas + "pfWindow_Delivery(Clone)/UpgradeBtn");
        Assert.Equal(2, B("Delivery").tier);
        // Two hired at the first upgrade and one at the second make 3 over the starting count.
        Assert.Equal(transporters + 3, UnitDeliveryTransporter.instanceList.Count);
    }

    [Fact]
    public void ThePortWindowRowsShowTheRaisedCapsAfterItsUpgrade() {
        NewGame();
        Tier2AndTokens(1);
        string window = Canvas + "pfWindow_Port(Clone)";
        Run("click pfPort(Clone)");
        Assert.Contains("\"0/50\"", Host.Run("show " + window + "/GoodsContainer/Goods1/Count"));
        // The cap is read from the port directly, but the row text only after 15 frames, so the
        // window's redraw has run.
        Run("click " + window + "/UpgradeBtn", "frames 15");
        Assert.Equal(70, B("Port 1").GetStorageMax(G("dWood")));
        Assert.Contains("\"0/70\"", Host.Run("show " + window + "/GoodsContainer/Goods1/Count"));
    }

    [Fact]
    public void TheConstructionWindowShowsItsAirshipsBusyWhileTheyBuildAndClosesWithItsButton() {
        NewGame();
        string window = Canvas + "pfWindow_Construction(Clone)";
        Run("click pfConstruction(Clone)");
        Assert.Contains("\"Idle\"", Host.Run("show " + window + "/AirshipContainer/Airship1"));
        // Key F and a tile at (14,2) place a building, which gives the construction airship work;
        // 30 frames later its row reads Busy.
        Run("key F"); Tiles(14, 2); Run("tile 0 0 1", "frames 30");
        Assert.Contains("\"Busy\"", Host.Run("show " + window + "/AirshipContainer/Airship1"));
        // One frame lets Unity finish destroying the closed window before both the object and the
        // window's instance dictionary are checked.
        Run("click " + window + "/CloseBtn", "frames 1");
        Assert.Null(Host.Find(window));
        Assert.Empty(Window_Construction.instanceDic);
    }

    [Fact]
    public void UpgradingAHouseInItsWindowFillsItWithTwiceTheWorkers() {
        NewGame();
        BuildColony();
        Tier2AndTokens(1);
        // The colony-wide worker total is taken before upgrading, so the +10 below isolates the
        // house's change from 10 to 20.
        int workers = GameState.GetWorkerCount().workerCount;
        string window = Canvas + "pfWindow_House(Clone)";
        Run("click pfHouse_Worker(Clone)");
        Assert.Contains("\"10/10\"", Host.Run("show " + window + "/Workers"));
        Run("click " + window + "/UpgradeBtn", "frames 15");
        Building_House house = (Building_House)B("Worker House 1");
        Assert.Equal(1, house.tier);
        Assert.Equal(0, Building_Main.token1);
        Assert.Equal(20, house.workerCount);
        Assert.Equal(workers + 10, GameState.GetWorkerCount().workerCount);
        Assert.Contains("\"20/20\"", Host.Run("show " + window + "/Workers"));
    }

    [Fact]
    public void ASleepingMarketplaceFreesItsWorkerUntilItResumes() {
        NewGame();
        BuildColony();
        int used = GameState.GetWorkersUsed().workerCount;
        string sleep = Canvas + "pfWindow_Marketplace(Clone)/SleepBtn";
        Run("click pfMarketplace_UD(Clone)", "click " + sleep);
        Assert.True(B("Marketplace 1").IsSleeping());
        // A sleeping marketplace is expected to count one worker fewer as used; waking it restores
        // the original count.
        Assert.Equal(used - 1, GameState.GetWorkersUsed().workerCount);
        Assert.Contains("\"RESUME\"", Host.Run("show " + sleep + "/Text"));
        Run("click " + sleep);
        Assert.False(B("Marketplace 1").IsSleeping());
        Assert.Equal(used, GameState.GetWorkersUsed().workerCount);
    }

    [Fact]
    public void ASleepingCrafterStopsHarvestingAndShowsItUntilItResumes() {
        NewGame();
        BuildColony();
        Building wood = B("Wood 1");
        int used = GameState.GetWorkersUsed().workerCount;
        string sleep = Canvas + "pfWindow_Crafter(Clone)/SleepBtn";
        Run("click pfCrafter2(Clone)", "click " + sleep, "frames 15");
        Assert.True(wood.IsSleeping());
        Assert.Equal(used - 1, GameState.GetWorkersUsed().workerCount);
        Assert.True(Host.Find("pfCrafter2(Clone)/SleepingIcon").activeSelf);
        int harvested = wood.GetStorageCount(G("dWood"));
        // Asleep, the crafter's wood count is unchanged after 900 frames; once awake, RunUntil
        // waits for it to rise above that count.
        Run("frames 900");
        Assert.Equal(harvested, wood.GetStorageCount(G("dWood")));
        Run("click " + sleep);
        Assert.False(wood.IsSleeping());
        Assert.Equal(used, GameState.GetWorkersUsed().workerCount);
        Assert.True(RunUntil(() => wood.GetStorageCount(G("dWood")) > harvested, 900));
    }

    [Fact]
    public void ATutorialIronOreHarvesterFeedsAnIronIngotCrafterAndACoalCraftersRouteToAWasteDisposalCarriesItsWasteAndItsWindowRowHiresWorkers() {
        NewGame("Tutorial");
        BuildColony();
        Button("SubHarvesters/dIronOre"); Tiles(20, 4);
        Run("key E"); Tiles(22, 4, 22, 8);
        // The recipe's name holds a space, which a typed click path cannot.
        Run("click " + Canvas + "Buttons_Left/SideDown/Crafters");
        // The crafter is built at (13,10) and then linked from the ore harvester at (20,4).
        Click(Host.Find(Canvas + "Buttons_Left/SubCrafters/dIron Ingot").transform); Tiles(13, 10); Run("tile 0 0 1");
        DragRoute(20, 4, 13, 10);
        // The 6000 bound covers the harvester, the route and the crafter all working in turn
        // before the first ingot.
        Assert.True(RunUntil(() => B("Iron Ingot 1").GetStorageCount(G("dIronIngot")) > 0, 6000));
        Run("key E"); Tiles(16, 20, 16, 23, 20, 20, 20, 21);
        Button("SubCrafters/dCoal"); Tiles(17, 21); Run("tile 0 0 1");
        DragRoute(23, 20, 17, 21);
        // The 600 frames let the waste disposal be built before the route to it is dragged.
        Button("SideDown/WasteDisposal"); Tiles(22, 15); Run("tile 0 0 1", "frames 600");
        DragRoute(17, 21, 23, 16);
        WorkerRoute route = WorkerRoute.instanceList.Find(r => r.to == B("Waste Disposal 1"));
        Assert.Same(B("Coal 1"), route.from);
        Assert.Equal(new[] { GoodsType.Waste }, Goods(route));
        Assert.True(RunUntil(() => B("Waste Disposal 1").GetStorageCount(GoodsType.Waste) > 0, 3000));
        // Here pfCrafter4 is the waste disposal's sprite: its click opens pfWindow_WasteDisposal,
        // whose route row names Coal 1.
        Run("click pfCrafter4(Clone)");
        string row = Canvas + "pfWindow_WasteDisposal(Clone)/RouteContainer/Container/pfWindow_WasteDisposal_RouteItem(Clone)/";
        Assert.Contains("\"Coal 1\"", Host.Run("show " + row + "Building"));
        Run("click " + row + "AddWorkerBtn");
        Assert.Equal(2, route.GetWorkerCount());
    }

    static string Warning() {
        return Host.Run("show " + Canvas + "Tooltip_UI_Warning/Text");
    }

    [Fact]
    public void ADragIsRefusedFromAHouseIntoTheDeliveryAndBetweenGoodsThatDoNotMatch() {
        NewGame();
        BuildColony();
        // Key Q starts route drawing; each refused step leaves a warning, read right after it and
        // before the next step.
        Run("key Q"); Tiles(13, 22);
        Assert.Contains("'From' building needs to have Output", Warning());
        Tiles(23, 20, 10, 3);
        Assert.Contains("Set up routes to Delivery Storage not directly to Delivery", Warning());
        Tiles(9, 21);
        Assert.Contains("'From' outputs don't match 'To' inputs", Warning());
        Assert.True(GameHandler.IsBuildModeIdle());
        Assert.Empty(WorkerRoute.instanceList);
    }

    [Fact]
    public void WithEveryWorkerBusyARouteHiresNoMoreADragIsRefusedAndASleepingCrafterCannotWake() {
        NewGame();
        BuildColony();
        string sleep = Canvas + "pfWindow_Crafter(Clone)/SleepBtn";
        Run("click pfCrafter2(Clone)", "click " + sleep);
        DragRoute(2, 21, 14, 2);
        Run("key X");
        string add = Canvas + "Window_RouteList/Container/Container/pfWindow_RouteList_Item(Clone)/AddWorkerBtn";
        int free = GameState.GetWorkersAvailable().workerCount;
        // The loop runs free + 1 times: with 3 free workers, 3 clicks hire and the fourth warns,
        // leaving 1 + 3 workers on the route.
        for (int i = 0; i <= free; i++) Run("click " + add);
        Assert.Equal(1 + free, WorkerRoute.instanceList[0].GetWorkerCount());
        Assert.Contains("Not enough Workers!", Warning());
        DragRoute(23, 20, 14, 2);
        // Contains is case-sensitive, so each message is matched with its own capitalisation.
        Assert.Contains("Not enough workers!", Warning());
        Assert.Single(WorkerRoute.instanceList);
        // With no free worker, clicking resume leaves the crafter asleep.
        Run("click " + sleep);
        Assert.True(B("Wood 1").IsSleeping());
    }
}

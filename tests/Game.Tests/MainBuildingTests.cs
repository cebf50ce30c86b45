using System;
using UnityEngine;
using Xunit;
using static TestGame;

// The Main building's window and what it crafts: tokens, airship storages and trading ships, which
// the player then routes in their own windows; and the ports the ships sail between.
public class MainBuildingTests {

    const string Main = "GameHandler/UI/Canvas/Window_Main/";
    const string Airship = "GameHandler/UI/Canvas/pfWindow_AirshipStorage(Clone)/";
    const string AirshipRoute = "GameHandler/UI/Canvas/Window_NewRouteAirshipStorage/";
    const string Ship = "GameHandler/UI/Canvas/pfWindow_ShipTrading(Clone)/";
    const string Port = "GameHandler/UI/Canvas/pfWindow_Port(Clone)/";

    [Fact]
    public void TheMainWindowCraftsAnAirshipAShipAndATokenOneAtATimeInItsSlot() {
        NewGame();
        Building port = B("Port 1");
        // The wood that routes would bring: 5 for the airship, 8 for the ship, 3 for the token.
        port.AddGoods(new Goods(G("dWood"), 16));
        Run("click pfMain(Clone)");
        Run("click " + Main + "Recipes/Airship/CraftBtn", "click " + Main + "Recipes/Ship/CraftBtn", "click " + Main + "Recipes/Token1/CraftBtn");
        // At tier 0 only the first slot is open: the airship starts there, the others wait in the queue.
        Assert.Contains("\"Airship\"", Host.Run("show " + Main + "Slots/Slot1/Name"));
        Assert.Same(Crafting.main_ShipTrading, Building_Main.GetQueuedRecipeAt(0));
        Assert.Same(Crafting.main_UpgradeToken1, Building_Main.GetQueuedRecipeAt(1));
        Assert.Equal(2, Count(Host.Run("show " + Main + "Queue/Container"), "QueueItem"));
        Assert.True(RunUntil(() => AirshipStorage.instanceList.Count == 1, 3000));
        Assert.Empty(ShipTrading.instanceList);
        Assert.True(RunUntil(() => ShipTrading.instanceList.Count == 1, 4000));
        Assert.True(RunUntil(() => Building_Main.token1 == 1, 3000));
        Assert.Equal(0, port.GetStorageCount(G("dWood")));
        Assert.Contains("\"1\"", Host.Run("show " + Main + "Recipes/Token1/Count"));
        Assert.Contains("\"EMPTY\"", Host.Run("show " + Main + "Slots/Slot1/Name"));
    }

    [Fact]
    public void TokenAutoCraftingQueuesGreenTokensUntilTheTargetIsHeld() {
        NewGame();
        Building port = B("Port 1");
        port.AddGoods(new Goods(G("dWood"), 9));
        Run("click GameHandler/UI/Canvas/Buttons_Right/SideDown/Main");
        Run("click " + Main + "Recipes/Token1/AutoAddBtn", "click " + Main + "Recipes/Token1/AutoAddBtn");
        Assert.Equal(2, Building_Main.autoToken1);
        Assert.Contains("\"2\"", Host.Run("show " + Main + "Recipes/Token1/Auto"));
        Assert.Same(Crafting.main_UpgradeToken1, Building_Main.instance.GetRecipe(0));
        Assert.True(RunUntil(() => Building_Main.token1 == 2, 4000));
        // Two held: nothing more is queued, and a third token's wood stays in the port.
        Run("frames 300");
        Assert.Null(Building_Main.instance.GetRecipe(0));
        Assert.Equal(3, port.GetStorageCount(G("dWood")));
    }

    [Fact]
    public void AnAirshipStorageRoutedInItsWindowsCarriesWoodFromThePortToTheStorage() {
        NewGame();
        Building port = B("Port 1"), storage = B("Delivery Storage");
        GoodsType wood = G("dWood");
        port.AddGoods(new Goods(wood, 8));
        // Main's call when an airship is crafted (the test above crafts one through the window).
        AirshipStorage airship = AirshipStorage.Spawn(Building_Main.instance.GetAirshipPosition() + new Vector3(0, 30));
        Run("click pfAirshipStorage(Clone)", "click " + Airship + "NewRouteBtn");
        Run("click " + AirshipRoute + "FromBtn", "click pfPort(Clone)", "click " + AirshipRoute + "ToBtn", "click pfStorage(Clone)");
        // The first item of the goods grid is wood.
        Run("click " + AirshipRoute + "GoodsContainer/pfWindow_AirshipStorage_GoodsItem(Clone)/Sprite", "click " + AirshipRoute + "ConfirmBtn");
        Structs.RouteInfo route = airship.GetRouteInfo();
        Assert.Same(port, route.from);
        Assert.Same(storage, route.to);
        Assert.Same(wood, Assert.Single(route.goodsList.GetList()).type);
        // Confirming reopens the airship's window on its route.
        Assert.Contains("\"Port 1\"", Host.Run("show " + Airship + "RouteInspector/From"));
        int stored = storage.GetStorageCount(wood);
        Assert.True(RunUntil(() => storage.GetStorageCount(wood) == stored + 8, 1800));
        Assert.Equal(0, port.GetStorageCount(wood));
    }

    [Fact]
    public void AShipRoutedBetweenTwoPortsCarriesItsLimitAndUpgradesForAToken() {
        Sandbox();
        // Two crafted green tokens: one colonises island 2 and, as the first colony, brings a ship.
        Building_Main.AddToken(1, 2);
        ClickSprite("pfColonizeBtn(Clone)", MapManager.GetCenterPos(2));
        ShipTrading ship = Assert.Single(ShipTrading.instanceList);
        Building_Port from = Building_Port.instanceList[0], to = Building_Port.instanceList[1];
        GoodsType wood = G("dWood");
        from.AddGoods(new Goods(wood, 30));
        Run("click pfShipTrading(Clone)", "click " + Ship + "RouteInspector/FromBtn");
        ClickSprite("pfPort(Clone)", from.GetCenterWorldPosition());
        Run("click " + Ship + "RouteInspector/ToBtn");
        ClickSprite("pfPort(Clone)", to.GetCenterWorldPosition());
        Run("click " + Ship + "GoodsContainer/pfWindow_ShipTrading_GoodsItem(Clone)/Sprite");
        for (int i = 0; i < 6; i++) Run("click " + Ship + "DelMaxBtn");
        Assert.Contains("\"10/40\"", Host.Run("show " + Ship + "StorageMaxText"));
        Run("click " + Ship + "SetRouteBtn");
        Assert.Same(to, ship.GetRouteInfo().to);
        // One trip carries the limit of 10.
        Assert.True(RunUntil(() => to.GetStorageCount(wood) == 10, 1200));
        Assert.Equal(20, from.GetStorageCount(wood));
        // The tier 2 research (the lab's) shows the upgrade, which costs the second token.
        Research.ResearchCompleted(Research.GetResearchSingle("sTier2"), false);
        Run("click pfShipTrading(Clone)", "click " + Ship + "UpgradeBtn");
        Assert.Equal(1, ship.tier);
        Assert.Equal(0, Building_Main.token1);
        Assert.Contains("\"10/50\"", Host.Run("show " + Ship + "StorageMaxText"));
    }

    [Fact]
    public void AColonysPortShowsItsGoodsCostsMaintenanceUpgradesAndCannotBeDemolished() {
        // Every dock of a generated sandbox links to the ship grid, however its island was placed
        // and turned (ten sandboxes drawn).
        for (int i = 0; i < 10; i++) {
            Sandbox();
            Assert.All(MapManager.GetMap(), island => Assert.NotEmpty(island.portPathNode.connections));
        }
        Building_Main.AddToken(1, 2);
        ClickSprite("pfColonizeBtn(Clone)", MapManager.GetCenterPos(2));
        Building_Port port = Building_Port.instanceList[1];
        Assert.Equal(2, port.islandId);
        // A construction airship flies over to build it.
        Assert.True(port.IsUnderConstruction());
        Assert.True(RunUntil(() => !port.IsUnderConstruction(), 900));
        // Only the first port is free of maintenance.
        Assert.Equal(0, Building_Port.instanceList[0].GetMaintenanceCost());
        Assert.Equal(50, port.GetMaintenanceCost());
        port.AddGoods(new Goods(G("dWood"), 8));
        Research.ResearchCompleted(Research.GetResearchSingle("sTier2"), false);
        ClickSprite("pfPort(Clone)", port.GetCenterWorldPosition());
        Assert.Contains("\"Port 2\"", Host.Run("show " + Port + "Title"));
        Assert.Contains("\"8/50\"", Host.Run("show " + Port + "GoodsContainer/Goods1"));
        Run("click " + Port + "UpgradeBtn");
        // The upgrade costs the second token.
        Assert.Equal(1, port.tier);
        Assert.Equal(0, Building_Main.token1);
        // The rows redraw their counts on the next tick.
        Run("frames 30");
        Assert.Contains("\"8/70\"", Host.Run("show " + Port + "GoodsContainer/Goods1"));
        Pathfinding.Pos origin = MapManager.GetMap()[2].GetOrigin();
        Run("key B", "tile " + (origin.x + port.x + 1) + " " + (origin.y + port.y + 1), "tile 0 0 1");
        Assert.Contains(port, Building.instanceList);
        Assert.Same(port, MapManager.GetPort(2));
    }

    [Fact]
    public void TheMainWindowCancelsAQueuedRecipeAndSleepsAndCancelsTheRunningOne() {
        NewGame();
        Building port = B("Port 1");
        port.AddGoods(new Goods(G("dWood"), 8));
        Run("key V");
        Run("click " + Main + "Recipes/Airship/CraftBtn", "click " + Main + "Recipes/Token1/CraftBtn");
        Run("click " + Main + "Queue/Container/pfWindow_Main_QueueItem(Clone)/CancelBtn");
        Assert.Null(Building_Main.GetQueuedRecipeAt(0));
        Assert.Equal(0, Count(Host.Run("show " + Main + "Queue/Container"), "QueueItem"));
        Building_Main.CrafterSingle slot = Building_Main.instance.GetCrafterSingle(0);
        Run("click " + Main + "SleepBtn");
        Assert.True(slot.IsSleeping());
        Assert.Contains("\"RESUME\"", Host.Run("show " + Main + "SleepBtn/Text"));
        // Asleep, the slot sends no airship: only the one already out fetches its wood.
        int wood = port.GetStorageCount(G("dWood")) - slot.airships.Count;
        Run("frames 600");
        Assert.Equal(wood, port.GetStorageCount(G("dWood")));
        Assert.Empty(slot.airships);
        Run("click " + Main + "CancelBtn");
        Assert.Null(slot.recipe);
        Assert.False(slot.IsSleeping());
        Assert.Contains("\"EMPTY\"", Host.Run("show " + Main + "Slots/Slot1/Name"));
        Assert.False(Host.Find(Main + "CancelBtn").activeSelf);
        Run("frames 1500");
        Assert.Empty(AirshipStorage.instanceList);
    }

    [Fact]
    public void TheShipWindowRefusesAnUpgradeWithoutATokenAPickOtherThanAPortAndARouteWithoutGoods() {
        Sandbox();
        Building_Main.AddToken(1, 1);
        ClickSprite("pfColonizeBtn(Clone)", MapManager.GetCenterPos(2));
        ShipTrading ship = Assert.Single(ShipTrading.instanceList);
        Research.ResearchCompleted(Research.GetResearchSingle("sTier2"), false);
        Run("click pfShipTrading(Clone)", "click " + Ship + "UpgradeBtn");
        Assert.Equal(0, ship.tier);
        Run("click " + Ship + "RouteInspector/FromBtn", "click pfStorage(Clone)");
        Assert.Contains("\"SELECT\"", Host.Run("show " + Ship + "RouteInspector/FromBtn"));
        Assert.Contains("Ships only travel between Ports", Host.Run("show GameHandler/UI/Canvas/Tooltip_UI_Warning"));
        Run("click " + Ship + "RouteInspector/FromBtn");
        ClickSprite("pfPort(Clone)", Building_Port.instanceList[0].GetCenterWorldPosition());
        Run("click " + Ship + "RouteInspector/ToBtn");
        ClickSprite("pfPort(Clone)", Building_Port.instanceList[1].GetCenterWorldPosition());
        Run("click " + Ship + "SetRouteBtn");
        Assert.False(ship.HasRoute());
        Assert.Contains("Select 'From', 'To' and Goods", Host.Run("show GameHandler/UI/Canvas/Tooltip_UI_Warning"));
    }

    // Clicks the world sprite of that name at pos, where several share the name (ports, colonize buttons).
    static void ClickSprite(string name, Vector3 pos) {
        GameObject sprite = Array.Find(Roots(name), go => Vector3.Distance(go.transform.position, pos) < 1f);
        Assert.NotNull(sprite);
        // A colonize button's collider is on its child Sprite.
        Click(name == "pfColonizeBtn(Clone)" ? sprite.transform.Find("Sprite") : sprite.transform);
    }

    static int Count(string text, string part) {
        return text.Split(part).Length - 1;
    }
}

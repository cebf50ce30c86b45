using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

// Worker routes through their windows, and the building windows a click on a building opens.
public class RouteWindowTests {

    const string Canvas = "GameHandler/UI/Canvas/";

    // Clicks the Sprite of the index-th goods item of a goods grid (its items share one name).
    static void ClickGoodsItem(string grid, int index) {
        EngineLoop.Click(Host.Find(grid).transform.Cast<Transform>().ElementAt(index).Find("Sprite").gameObject);
        Run("frames 1");
    }

    static List<GoodsType> Goods(WorkerRoute route) {
        return route.goodsList.ConvertAll(goods => goods.type);
    }

    [Fact]
    public void ADraggedRouteWithFourGoodsWaitsForTheConfirmWindow() {
        NewGame();
        DragRoute(5, 3, 5, 13);
        string confirm = Canvas + "pfWindow_NewRouteConfirm(Clone)";
        Assert.Empty(WorkerRoute.instanceList);
        Assert.Contains("To (606.7,393.3) \"Construction\"", Host.Run("show " + confirm));
        Run("click " + confirm + "/ConfirmBtn");
        WorkerRoute route = Assert.Single(WorkerRoute.instanceList);
        Assert.Same(B("Delivery Storage"), route.from);
        Assert.Same(B("Construction"), route.to);
        Assert.Equal(GoodsType.constructionTypes, Goods(route));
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
        ClickGoodsItem(window + "/GoodsContainer", 0);
        ClickGoodsItem(window + "/GoodsContainer", 4);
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
        Run("click " + row + "EditGoodsBtn");
        Assert.Contains("\"EDIT ROUTE\"", Host.Run("show " + Canvas + "Window_NewRoute/Title"));
        ClickGoodsItem(Canvas + "Window_NewRoute/GoodsContainer", 4);
        Run("click " + Canvas + "Window_NewRoute/ConfirmBtn");
        Assert.Equal(new[] { G("dWood"), G("dVegetables") }, Goods(route));
        // The pointer rests on the window, away from the screen's scrolling edges.
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2);
        Run("click " + row + "CenterBuilding", "frames 120");
        Assert.True(Vector2.Distance(Camera.main.transform.position, B("Wood 1").GetCenterWorldPosition()) < 2);
        // Tier 2 researched (the lab's call, J42) and a green token crafted (Main's, J43).
        Research.ResearchCompleted(Research.GetResearchSingle("sTier2"), true);
        Building_Main.AddToken(1, 1);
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
        Run("click " + row + "DelWorkerBtn", "click " + row + "DelWorkerBtn");
        Assert.Empty(WorkerRoute.instanceList);
        Assert.Null(Host.Find(row));
    }
}

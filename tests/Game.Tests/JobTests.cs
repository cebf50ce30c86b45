/*
 * Drives whole games through the TestGame helpers (typed commands, clicks, keys and frame counts)
 * and checks what they leave: start-up scene and video options, the colony's buildings and roads,
 * routes and their workers, a crafter's inner view, lab research and demolition. Each test starts
 * its own game with Boot or NewGame, and most lay down the same colony with BuildColony, so the
 * counts and tile coordinates below rely on that layout. RunUntil fails the test if its condition
 * is not met within its bound.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestGame;

// The player's jobs in a game, each driven as the player and the windows drive it.
public class JobTests {

    [Fact]
    public void BootingRefusesTheLicenceAndAsksToQuitOnTheFirstFrame() {
        // Nothing is clicked between booting and the checks, so the main menu and the quit request
        // must both come from start-up alone.
        Boot();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void AResetFileRestoresWindowedVideoOnceAtStart() {
        Boot();
        File.WriteAllText(Application.dataPath + "/reset.txt", "");
        // The file is written after a first boot and Options.isInit is cleared, so the second Boot
        // is the start that has to find it; the file being gone afterwards keeps the reset to that
        // one start.
        Options.isInit = false;
        Boot();
        Assert.False(File.Exists(Application.dataPath + "/reset.txt"));
        Assert.Equal(1024, Screen.width);
        // Width comes from the live screen and height from the saved prefs, where a missing key
        // would read 0, so both the applied and the stored mode are checked.
        Assert.Equal(768, PlayerPrefs.GetInt("ResolutionHeight", 0));
        // The options read at start are the reset ones: Options, then Back, keeps them.
        Host.Run("click Canvas/OptionsBtn");
        Host.Run("click Canvas/Window_Options/ApplyBtn/Button");
        Assert.Equal(1024, Screen.width);
    }

    [Fact]
    public void KeysAndBuildButtonsPlaceBuildings() {
        NewGame();
        BuildColony();
        foreach (string name in new[] { "Storage 2", "Worker House 1", "Marketplace 1", "Wood 1", "Vegetables 1" }) Assert.NotNull(B(name));
        // FindAll counts every road in the global instance list, so any road added to or removed
        // from the colony layout changes the expected 81.
        Assert.Equal(37 + 44, Building.instanceList.FindAll(b => b.type == Building.Type.Road).Count);
        Assert.True(B("Wood 1").GetStorageCount(G("dWood")) > 0);
        // After the marketplace's, the storage's cost shows.
        Button("SubHousing/Marketplace"); Run("key F");
        Assert.Equal("5", TextAt("GameHandler/UI/Canvas/CostBar/Goods1/Text"));
    }

    [Fact]
    public void ADraggedRouteSendsAWorkerWhoCarriesTheHarvestToTheStorage() {
        NewGame();
        BuildColony();
        DragRoute(23, 20, 14, 2);
        WorkerRoute route = Assert.Single(WorkerRoute.instanceList);
        Assert.Same(B("Wood 1"), route.from);
        Assert.Same(B("Storage 2"), route.to);
        Assert.Single(UnitWorkerRoute.instanceList);
        Assert.True(RunUntil(() => B("Storage 2").GetStorageCount(G("dWood")) >= 2, 1800));
    }

    [Fact]
    public void TheInnerCrafterViewHidesAndShowsOneViewWithTheRecipeFloor() {
        NewGame();
        BuildColony();
        Building wood = B("Wood 1");
        // A crafter shows its view once built.
        int views = Roots("pfInnerCrafter(Clone)").Length;
        InnerCrafter_Handler.Hide(wood);
        // Unity destroys objects at the end of a frame, so frames pass before the views are
        // counted again.
        Run("frames 2");
        Assert.Equal(views - 1, Roots("pfInnerCrafter(Clone)").Length);
        Assert.Null(wood.GetBlueprintInstance().Time_Tick_Late);
        InnerCrafter_Handler.Show(wood);
        // Show is called twice on purpose: the count returning to views, not views + 1, shows a
        // second Show adds nothing.
        InnerCrafter_Handler.Show(wood);
        Run("frames 2");
        Assert.Equal(views, Roots("pfInnerCrafter(Clone)").Length);
        Assert.NotNull(wood.GetBlueprintInstance().Time_Tick_Late);
        // One quad a recipe cell; cell (0,0), where wood is gathered, shows atlas cell 4.
        Mesh floor = Roots("pfInnerCrafter(Clone)")[views - 1].transform.Find("Tile_InnerCrafter").GetComponent<MeshFilter>().mesh;
        // Four vertices per recipe cell: a 3 by 3 recipe map, for example, gives 36.
        Assert.Equal(4 * wood.GetRecipe().mapWidth * wood.GetRecipe().mapHeight, floor.vertices.Length);
        Assert.Equal(new Vector2(.5f, 1f), floor.uv[0]);
    }

    [Fact]
    public void TheLabResearchesTier2FromBlueprintsAndThatUnlocksTheFirstUpgrades() {
        NewGame();
        BuildLab();
        Building_Lab lab = (Building_Lab)B("Lab 1");
        Building storage = B("Delivery Storage");
        Assert.False(storage.CanUpgradeIgnoreCosts());
        Research.Single tier2 = Research.GetResearchSingle("sTier2");
        // Window_PickResearch's call; the red vials stand for a route's deliveries.
        lab.SetResearchType(tier2);
        DragRoute(5, 3, 27, 20);
        lab.AddGoods(new Goods(G("dRedVial"), 30));
        Assert.True(RunUntil(() => tier2.completed, 18000));
        // The lab's route, taken down at the end, comes back once for the next research.
        lab.SetResearchType(Research.GetResearchSingle("sTier3"));
        Assert.Same(lab, Assert.Single(WorkerRoute.instanceList).to);
        Assert.True(storage.CanUpgradeIgnoreCosts());
        Assert.False(Research.CanUpgrade(1));
        Assert.Equal(1, Building_Main.instance.tier);
        Assert.Contains("Research Complete: Tier 2", Messages());
    }

    [Fact]
    public void DemolishingAStorageRemovesItsRoutesAndTheirWorkers() {
        NewGame();
        BuildColony();
        DragRoute(23, 20, 14, 2);
        WorkerRoute.instanceList[0].AddWorker();
        Run("frames 100");
        Assert.Equal(2, UnitWorkerRoute.instanceList.Count);
        // Tile (15,3) lies on Storage 2 in the colony layout; its routes are expected gone at
        // once, while its walking units take longer, hence RunUntil below.
        Run("key B"); Tiles(15, 3); Run("tile 0 0 1");
        Assert.Null(B("Storage 2"));
        Assert.Empty(WorkerRoute.instanceList);
        Assert.True(RunUntil(() => UnitWorkerRoute.instanceList.Count == 0, 300));
        Assert.DoesNotContain("pfUnitWorkerRoute", Host.Run("show"));
    }
}

/*
 * Drives a fresh game in each test, NewGame or Sandbox for several islands, through the TestGame
 * helpers: key presses, left-menu buttons and tile clicks. It then checks the build mode, the
 * placement aids and the map. A new game holds 60 wood in the construction storage, and each test
 * traces it: a researcher house or waste disposal takes 10, a storage or red vial crafter 5. Wood,
 * Ghost and AreaCell at the end read that count, the ghost object and the colour of one area
 * overlay cell.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static TestGame;

// The build modes driven from the left build menu, with the aids shown while placing:
// the ghost, the cost bar, the cost tooltip and the build area.
public class BuildTests {

    const string Canvas = "GameHandler/UI/Canvas/";

    [Fact]
    public void AResearcherHouseShowsItsGhostCostAndAreaThenBuildsThreeByThreeForTenWood() {
        NewGame();
        // Engineers and experts are not available yet: their buttons are hidden and Y does nothing.
        Assert.False(Host.Find(Canvas + "Buttons_Left/SubHousing/Engineer").activeSelf);
        Run("key Y");
        Assert.True(GameHandler.IsBuildModeIdle());
        Button("SubHousing/Researcher");
        Assert.True(Host.Find(Canvas + "Buttons_Left/SubHousing/Researcher/Selected").activeSelf);
        // The ghost's area is scaled to the building's footprint, here 3 by 3 tiles.
        Assert.Equal(new Vector3(3, 3, 1), Ghost().Find("Area").localScale);
        Assert.Equal("10", TextAt(Canvas + "CostBar/Goods1/Text"));
        Assert.Equal("Wood x10", TextAt(Canvas + "Tooltip_CostBuilding/Text"));
        // 17,21 is free land, so its area cell is green; Main's own tile is taken, so it reads
        // red.
        Assert.Equal(Green, AreaCell(17, 21));
        Assert.Equal(Red, AreaCell(B("Main").x, B("Main").y));
        Tiles(17, 21);
        Building_House house = (Building_House)B("Researcher House 1");
        Assert.Equal(4, house.workerCountMax);
        // The clicked tile is the footprint's lower-left corner: a 3 by 3 house at 17,21 covers 17
        // to 19 by 21 to 23, so 19,23 returns it.
        Assert.Same(house, MapManager.GetBuildingAt(19, 23, 0));
        // 60 starting wood less the house's 10.
        Assert.Equal(50, Wood());
        // The mode stays on for the next house, the area now red under this one.
        Assert.Equal(Red, AreaCell(19, 23));
    }

    [Fact]
    public void ARedVialCrafterFromTheResearchMenuIsThreeByThreeAndTakesAWorkerAndFiveWood() {
        NewGame();
        Button("SubResearch/RedVial");
        Assert.True(Host.Find(Canvas + "Buttons_Left/SubResearch/RedVial/Selected").activeSelf);
        Assert.Equal(new Vector3(3, 3, 1), Ghost().Find("Area").localScale);
        Assert.Equal("gRedVial", Ghost().Find("Icon").GetComponent<SpriteRenderer>().sprite.name);
        // The cost bar shows one worker; placing the crafter takes it and leaves 9 available,
        // checked below.
        Assert.Equal("1", TextAt(Canvas + "CostBar/Workers/Text"));
        Assert.Equal("5", TextAt(Canvas + "CostBar/Goods1/Text"));
        Tiles(17, 21);
        Building_Crafter crafter = (Building_Crafter)MapManager.GetBuildingAt(19, 23, 0);
        Assert.Equal("dRed Vial", crafter.GetRecipe().Name);
        // 20,23 lies one column past the crafter's 17 to 19, so it stays empty.
        Assert.Null(MapManager.GetBuildingAt(20, 23, 0));
        // 60 less the crafter's 5.
        Assert.Equal(55, Wood());
        Assert.Equal(9, GameState.GetWorkersAvailable().workerCount);
    }

    [Fact]
    public void AScenarioWithAWasteRecipeShowsTheWasteDisposalButtonWhichBuildsAFourByFourSink() {
        NewGame();
        // Without a waste recipe in the scenario the button stays hidden.
        Assert.False(Host.Find(Canvas + "Buttons_Left/SideDown/WasteDisposal").activeSelf);
        // The tutorial scenario holds the waste recipe.
        NewGame("Tutorial");
        Assert.Equal("dTutorial", Scenario.name);
        Run("click " + Canvas + "Buttons_Left/SideDown/WasteDisposal");
        Assert.True(Host.Find(Canvas + "Buttons_Left/SideDown/WasteDisposal/Selected").activeSelf);
        // A 4 by 4 footprint placed at 17,21 reaches 20,24, the cell read below.
        Assert.Equal(new Vector3(4, 4, 1), Ghost().Find("Area").localScale);
        Assert.Equal("1", TextAt(Canvas + "CostBar/Workers/Text"));
        Assert.Equal("10", TextAt(Canvas + "CostBar/Goods1/Text"));
        Tiles(17, 21);
        Building_WasteDisposal sink = Assert.IsType<Building_WasteDisposal>(MapManager.GetBuildingAt(20, 24, 0));
        Assert.Equal("Waste Disposal 1", sink.Name);
        Assert.Equal("dWaste", sink.GetRecipe().Name);
        Assert.Equal(50, Wood());
        Assert.Equal(9, GameState.GetWorkersAvailable().workerCount);
    }

    [Fact]
    public void TheConstructionModeHasNoButtonOrClickOfItsOwnSoOnlyAStaleStorageClickStillBuilds() {
        NewGame();
        // No button or key sets this mode; only the public SetBuildMode reaches it.
        GameHandler.SetBuildMode(GameHandler.BuildMode.Construction);
        Run("frames 1");
        Assert.False(GameHandler.IsBuildModeIdle());
        Assert.True(Ghost().gameObject.activeSelf);
        Tiles(14, 2);
        Assert.Null(MapManager.GetBuildingAt(14, 2, 0));
        // Entered from Storage, the storage click handler stays armed and builds once.
        Run("key F");
        GameHandler.SetBuildMode(GameHandler.BuildMode.Construction);
        // Two clicks: the armed storage handler builds at 14,2, then nothing comes at 20,2, and
        // wood falls only by the storage's 5.
        Tiles(14, 2, 20, 2);
        Assert.IsType<Building_Storage>(MapManager.GetBuildingAt(14, 2, 0));
        Assert.Null(MapManager.GetBuildingAt(20, 2, 0));
        Assert.Equal(55, Wood());
    }

    [Fact]
    public void ARightClickEndsTheBuildModeHidingEveryAidAndTheNextClickBuildsNothing() {
        NewGame();
        // E enters road mode; the tile click leaves road ghost clones among the root objects.
        Run("key E"); Tiles(2, 19);
        Assert.NotEmpty(Roots("pfRoadGhost(Clone)"));
        // A third argument of 1 makes the click a right click, which ends the mode and removes the
        // road ghosts.
        Run(Tile(6, 19, 1));
        Assert.True(GameHandler.IsBuildModeIdle());
        Assert.Empty(Roots("pfRoadGhost(Clone)"));
        Button("SubHousing/Marketplace");
        Assert.True(Ghost().gameObject.activeSelf && Host.Find(Canvas + "CostBar").activeSelf && Host.Find(Canvas + "Tooltip_CostBuilding").activeSelf);
        Run(Tile(8, 20, 1));
        Assert.True(GameHandler.IsBuildModeIdle());
        Assert.False(Ghost().gameObject.activeSelf);
        Assert.False(Host.Find(Canvas + "CostBar").activeSelf);
        Assert.False(Host.Find(Canvas + "Tooltip_CostBuilding").activeSelf);
        // AreaCell gives -1 once the overlay is hidden.
        Assert.Equal(-1, AreaCell(8, 20));
        Assert.False(Host.Find(Canvas + "Buttons_Left/SubHousing").activeSelf);
        Assert.False(Host.Find(Canvas + "Buttons_Left/SubHousing/Marketplace/Selected").activeSelf);
        // Only a right click with no mode opens the mouse build menu.
        Assert.False(Host.Find(Canvas + "Window_MouseBuildMenu").activeSelf);
        Tiles(8, 20);
        Assert.Null(B("Marketplace 1"));
        // Nothing was spent: the game's starting 60 remain.
        Assert.Equal(60, Wood());
    }

    // The rules the placements rest on.

    [Fact]
    public void PlacementIsRefusedOnTakenGroundWhereNothingGrowsAndWithoutTheWoodAndNothingIsSpent() {
        NewGame();
        Building main = B("Main");
        // A storage over Main's tile: the area tints red and no storage is added, so the list
        // still holds one.
        Run("key F"); Tiles(main.x, main.y);
        Assert.Equal(new Color(1f, 0f, 0f, .4f), Ghost().Find("Area").GetComponent<SpriteRenderer>().color);
        Assert.Single(Building_Storage.instanceList);
        Button("SubHarvesters/dWood");
        // A harvester's area leaves free land clear, over the fertility, and taken land red.
        Assert.Equal(Clear, AreaCell(14, 2));
        Assert.Equal(Red, AreaCell(main.x, main.y));
        // The wood's fertility shows on the land where it grows: its atlas column.
        Mesh fertility = Host.Find("GameHandler/Fertility_Visual_0").GetComponent<MeshFilter>().mesh;
        // Each cell is a quad of four vertices stored column by column, so cell 25,20 starts at uv
        // index 4 * (25 * height + 20); its x times 8 columns rounds to 2.
        Assert.Equal(2, Mathf.RoundToInt(fertility.uv[4 * (25 * MapManager.GetMap()[0].GetMapHeight() + 20)].x * 8));
        // Wood's fertility at 14,2 is 0, so the harvester is refused with a warning and no wood
        // spent.
        Tiles(14, 2);
        Assert.Null(MapManager.GetBuildingAt(14, 2, 0));
        Assert.Equal("Fertility: 0", Ghost().Find("Fertility/Text").GetComponent<BitmapFontLabel>().text);
        Assert.Equal("No fertility here!", TextAt(Canvas + "Tooltip_UI_Warning/Text"));
        Assert.Equal(60, Wood());
        // Wood used up elsewhere: the cost bar turns red and the house is refused.
        Building_Construction.instance.GrabGoods(new Goods(G("dWood"), 58));
        Button("SubHousing/Researcher");
        // The ground is free, so the area stays green; only the cost is short, shown by the cost
        // text turning red (r 1, g .25).
        Assert.Equal(new Color(0f, 1f, 0f, .4f), Ghost().Find("Area").GetComponent<SpriteRenderer>().color);
        Assert.Equal(1f, Host.Find(Canvas + "CostBar/Goods1/Text").GetComponent<UnityEngine.UI.Text>().color.r);
        Assert.Equal(.25f, Host.Find(Canvas + "CostBar/Goods1/Text").GetComponent<UnityEngine.UI.Text>().color.g);
        Tiles(14, 2);
        Assert.Null(MapManager.GetBuildingAt(14, 2, 0));
        Assert.StartsWith("Not enough resources in Construction!", TextAt(Canvas + "Tooltip_UI_Warning/Text"));
        // The refused house spent none of the 2.
        Assert.Equal(2, Wood());
    }

    [Fact]
    public void AHarvestersAreaShowsOnEveryIsland() {
        Sandbox();
        Button("SubHarvesters/dWood");
        // One overlay child per island, each shown while a harvester is being placed.
        foreach (Transform area in Host.Find("Overlay_Building_Area_Manager").transform) Assert.True(area.gameObject.activeSelf);
        Assert.Equal(MapManager.GetMap().Count, Host.Find("Overlay_Building_Area_Manager").transform.childCount);
    }

    [Fact]
    public void EachLabNeedsTwoMoreResearchersThanTheLastSoFourResearchersAllowTwoLabs() {
        NewGame();
        BuildLab();
        Assert.IsType<Building_Lab>(B("Lab 1"));
        Button("SubResearch/Lab");
        Assert.Equal("3", TextAt(Canvas + "CostBar/Researchers/Text"));
        Tiles(13, 2);
        Assert.IsType<Building_Lab>(B("Lab 2"));
        // Lab costs run 1, 3, 5 researchers: Lab 1 and Lab 2 use 1 + 3 = 4, so Lab 3's 5 are
        // short.
        Assert.Equal("5", TextAt(Canvas + "CostBar/Researchers/Text"));
        Tiles(19, 2);
        Assert.Null(B("Lab 3"));
        Assert.Equal("Not enough Workers!", TextAt(Canvas + "Tooltip_UI_Warning/Text"));
    }

    [Fact]
    public void DemolishingGivesTheWoodBackButMainAndTheDeliveryRoadsStand() {
        NewGame();
        Building main = B("Main"), road = B("Road 1");
        Run("key F"); Tiles(14, 2);
        Assert.Equal(55, Wood());
        // B enters demolish mode: 15,3 lies inside the storage built at 14,2 and removes it, then
        // clicks on Main and a delivery road are refused.
        Run("key B"); Tiles(15, 3, main.x, main.y, road.x, road.y);
        Assert.Null(MapManager.GetBuildingAt(14, 2, 0));
        // The storage's 5 wood comes back: 55 + 5 = 60.
        Assert.Equal(60, Wood());
        Assert.Same(main, MapManager.GetBuildingAt(main.x, main.y, 0));
        Assert.Same(road, MapManager.GetBuildingAt(road.x, road.y, 0));
        // The warning shown is the one left by the last click, on the road.
        Assert.Equal("Cannot demolish Delivery Roads!", TextAt(Canvas + "Tooltip_UI_Warning/Text"));
    }

    static int Wood() {
        return Building_Construction.instance.GetStorageCount(G("dWood"));
    }

    static Transform Ghost() {
        return Host.Find("Building_Ghost").transform;
    }

    /// <summary>
    /// The area overlay's atlas columns, in the order AreaCell returns them.
    /// </summary>
    const int Clear = 0, Green = 1, Red = 2;

    // The build area's colour at an island-0 cell: the atlas column of its quad.
    static int AreaCell(int x, int y) {
        GameObject area = Host.Find("Overlay_Building_Area_Manager/Overlay_Building_Area_0");
        // A hidden overlay, as after a right click, reads as -1 rather than a colour.
        if (!area.activeSelf) return -1;
        Mesh mesh = area.GetComponent<MeshFilter>().mesh;
        int height = MapManager.GetMap()[0].GetMapHeight();
        // A cell's quad starts at uv index 4 * (x * height + y); its x of 0, 1/3 or 2/3 times 3
        // rounds to Clear, Green or Red.
        return Mathf.RoundToInt(mesh.uv[4 * (x * height + y)].x * 3);
    }
}

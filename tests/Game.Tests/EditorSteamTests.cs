/*
 * Drives the main-menu scenario editor, the level editor's brush panel and the Steam-backed menus
 * through TestGame's Start, Run, Click, Enter and Row helpers. It then checks Scenario_Info,
 * MapManager and files under GameHandler.SCENARIOS_LOC and Application.dataPath. StartLevelEditor
 * swaps the registered GameScene builder so the editor flag is set as the scene is built.
 * WriteScenarioFolder writes a renamed copy of the built-in scenario for the Play and Workshop
 * menus to list. Without Steam, uploads, downloads and cloud saves report failure and the game
 * goes on with local data. Several tests delete what they write, some inside finally so that a
 * failed assert still cleans up.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// The scenario editor, the level editor's painter, and the Steam features, which the stand-in
// refuses: each Steam test shows the refusal and what the game does with it.
public class EditorSteamTests {

    const string EditorUI = "GameHandler/UI/EditorCanvas/";
    const string Map = EditorUI + "Editor_ScenarioMap";
    /// <summary>
    /// The scrolling list inside the scenario map panel whose rows Row searches by their Text
    /// child.
    /// </summary>
    const string MapRows = Map + "/Container/Container";
    const string Menu = "GameHandler/UI/Canvas/Window_Menu/";

    // The level editor is switched on in the inspector (LevelEditorHandler.editorEnabled): the
    // game scene is built with it on, before its objects wake, and opened as a new scenario.
    static void StartLevelEditor() {
        // Opens the editor panel from the main menu, before any game scene is loaded.
        Start("click Canvas/EditorBtn");
        // BuildGameScene is private and static, so it is reached by reflection and called from the
        // new builder.
        MethodInfo build = typeof(Scenes).GetMethod("BuildGameScene", BindingFlags.NonPublic | BindingFlags.Static);
        // RegisterScene stores the builder under its name, replacing the one for GameScene, so the
        // next load of that scene runs this lambda.
        SceneManager.RegisterScene("GameScene", () => {
            build.Invoke(null, null);
            // The flag is set in the same builder call, right after the scene's objects are built.
            Host.Find("LevelEditorHandler").GetComponent<LevelEditorHandler>().editorEnabled = true;
        });
        // LoadScene only marks the scene pending and the builder runs at the end of the frame, so
        // the extra frames let it load and start.
        Run("click Canvas/Editor/NewBtn", "frames 4");
    }

    // A scenario folder under Scenarios/, holding the built-in scenario under another readable name.
    static void WriteScenarioFolder(string folder, string nameReadable) {
        // The built-in scenario file is compressed; decompressing it lets the readable name be
        // replaced as plain text, and it is compressed again when written.
        string text = Save_Load_Handler.GetUnCompressedString(File.ReadAllText(Application.dataPath + "/Resources/Scenarios/dRobotSupplier.txt"));
        // CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory(GameHandler.SCENARIOS_LOC + folder);
        File.WriteAllText(GameHandler.SCENARIOS_LOC + folder + "/info.scn", Save_Load_Handler.GetCompressedString(text.Replace("Robot Supplier", nameReadable)));
    }

    [Fact]
    public void TheEditorPanelsRowOpensACopyOfTheBuiltInScenarioUnderTheTypedName() {
        Start("click Canvas/EditorBtn");
        // The typed name becomes the readable name; the scenario's file name drops the space and
        // gets a u prefix and an underscore, as asserted below.
        Enter("Canvas/Editor/NameInput", "Isle Copy");
        Run("click Canvas/Editor/Container/Item3/Button", "frames 4");
        Assert.True(GameHandler.isInEditorMode);
        Assert.StartsWith("uIsleCopy_", Scenario_Info.sMapInfo.scenarioName);
        Assert.Equal("Isle Copy", Scenario_Info.sMapInfo.scenarioNameReadable);
        // The built-in's own data: its two contracts (the editor's blank template has none).
        Assert.Equal(new[] { "dWood", "dVegetables" }, Scenario_Info.sContracts.contracts.ConvertAll(c => c.goods.type.Name));
        Assert.Equal("Build a colony, research and craft.", Scenario_Info.sMapInfo.scenarioDescription);
    }

    [Fact]
    public void ClickingTheDeliveryAndConstructionSpritesEditsTheirStartingGoods() {
        Start("click Canvas/EditorBtn", "click Canvas/Editor/NewBtn");
        // In the editor, clicking the delivery storage's sprite opens its goods list with a single
        // wood row.
        Run("click pfEditor_Delivery(Clone)/Sprite");
        string row = EditorUI + "Editor_BuildingGoods/Container/Container/pfEditor_BuildingGoods_Item(Clone)/";
        Assert.Equal("gWood", Host.Find(row + "Sprite").GetComponent<Image>().sprite.name);
        // Add10 then Add on an empty row: 0 + 10 + 1 = 11 wood.
        Run("click " + row + "Add10Btn", "click " + row + "AddBtn");
        Assert.Equal(11, Scenario_Info.sMapBuildings.deliveryStorageGoods.GetAmount(G("dWood")));
        Assert.Equal("11", TextAt(row + "Text"));
        Run("click pfEditor_Construction(Clone)/Sprite");
        row = EditorUI + "Editor_ConstructionGoods/Container/Container/pfEditor_ConstructionGoods_Item(Clone)/";
        // Rem10 takes 10 off the construction's starting wood, leaving 50.
        Run("click " + row + "Rem10Btn");
        Assert.Equal(50, Scenario_Info.sMapBuildings.constructionGoods.GetAmount(G("dWood")));
    }

    [Fact]
    public void EditorMouseModesShowTheirHintAndMoveBuildingsAddIslandsAndRoutes() {
        Start("click Canvas/EditorBtn", "click Canvas/Editor/NewBtn");
        string top = EditorUI + "Editor_TopMessage";
        // A right click cancels a move: the next click moves nothing.
        Pathfinding.Pos mainPos = Scenario_Info.sMapBuildings.mainPos;
        // Move, then a right click (third argument 1) cancels it, so the later left click at
        // 112,112 leaves Main where it was.
        Run("click pfEditor_Main(Clone)/MoveBtn", "tile 112 112 1", "tile 112 112");
        Assert.Equal(mainPos, Scenario_Info.sMapBuildings.mainPos);
        // Move building: the hint, then the next tile click places Main there (island 0 at 100,100).
        Run("click pfEditor_Main(Clone)/MoveBtn");
        Assert.Equal("Click to move building", TextAt(top + "/Text"));
        // Tile clicks use world coordinates; island 0 starts at 100,100, so 105,106 becomes local
        // 5,6.
        Run("tile 105 106");
        Assert.Equal(new Pathfinding.Pos(5, 6), Scenario_Info.sMapBuildings.mainPos);
        // The hint hides once the move is done.
        Assert.False(Host.Find(top).activeSelf);
        // New island: two corners.
        Click(Row(MapRows, "Text", "Add Island").Find("AddBtn"));
        Assert.Equal("Click to set new Island Lower Left corner", TextAt(top + "/Text"));
        Run("tile 150 100");
        Assert.Equal("Click to set new Island Upper Right corner", TextAt(top + "/Text"));
        // Corners 150,100 and 160,112 give width 160 - 150 = 10 and height 112 - 100 = 12; the
        // list shows it as Island 2 though its index is 1.
        Run("tile 160 112");
        MapManager.MapSingle island = MapManager.GetMap()[1];
        Assert.Equal(new[] { 150, 100, 10, 12 }, new[] { island.x, island.y, island.width, island.height });
        Assert.Contains("Island 2: 10x12 at 150,100", Host.Run("show " + Map));
        // New route: from the delivery storage to the port.
        Run("click " + Map + "/RoutesBtn", "click " + EditorUI + "Editor_Routes/NewRouteBtn");
        Assert.Equal("Click to select 'From' building", TextAt(top + "/Text"));
        // In route mode the sprite click picks the building rather than opening its goods list,
        // which stays hidden as checked at the end.
        Run("click pfEditor_Delivery(Clone)/Sprite");
        Assert.Equal("Click to select 'To' building", TextAt(top + "/Text"));
        Run("click pfEditor_Port(Clone)/Sprite");
        Scenario_Info.S_Routes.Single route = Assert.Single(Scenario_Info.sRoutes.routeList);
        Assert.Equal("Delivery Storage > Port, Island 1", route.GetFromString() + " > " + route.GetToString());
        Assert.True(Host.Find(EditorUI + "Editor_Routes").activeSelf);
        Assert.False(Host.Find(EditorUI + "Editor_BuildingGoods").activeSelf);
    }

    [Fact]
    public void EditorModesRefuseSmallOrInsideOutIslandsAndRoutesFromTheConstruction() {
        Start("click Canvas/EditorBtn", "click Canvas/Editor/NewBtn");
        string warning = "GameHandler/UI/Canvas/Tooltip_UI_Warning/Text";
        Click(Row(MapRows, "Text", "Add Island").Find("AddBtn"));
        // 150 to 155 is only 5 tiles wide, not more than 5, so it is refused.
        Run("tile 150 100", "tile 155 120");
        Assert.Equal("Island too small!", TextAt(warning));
        Click(Row(MapRows, "Text", "Add Island").Find("AddBtn"));
        // The second corner lies below and left of the first: 150 - 170 = -20 and 100 - 120 = -20.
        Run("tile 170 120", "tile 150 100");
        Assert.StartsWith("Width or Height is negative!", TextAt(warning));
        // Neither refused island was added.
        Assert.Single(MapManager.GetMap());
        // The scale handle: the new far corner must also leave more than 5 tiles a side.
        Run("click pfEditor_IslandScaleBtn(Clone)/Button", "tile 104 130");
        Assert.Equal("Island too small!", TextAt(warning));
        Assert.Equal(new[] { 32, 26 }, new[] { MapManager.GetMap()[0].width, MapManager.GetMap()[0].height });
        // The construction has no outputs: the mode asks for a 'From' building again.
        Run("click " + Map + "/RoutesBtn", "click " + EditorUI + "Editor_Routes/NewRouteBtn", "click pfEditor_Construction(Clone)/Sprite");
        // The warning comes up and the mode stays on, waiting for another 'From' pick.
        Assert.Equal("Construction does not have outputs!", TextAt(warning));
        Assert.Equal("Click to select 'From' building", TextAt(EditorUI + "Editor_TopMessage/Text"));
        Assert.Empty(Scenario_Info.sRoutes.routeList);
        Assert.False(Host.Find(EditorUI + "Editor_ConstructionGoods").activeSelf);
    }

    [Fact]
    public void TheScenarioMapsTabsAddRowsAndRaiseACostThatAGameFromTheMainMenuPlays() {
        string picks = EditorUI + "Misc_PickOption/Container/Container";
        // The lambda holds the editor steps; the asserts after it read the game that is played
        // from the edited scenario.
        PlayEdited(() => {
            Run("click " + Map + "/Tabs/ObjectivesBtn");
            Assert.Equal("OBJECTIVES", TextAt(Map + "/Title"));
            Click(Row(MapRows, "Text", "Add Objective").Find("AddBtn"));
            // The new objective is added after the existing one.
            Assert.Equal(new[] { "Complete the research Tier 2", "New Objective" }, Scenario_Info.sObjectives.objectiveList.ConvertAll(o => o.objectiveText));
            Assert.Contains("2. New Objective [None]", Host.Run("show " + Map));
            Run("click " + Map + "/Tabs/CostsBtn");
            Scenario_Info.BuildingCost lab = Scenario_Info.costs.GetBuildingCosts()[0];
            int gold = lab.buildCost.gold;
            // Rows are found by their text, which here shows the lab's build cost; on this tab
            // Add10 raises the gold by 100.
            Click(Row(MapRows, "Text", "Lab: " + lab.buildCost).Find("Add10Btn"));
            Assert.Equal(gold + 100, lab.buildCost.gold);
            Run("click " + Map + "/Tabs/ContractsBtn");
            Click(Row(MapRows, "Text", "Add Contract").Find("AddBtn"));
            Click(Row(picks, "Name", "Iron Ingot").Find("Button"));
            // On a contract row Add10 raises the price by 10, the 10 gold read in the game's
            // contracts window below.
            Click(Row(MapRows, "Text", "Iron Ingot, 0 gold each [None]").Find("Add10Btn"));
            Run("click " + Map + "/Tabs/MissionsBtn");
            Click(Row(MapRows, "Text", "Add Mission").Find("AddBtn"));
            Click(Row(picks, "Name", "Vegetables").Find("Button"));
            // On a mission row Add10 raises the amount from 0 to 10, shown in the game as
            // Vegetables x10.
            Click(Row(MapRows, "Text", "Vegetables x0, 0 gold each").Find("Add10Btn"));
            Run("click " + Map + "/Tabs/MessagesBtn");
            Transform add = Row(MapRows, "Text", "Add Side Message");
            // The message is typed into the row's input before Add reads it.
            add.Find("TextInput").GetComponent<InputField>().text = "Iron runs short";
            Click(add.Find("AddBtn"));
        });
        Assert.Contains("Iron runs short", Messages());
        Assert.Contains("New Mission Contract!", Messages());
        // C opens the available contracts window.
        Run("key C");
        Assert.Equal("Vegetables x10", TextAt("GameHandler/UI/Canvas/Window_AvailableContracts/Mission/Text"));
        Assert.Contains("\"Iron Ingot\"", Host.Run("show GameHandler/UI/Canvas/Window_AvailableContracts/Available/Container/Item2"));
        Assert.Equal("10", TextAt("GameHandler/UI/Canvas/Window_AvailableContracts/Available/Container/Item2/Gold"));
    }

    [Fact]
    public void SaveAndSaveAsWriteScenarioFilesTheMainMenuListsForPlay() {
        Start("click Canvas/EditorBtn", "click Canvas/Editor/NewBtn");
        string name = Scenario_Info.sMapInfo.scenarioName;
        // Escape opens the in-game menu; SaveBtn writes under the current scenario name.
        Run("key Escape", "click " + Menu + "SaveBtn");
        Assert.Equal("Saved New Scenario", TextAt(Menu + "SaveText"));
        // GetScenarioInfo gives the file name first and the readable name second.
        string[] info = Scenario_Info.GetScenarioInfo(Scenario_Info.GetFullScenarioInfo(name));
        Assert.Equal(new[] { name, "New Scenario" }, new[] { info[0], info[1] });
        Enter(Menu + "NameInput", "Other Isle");
        // Save As makes the new name the current scenario, so the panel's save below writes there.
        Run("click " + Menu + "SaveAsBtn");
        string other = Scenario_Info.sMapInfo.scenarioName;
        Assert.StartsWith("uOtherIsle_", other);
        Assert.Equal("Other Isle", Scenario_Info.GetScenarioInfo(Scenario_Info.GetFullScenarioInfo(other))[1]);
        // The panel's own save button writes the current name again.
        File.Delete(GameHandler.SCENARIOS_LOC + other + "/info.scn");
        Run("click " + Map + "/SaveBtn");
        Assert.True(File.Exists(GameHandler.SCENARIOS_LOC + other + "/info.scn"));
        Run("click " + Menu + "MainMenuBtn", "frames 4", "click Canvas/PlayBtn");
        Assert.NotNull(Row("Canvas/Play/Container", "Name", "New Scenario"));
        Assert.NotNull(Row("Canvas/Play/Container", "Name", "Other Isle"));
        Directory.Delete(GameHandler.SCENARIOS_LOC + name, true);
        Directory.Delete(GameHandler.SCENARIOS_LOC + other, true);
    }

    [Fact]
    public void TheLevelEditorPaintsLandAndFertilityWithItsBrushAndSavesTheLevel() {
        StartLevelEditor();
        string buttons = EditorUI + "UIEditorButtons/";
        Assert.True(Host.Find(EditorUI + "UIEditorButtons").activeSelf);
        // Island 0's origin is 100,100.
        Run("click " + buttons + "Land_0", "tile 105 105");
        // GetLandMap returns the live array: land[5,5] turns true after the next paint without
        // reading it again.
        bool[,] land = MapManager.GetLandMap(0);
        Assert.False(land[5, 5]);
        Assert.True(land[6, 5]);
        // Nothing is built on water, and land stays free to build on.
        Assert.False(MapManager.GetMap()[0].CanBuildAt(5, 5));
        Assert.True(MapManager.GetMap()[0].CanBuildAt(6, 5));
        Run("click " + buttons + "Land_1", "tile 105 105");
        Assert.True(land[5, 5]);
        // Brush_2 paints a 3 by 3 square around local 10,10, cells 9 to 11, so 12,10 falls outside
        // it.
        Run("click " + buttons + "Wood", "click " + buttons + "Fertility_3", "click " + buttons + "Brush_2", "tile 110 110");
        int[,] wood = MapManager.GetFertilityMap(0, G("dWood"));
        Assert.Equal(new[] { 3, 3, 3, 3 }, new[] { wood[9, 9], wood[11, 11], wood[9, 11], wood[11, 9] });
        Assert.NotEqual(3, wood[12, 10]);
        Run("click " + buttons + "SaveBtn");
        // The level file holds the island's Save text followed by '#', under Resources/Levels in
        // the scenario's name.
        Assert.Equal(MapManager.GetMap()[0].Save() + "#", File.ReadAllText(Application.dataPath + "/Resources/Levels/" + Scenario.name + ".txt"));
    }

    [Fact]
    public void TheEditMapPanelSavesTheIslandUnderTheCameraAsASandboxTemplate() {
        StartLevelEditor();
        // The panel describes the island under the camera, with its size and port.
        Assert.Equal("Island 1: 32x26, Port 26,2 Down", TextAt(EditorUI + "Editor_EditMap/Text"));
        string file = Application.dataPath + "/Resources/SandboxIslands/_1.txt";
        Run("click " + EditorUI + "Editor_EditMap/SaveSandboxBtn");
        MapManager.MapSingle template = new MapManager.MapSingle(File.ReadAllText(file));
        // The file is deleted before the asserts, so a failed assert leaves nothing behind.
        File.Delete(file);
        Assert.Equal(new[] { 32, 26 }, new[] { template.width, template.height });
    }

    [Fact]
    public void WithoutSteamStatsCountOnlyHereAndEachAchievementIsUnlockedAgain() {
        NewGame();
        int days = Steamworks_Stats.stat_days;
        int date = Clock.date;
        // RunUntil waits for the next day, with a limit of 2000; the local day stat rises by one
        // with it.
        Assert.True(RunUntil(() => Clock.date > date, 2000));
        Assert.Equal(days + 1, Steamworks_Stats.stat_days);
        // Steam never says an achievement is held, so the game unlocks it on every editor visit.
        string log = Logged(() => {
            Run("key Escape", "click " + Menu + "MainMenuBtn", "frames 4", "click Canvas/EditorBtn", "click Canvas/Editor/NewBtn", "frames 4");
            Run("key Escape", "click " + Menu + "MainMenuBtn", "frames 4", "click Canvas/EditorBtn", "click Canvas/Editor/NewBtn", "frames 4");
        });
        // Two editor visits give two unlock lines in the log.
        Assert.Equal(2, log.Split("Steam Achievement: openScenarioEditor").Length - 1);
        // The editor visits add no days.
        Assert.Equal(days + 1, Steamworks_Stats.stat_days);
    }

    [Fact]
    public void WithoutSteamAStaleWorkshopCopyIsNeitherSyncedNorRemovedAndStaysPlayable() {
        Boot();
        // A folder named like a Workshop item that no subscription backs.
        WriteScenarioFolder("_424242", "Workshop Isle");
        try {
            Start("click Canvas/PlayBtn");
            Assert.True(Directory.Exists(GameHandler.SCENARIOS_LOC + "_424242"));
            // Without Steam no user packs are listed, yet the folder is kept.
            Assert.DoesNotContain("_424242", Workshop.GetUserPacks());
            Click(Row("Canvas/Play/Container", "Name", "Workshop Isle").Find("Button"));
            Run("frames 4");
            // The loaded scenario takes the folder's name.
            Assert.Equal("_424242", Scenario.name);
        } finally {
            Directory.Delete(GameHandler.SCENARIOS_LOC + "_424242", true);
        }
    }

    [Fact]
    public void UploadingAWorkshopPackWithoutSteamReportsTheFailureAndCreatesNoItem() {
        Boot();
        WriteScenarioFolder("uMyPack", "My Pack");
        try {
            Start("click Canvas/WorkshopBtn");
            Click(Row("Canvas/Workshop/Container", "Name", "My Pack").Find("Button"));
            // The upload reports failure and no item folder _0 appears.
            Assert.Equal("Upload failed", TextAt("Canvas/Workshop/StatusText"));
            Assert.False(Directory.Exists(GameHandler.SCENARIOS_LOC + "_0"));
        } finally {
            Directory.Delete(GameHandler.SCENARIOS_LOC + "uMyPack", true);
        }
    }

    [Fact]
    public void SubscribingToAWorkshopItemWithoutSteamReportsTheFailure() {
        Start("click Canvas/WorkshopBtn");
        Enter("Canvas/Workshop/IdInput", "777");
        // Subscribe, then PageBtn; the status shows the failed download.
        Run("click Canvas/Workshop/SubscribeBtn", "click Canvas/Workshop/PageBtn");
        Assert.Equal("Download failed", TextAt("Canvas/Workshop/StatusText"));
    }

    [Fact]
    public void OptionsAreKeptHereWhenTheCloudRefusesThem() {
        Start("click Canvas/OptionsBtn", "click Canvas/Window_Options/AudioBtn/Button", "click Canvas/Window_Options/Menu_Audio/Master_Right");
        // Apply logs the failed cloud save, while the new volume is still kept in PlayerPrefs.
        Assert.Contains("Cloud Save: Failed", Logged(() => Run("click Canvas/Window_Options/ApplyBtn/Button")));
        Assert.Equal(6, PlayerPrefs.GetInt("MasterVolume", 0));
        // The options window closes after Apply despite the failure.
        Assert.False(Host.Find("Canvas/Window_Options").activeSelf);
    }
}

using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Starts a game as the main menu does and plays it as a player would: typed commands, and the
// calls a window makes where the window class is not written yet.
public static partial class TestGame {

    static StringWriter errors;

    // The main menu's Play, then the row of its list that bears that readable name: built-in
    // scenarios by file name, then the user's; Robot Supplier is the default new game.
    public static void NewGame(string name = "Robot Supplier") {
        Start("click Canvas/PlayBtn");
        Click(Row("Canvas/Play/Container", "Name", name).Find("Button"));
        Run("frames 4");
    }

    // A sandbox game on four islands, the three drawn small: each costs a green token to colonise.
    public static void Sandbox() {
        Start("click Canvas/SandboxBtn", "click Canvas/Sandbox/Islands/LessBtn", "click Canvas/Sandbox/Islands/LessBtn",
            "click Canvas/Sandbox/MediumIslands/LessBtn", "click Canvas/Sandbox/LargeIslands/LessBtn", "click Canvas/Sandbox/CreateBtn");
    }

    // Opens the built-in scenario in the editor, lets edit change it through Scenario_Info as the
    // editor's panels do, saves it with the editor's Save button and plays it from the main menu,
    // where it follows the built-in scenarios.
    public static void PlayEdited(Action edit) {
        Start("click Canvas/EditorBtn");
        Enter("Canvas/Editor/NameInput", "Edited");
        Run("click Canvas/Editor/Container/Item3/Button", "frames 4");
        edit();
        Run("click GameHandler/UI/EditorCanvas/Editor_ScenarioMap/SaveBtn");
        string scenarioName = Scenario_Info.sMapInfo.scenarioName;
        try {
            NewGame("Edited");
            Assert.Equal(scenarioName, Scenario.name);
        } finally {
            Directory.Delete(GameHandler.SCENARIOS_LOC + scenarioName, true);
        }
    }

    // Boots, runs the main menu's commands and runs until the game scene is up.
    public static void Start(params string[] menuCommands) {
        Boot();
        Console.SetError(errors = new StringWriter());
        Run(menuCommands);
        Run("frames 4");
    }

    // Runs typed commands; an exception logged by a frame fails the test.
    public static void Run(params string[] commands) {
        foreach (string command in commands) Assert.Equal("", Host.Run(command));
        Assert.DoesNotContain("Exception", errors.ToString());
    }

    // Clicks tiles of island 0, given as x, y pairs in island coordinates. ("tile 0 0 1", a right
    // click, ends a build mode.)
    public static void Tiles(params int[] xy) {
        for (int i = 0; i < xy.Length; i += 2) Run(Tile(xy[i], xy[i + 1]));
    }

    // The command that clicks tile x, y of island 0 (island coordinates) with that mouse button.
    public static string Tile(int x, int y, int button = 0) {
        Pathfinding.Pos origin = MapManager.GetMap()[0].GetOrigin();
        return "tile " + (origin.x + x) + " " + (origin.y + y) + " " + button;
    }

    // Clicks an object as "click" would, for one no path tells apart (rows that bear their
    // prefab's name, world sprites sharing a name).
    public static void Click(Transform target) {
        EngineLoop.Click(target.gameObject);
        Run("frames 1");
    }

    // The row of a list whose label child reads text, or null.
    public static Transform Row(string list, string label, string text) {
        foreach (Transform row in Host.Find(list).transform) {
            if (row.Find(label).GetComponent<Text>().text == text) return row;
        }
        return null;
    }

    // The scene's root objects of that name (the clones of a prefab).
    public static GameObject[] Roots(string name) {
        return Array.FindAll(SceneManager.GetActiveScene().GetRootGameObjects(), go => go.name == name);
    }

    public static string TextAt(string path) {
        return Host.Find(path).GetComponent<Text>().text;
    }

    // Types into an input field (made blank by Find where the code has not reached it yet).
    public static void Enter(string path, string text) {
        int slash = path.LastIndexOf('/');
        Host.Find(path.Substring(0, slash)).transform.Find(path.Substring(slash + 1)).GetComponent<InputField>().text = text;
    }

    // Runs act and answers what the game logged meanwhile (Debug.Log writes to standard output).
    public static string Logged(Action act) {
        TextWriter stdout = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try {
            act();
        } finally {
            Console.SetOut(stdout);
        }
        return log.ToString();
    }

    // A scenario event that fires on that day.
    public static Scenario_Event.SingleSave Day(int day) {
        return new Scenario_Event.SingleSave(Scenario_Event.Type.Day, new[] { new Scenario_Event.Field(Scenario_Event.Field.Type.Integer, "Day number", "" + day) });
    }

    // Clicks a button of the build menu on the left, opening its submenu first ("SubHousing/...").
    public static void Button(string name) {
        string left = "GameHandler/UI/Canvas/Buttons_Left/";
        string sub = name.Split('/')[0];
        if (sub.StartsWith("Sub") && !Host.Find(left + sub).activeSelf) Run("click " + left + "SideDown/" + sub.Substring(3));
        Run("click " + left + name);
    }

    public static Building B(string name) {
        return Building.instanceList.Find(b => b.Name == name);
    }

    public static GoodsType G(string name) {
        return GoodsType.Get(name);
    }

    public static string Messages() {
        return Host.Run("show GameHandler/UI/Canvas/SideMessages");
    }

    // Roads, Storage 2, a worker house, a marketplace, wood and vegetables harvesters; then a day.
    public static void BuildColony() {
        Run("key E");
        Tiles(2, 19, 29, 19, 12, 10, 12, 18, 25, 20, 25, 20, 14, 20, 14, 20, 16, 6, 16, 8, 4, 20, 4, 21);
        Run("key F"); Tiles(14, 2);
        Run("key T"); Tiles(12, 21);
        Button("SubHousing/Marketplace"); Tiles(8, 20);
        Button("SubHarvesters/dWood"); Tiles(23, 20);
        Button("SubHarvesters/dVegetables"); Tiles(2, 21);
        Run("tile 0 0 1", "frames 900");
    }

    // A researcher house, then, once researchers live there, a lab.
    public static void BuildLab() {
        Run("key G"); Tiles(17, 21); Run("tile 0 0 1", "frames 600");
        Button("SubResearch/Lab"); Tiles(27, 20); Run("tile 0 0 1");
    }

    // Drags a worker route from one tile to another (island coordinates).
    public static void DragRoute(params int[] fromTo) {
        Run("key Q"); Tiles(fromTo); Run("tile 0 0 1");
    }

    // Saves from the in-game menu, goes back to the main menu and loads that save, the only one.
    public static void SaveAndLoad() {
        string saves = Application.dataPath + "/Saves";
        if (Directory.Exists(saves)) Directory.Delete(saves, true);
        string menu = "GameHandler/UI/Canvas/Window_Menu/";
        Run("key Escape", "click " + menu + "SaveBtn", "click " + menu + "MainMenuBtn", "frames 4");
        Run("click Canvas/LoadBtn", "click Canvas/Load/Container/Item0/Button", "frames 4");
    }
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

// Starts a game as the main menu does and plays it as a player would: typed commands, and the
// calls a window makes where the window class is not written yet.
public static partial class TestGame {

    static StringWriter errors;

    // The main menu's Play, then a row of its list: built-in scenarios by name, then the user's;
    // row 0 is the default new game.
    public static void NewGame(int row = 0) {
        Start("click Canvas/PlayBtn", "click Canvas/Play/Container/Item" + row + "/Button");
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
        Pathfinding.Pos origin = MapManager.GetMap()[0].GetOrigin();
        for (int i = 0; i < xy.Length; i += 2) Run("tile " + (origin.x + xy[i]) + " " + (origin.y + xy[i + 1]));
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

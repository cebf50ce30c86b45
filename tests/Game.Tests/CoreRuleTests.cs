/*
 * Checks MyUtils' list, dictionary, vector and array save helpers and the save compression without
 * a running game, then rules that need NewGame: road path-finding and its distances, the daily
 * reputation loss and its thresholds, and side-message deduplication. Path formats a route as its
 * tile positions followed by its distance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestGame;

// The rules the jobs rest on: save helpers, compression, paths, reputation, messages.
public class CoreRuleTests {

    [Fact]
    public void ListsDictionariesAndVectorsSaveAndLoadBackAndAnEmptySaveIsEmpty() {
        List<int> list = new List<int> { 3, 0, 12 };
        // Items are joined with the separator, with none at the end.
        string save = MyUtils.Save_List(list, i => "" + i, "#L#");
        Assert.Equal("3#L#0#L#12", save);
        Assert.Equal(list, MyUtils.Load_List(save, int.Parse, "#L#"));
        // An empty save loads as an empty list, while a trailing separator gives a trailing empty
        // item.
        Assert.Empty(MyUtils.Load_List("", int.Parse, "#L#"));
        Assert.Equal(new[] { "a", "" }, MyUtils.Load_Array("a#L#", s => s, "#L#"));
        // A null list saves as the empty string.
        Assert.Equal("", MyUtils.Save_List<int>(null, i => "" + i, "#L#"));
        Dictionary<string, int> dic = new Dictionary<string, int> { { "dWood", 2 }, { "dVegetables", 0 } };
        Assert.Equal(dic, MyUtils.Load_Dictionary(MyUtils.Save_Dictionary(dic, k => k, v => "" + v, "=", ";"), k => k, int.Parse, "=", ";"));
        Assert.Empty(MyUtils.Load_Dictionary("", k => k, int.Parse, "=", ";"));
        Vector3 v3 = new Vector3(1.5f, -20f, .25f);
        Assert.Equal(v3, MyUtils.Load_Vector3(MyUtils.Save_Vector3(v3)));
        string[] fields = { "a" };
        // The array grows so that index 2 exists, and the new slots get empty strings: one item
        // becomes three.
        MyUtils.StringArrPushIfIndex(2, ref fields);
        Assert.Equal(new[] { "a", "", "" }, fields);
    }

    [Fact]
    public void CompressedStringsComeBackUnchangedOnOneLineWithoutSeparators() {
        // The text holds the save format's separators (#, newline, colon) and a non-ASCII letter,
        // none of which may appear in the compressed form.
        string text = "dWood#GOODSTYPE#Wöod\n:-:" + new string('x', 500);
        string compressed = Save_Load_Handler.GetCompressedString(text);
        Assert.Equal(text, Save_Load_Handler.GetUnCompressedString(compressed));
        Assert.DoesNotContain("#", compressed);
        Assert.DoesNotContain("\n", compressed);
        Assert.DoesNotContain(":", compressed);
        // An empty string also survives the round trip.
        Assert.Equal("", Save_Load_Handler.GetUnCompressedString(Save_Load_Handler.GetCompressedString("")));
    }

    [Fact]
    public void APathRunsOnlyOverRoadsAroundBlockedTilesAndThereIsNoneToAnUnreachableTile() {
        NewGame();
        // From the road under Main to the port's entrance.
        List<Pathfinding.Pos> from = new List<Pathfinding.Pos> { new Pathfinding.Pos(112, 109) }, to = new List<Pathfinding.Pos> { new Pathfinding.Pos(125, 120) };
        // Key E and these tile pairs lay the roads; the last command places them.
        Run("key E"); Tiles(12, 10, 12, 18, 25, 20, 25, 20, 2, 19, 29, 19); Run("tile 0 0 1");
        // Each tile step counts 10: 10 + 13 + 1 = 24 steps, which gives 240.
        Assert.Equal("112,109 112,119 125,119 125,120 = 240", Path(from, to));
        // A building placed over the road cuts the only route, so GetPath returns null.
        Run("key B"); Tiles(12, 15); Run("tile 0 0 1");
        Assert.Null(Pathfinding.GetPath(from, to));
        // A road round the other side of Main.
        Run("key E"); Tiles(22, 10, 22, 18); Run("tile 0 0 1");
        // The detour is also 24 steps (10 + 10 + 3 + 1), so the distance is again 240.
        Assert.Equal("112,109 122,109 122,119 125,119 125,120 = 240", Path(from, to));
    }

    static string Path(List<Pathfinding.Pos> from, List<Pathfinding.Pos> to) {
        PathRoute route = Pathfinding.GetPath(from, to);
        return string.Join(" ", route.path.ConvertAll(n => n.xPos + "," + n.yPos)) + " = " + route.GetDistance();
    }

    [Fact]
    public void ReputationFallsForStarvingHousesAndBelowItsThresholdsLabsSleepAndResearcherHousesCollapse() {
        NewGame();
        BuildLab();
        Building_House house = Building_House.instanceList[0];
        // 9000 frames allow up to ten days for the house to start starving.
        Assert.True(RunUntil(() => house.IsStarving(), 9000));
        Run("frames 900");
        int happiness = WorkerHappiness.happiness;
        Run("frames 900");
        // Each starving day costs 2 reputation.
        Assert.Equal(happiness - 2, WorkerHappiness.happiness);
        Assert.Contains("1 Worker needs not fulfilled!", Messages());
        // As a save would hold it: one more starving day crosses both thresholds.
        WorkerHappiness.Load("41");
        Run("frames 900");
        Assert.Equal(39, WorkerHappiness.happiness);
        // Lab 1 sleeps, lab crafting is refused, and the researcher house collapses, which leaves
        // no houses.
        Assert.True(B("Lab 1").IsSleeping());
        Assert.False(WorkerHappiness.CanEnableLabCrafters());
        Assert.Empty(Building_House.instanceList);
        Assert.Contains("A Researcher House has collapsed!", Messages());
    }

    [Fact]
    public void AListedSideMessageIsNotAddedTwiceAndAUniqueKindKeepsOneMessage() {
        NewGame();
        SideMessages.Add_Message(SideMessages.Thumb.Info, "Hello", false, null);
        // The second, identical Info message is dropped.
        SideMessages.Add_Message(SideMessages.Thumb.Info, "Hello", false, null);
        SideMessages.Add_Message(SideMessages.Thumb.Info, "Other", false, null);
        // Starving messages replace each other, so only the later count stays.
        SideMessages.Add_Message(SideMessages.Thumb.Starving, "2 Worker needs not fulfilled!");
        SideMessages.Add_Message(SideMessages.Thumb.Starving, "3 Worker needs not fulfilled!");
        string shown = Messages();
        Assert.Single(Array.FindAll(shown.Split('\n'), line => line.Contains("\"Hello\"")));
        Assert.Contains("\"Other\"", shown);
        Assert.DoesNotContain("2 Worker", shown);
        Assert.Contains("3 Worker", shown);
        SideMessages.RemoveRelatedMessages(SideMessages.Thumb.Starving);
        // The removal shows after one frame.
        Run("frames 1");
        Assert.DoesNotContain("Worker needs", Messages());
    }
}

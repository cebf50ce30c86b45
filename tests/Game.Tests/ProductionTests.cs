/*
 * Drives a fresh game or an edited scenario through build keys, tile clicks and window buttons,
 * then checks the results both in game state and in the texts and active flags of the UI objects.
 * The building-window tests share one arrangement, a colony with its harvesters, that later steps
 * extend. Each test proceeds in frames: a click takes effect at once, while production, upkeep and
 * unlocks are awaited with RunUntil or run forward with "frames N". The Names and Rows helpers
 * turn blueprint lists and research rows into string arrays, so one Equal checks both content and
 * order.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestGame;

// Production: crafting, blueprints, unlocks, houses and their needs, upkeep and research, driven
// through the build menu, the building windows and the blueprint editor.
public class ProductionTests {

    /// <summary>
    /// Each path ends in a slash so a child name can be appended directly, as in Crafter + "Speed".
    /// </summary>
    const string Canvas = "GameHandler/UI/Canvas/";
    const string Left = Canvas + "Buttons_Left/";
    const string Crafter = Canvas + "pfWindow_Crafter(Clone)/";
    const string Maker = Canvas + "Window_BlueprintMaker/";
    const string Lab = Canvas + "pfWindow_Lab(Clone)/";
    const string Pick = Canvas + "Window_PickResearch/Container/Container/";

    [Fact]
    public void ACrafterTurnsRoutedWoodIntoRedVialsAndItsWindowShowsTheSpeedPerDay() {
        NewGame();
        BuildColony();
        Run("key E"); Tiles(16, 20, 16, 23);
        Button("SubResearch/RedVial"); Tiles(17, 21); Run("tile 0 0 1");
        Building vials = B("Red Vial 1");
        DragRoute(23, 20, 17, 21);
        Assert.True(RunUntil(() => vials.GetStorageCount(G("dRedVial")) >= 3, 2700));
        // The extra frames give the crafter time to complete more cycles before its window is
        // read, so the speed row is not empty.
        Run("frames 600", "click pfCrafter3(Clone)");
        Assert.Contains("sprite:gRedVial", Host.Run("show " + Crafter + "Speed"));
        // Parsing with the invariant culture reads a decimal point the same way whatever the
        // machine's locale.
        Assert.True(float.Parse(TextAt(Crafter + "Speed/pfWindow_Crafter_SpeedItem(Clone)/Count"), System.Globalization.CultureInfo.InvariantCulture) > 0);
    }

    [Fact]
    public void TheCrafterWindowMakesAssignsEditsCopiesAndDeletesBlueprints() {
        NewGame();
        BuildColony();
        Building_Crafter wood = (Building_Crafter)B("Wood 1");
        // The first crafter sprite is Wood 1's.
        Run("click pfCrafter2(Clone)");
        // New: one worker gathers, carries the wood right, drops it and walks back.
        Run("click " + Crafter + "Blueprints/NewBlueprintBtn", "click " + Maker + "AddCrafterBtn");
        // Each click appends one action to the single worker's program, so this order is the saved
        // program: GA, _G, MR, _D, ML.
        foreach (string action in new[] { "GA", "_G", "MR", "_D", "ML" }) Run("click " + Maker + "Program/Actions/" + action);
        Enter(Maker + "NameInput", "Mine");
        Run("click " + Maker + "SaveBtn");
        Crafting.Blueprint mine = Crafting.GetAllBlueprints(wood.GetRecipe()).Find(bp => bp.Name == "Mine");
        // The saved form joins the recipe's goods, the start position 0,0, the action codes run
        // together, and the name, so any change to the program changes this string.
        Assert.Equal("dWood#BP#0,0#UCB#GA_GMR_DML#UCB#None#BP#Mine", mine.Save());
        // A successful save closes the editor; a refused save leaves it open, as the editor test
        // checks.
        Assert.False(Host.Find(Canvas + "Window_BlueprintMaker").activeSelf);
        // Assign: its row.
        Run("click " + Crafter + "Blueprints/Container/Blueprint2/Button");
        Assert.Same(mine, wood.GetBlueprint());
        // Edit: a wait at the end; the crafter running it rebuilds its instance.
        Crafting.BlueprintInstance running = wood.GetBlueprintInstance();
        Run("click " + Crafter + "Blueprints/Container/Blueprint2/EditBtn", "click " + Maker + "Program/Actions/WT", "click " + Maker + "SaveBtn");
        Assert.Equal("dWood#BP#0,0#UCB#GA_GMR_DMLWT#UCB#None#BP#Mine", mine.Save());
        // A different instance shows the edit reached the crafter already running the blueprint,
        // while the assignment itself stays.
        Assert.NotSame(running, wood.GetBlueprintInstance());
        Assert.Same(mine, wood.GetBlueprint());
        // Default: a copy of the recipe's own.
        Run("click " + Crafter + "Blueprints/DefaultBlueprintBtn");
        Assert.Equal(new[] { "Default Wood", "Mine", "Wood" }, Names(wood.GetRecipe()));
        // The third row holds the new copy, the one the second delete below removes.
        Assert.Equal("Wood", TextAt(Crafter + "Blueprints/Container/Blueprint3/Text"));
        // Delete: refused for the blueprint Wood 1 runs, done for the copy.
        Run("click " + Crafter + "Blueprints/Container/Blueprint2/DeleteBtn", "click " + Canvas + "Question_Dialog/YesBtn");
        // Still three blueprints: the refusal leaves the list unchanged and raises a warning
        // tooltip.
        Assert.Equal(3, Names(wood.GetRecipe()).Length);
        Assert.Contains("cannot delete", Host.Run("show " + Canvas + "Tooltip_UI_Warning"));
        Run("click " + Crafter + "Blueprints/Container/Blueprint3/DeleteBtn", "click " + Canvas + "Question_Dialog/YesBtn");
        Assert.Equal(new[] { "Default Wood", "Mine" }, Names(wood.GetRecipe()));
    }

    [Fact]
    public void TheBlueprintEditorKeepsWalksOnTheRecipeTimesAndSavesOnlyClosedOnesUndoesAtMostFourWorkersAndNamesApart() {
        NewGame();
        BuildColony();
        Button("SubResearch/RedVial"); Tiles(17, 21); Run("tile 0 0 1");
        Crafting.Recipe vial = B("Red Vial 1").GetRecipe();
        Run("click pfCrafter3(Clone)", "click " + Crafter + "Blueprints/NewBlueprintBtn");
        // The program panel stays hidden until a worker is added.
        Assert.False(Host.Find(Maker + "Program").activeSelf);
        Run("click " + Maker + "AddCrafterBtn", "click " + Maker + "Program/StartLBtn", "click " + Maker + "Program/StartDBtn");
        // Moving the start left and down puts the worker at 0,0, the grid's corner, which is why
        // the next move left is refused.
        Assert.Equal("0,0", TextAt(Maker + "Crafters/Green/Pos"));
        // A move off the grid is refused; a walk that doesn't come back is neither timed nor saved.
        Run("click " + Maker + "Program/Actions/ML");
        Assert.Contains("leave the Grid", Host.Run("show " + Canvas + "Tooltip_UI_Warning"));
        foreach (string action in new[] { "_G", "MR", "_D" }) Run("click " + Maker + "Program/Actions/" + action);
        // No speed rows are drawn while the walk ends away from its start.
        Assert.Equal(0, Host.Find(Maker + "Speed").transform.childCount);
        Run("click " + Maker + "SaveBtn");
        // The window still being open shows the save was refused.
        Assert.True(Host.Find(Canvas + "Window_BlueprintMaker").activeSelf);
        Run("click " + Maker + "Program/Actions/ML");
        // The final move left brings the worker back to its start, closing the loop, so the speed
        // row appears.
        Assert.Contains("sprite:gRedVial", Host.Run("show " + Maker + "Speed"));
        Run("click " + Maker + "Program/StartRBtn", "click " + Maker + "Program/StartUBtn");
        Assert.Equal("1,1", TextAt(Maker + "Crafters/Green/Pos"));
        // The undo removes only the last action, MR, so GA stays at the end of the program.
        Run("click " + Maker + "Program/Actions/GA", "click " + Maker + "Program/Actions/MR", "click " + Maker + "Program/UndoBtn");
        Assert.Equal("Grab, Move Right, Drop, Move Left, Gather", TextAt(Maker + "Crafters/Green/Actions"));
        for (int i = 0; i < 3; i++) Run("click " + Maker + "AddCrafterBtn");
        Assert.True(Host.Find(Maker + "Crafters/Red").activeSelf);
        // With Green plus three more, four workers exist and the add button hides.
        Assert.False(Host.Find(Maker + "AddCrafterBtn").activeSelf);
        // Removing the three extra workers leaves Green alone, so the saved string below holds a
        // single program.
        Run("click " + Maker + "Crafters/Red/DeleteBtn", "click " + Maker + "Crafters/Yellow/DeleteBtn", "click " + Maker + "Crafters/Blue/DeleteBtn");
        // A name already used for the recipe gets a number.
        Enter(Maker + "NameInput", "Default Red Vial");
        Run("click " + Maker + "SaveBtn");
        Assert.Equal(new[] { "Default Red Vial", "Default Red Vial 2" }, Names(vial));
        // Start 1,1 and actions _G, MR, _D, ML, GA: the undone MR is absent and the name carries
        // its number.
        Assert.Equal("dRed Vial#BP#1,1#UCB#_GMR_DMLGA#UCB#None#BP#Default Red Vial 2", Crafting.GetAllBlueprints(vial)[1].Save());
    }

    static string[] Names(Crafting.Recipe recipe) {
        // Names come in the order GetAllBlueprints returns them, so tests compare ordered arrays.
        return Crafting.GetAllBlueprints(recipe).ConvertAll(bp => bp.Name).ToArray();
    }

    [Fact]
    public void ARecipeLockedUntilDay2GetsItsBuildButtonThatDay() {
        // One event value is set on both recipes, so both unlock on the same day.
        Scenario_Event.SingleSave day2 = Day(2);
        PlayEdited(() => {
            Crafting.GetRecipe("dVegetables").eventSingleSave = day2;
            Crafting.GetRecipe("dRed Vial").eventSingleSave = day2;
        });
        // The harvester button doesn't exist before the unlock, while the research button exists
        // but is inactive; the two groups are checked in different ways.
        Assert.Null(Host.Find(Left + "SubHarvesters/dVegetables"));
        Assert.NotNull(Host.Find(Left + "SubHarvesters/dWood"));
        Assert.False(Host.Find(Left + "SubResearch/RedVial").activeSelf);
        // The button is created, not just shown, once day 2 arrives.
        Assert.True(RunUntil(() => Host.Find(Left + "SubHarvesters/dVegetables") != null, 1800));
        Assert.True(Host.Find(Left + "SubResearch/RedVial").activeSelf);
        Run("key E"); Tiles(2, 19, 5, 19);
        Button("SubHarvesters/dVegetables"); Tiles(2, 21); Run("tile 0 0 1");
        Assert.NotNull(B("Vegetables 1"));
    }

    [Fact]
    public void ABuiltHouseFillsWithWorkersWhoEatItsVegetablesAndThenStarve() {
        NewGame();
        Run("key E"); Tiles(2, 19, 29, 19, 12, 10, 12, 18);
        Run("key T"); Tiles(12, 21); Run("tile 0 0 1");
        Building_House house = (Building_House)B("Worker House 1");
        int maintenance = GameState.MaintenanceCosts;
        Assert.Equal(0, house.workerCount);
        // Ten workers exist before any house; the finished house adds its ten.
        Assert.Equal(10, GameState.GetWorkerCount().GetTotal());
        Assert.True(RunUntil(() => !house.IsUnderConstruction(), 900));
        Run("frames 1");
        Assert.Equal(10, house.workerCount);
        Assert.Equal(20, GameState.GetWorkerCount().GetTotal());
        // Upkeep grows once the house is built and filled.
        Assert.True(GameState.MaintenanceCosts > maintenance);
        // Two vegetables to start with, one eaten per wait; then, with no market, hunger.
        Assert.True(RunUntil(() => house.GetStorageCount(G("dVegetables")) == 1, 900));
        Assert.False(house.IsStarving());
        Assert.True(RunUntil(() => house.GetStorageCount(G("dVegetables")) == 0, 900));
        Assert.True(RunUntil(house.IsStarving, 900));
        Run("click pfHouse_Worker(Clone)");
        // Workers read 10/10 and vegetables 0/5, so the house stores at most five.
        Assert.Equal("10/10", TextAt(Canvas + "pfWindow_House(Clone)/Workers"));
        Assert.Equal("0/5", TextAt(Canvas + "pfWindow_House(Clone)/GoodsContainer/Goods1/Count"));
        Assert.True(Host.Find(Canvas + "pfWindow_House(Clone)/Starving").activeSelf);
    }

    [Fact]
    public void EachDayUpkeepIsPaidTheTopBarWarnsAndAnEmptyTreasuryAngersTheUnpaidWorkers() {
        NewGame();
        // Ten idle workers: 10 * 10 + 55 * 0.3 = 116 in all, of which idle ones pay 30%.
        Assert.Equal("Workers: 35 (used 0, all 116)", TextAt(Canvas + "MaintenanceDebug/Workers"));
        Assert.False(Host.Find(Canvas + "TopBar/TreasuryDecreasingWarning").activeSelf);
        Assert.True(RunUntil(() => Money.GetAmount() < 5000, 900));
        // One upkeep of 35 from the 5000 start: 5000 - 35 = 4965.
        Assert.Equal(4965, Money.GetAmount());
        Assert.True(Host.Find(Canvas + "TopBar/TreasuryDecreasingWarning").activeSelf);
        Assert.Equal("4965 / 5000", TextAt(Canvas + "TopBar/Money"));
        Assert.Contains("Negative Net: -35", Messages());
        // Happiness stays at 100 while upkeep can still be paid.
        Assert.Equal(100, WorkerHappiness.happiness);
        // As a save with an almost empty treasury holds it: the next upkeep can't be paid.
        string[] money = Money.Save().Split("#MONEY#");
        // Only the amount field, before the first separator, is replaced; the other saved fields
        // load back unchanged.
        money[0] = "20";
        Money.Load(string.Join("#MONEY#", money));
        // 20 can't cover the 35 upkeep, so the treasury falls to 0.
        Assert.True(RunUntil(() => Money.GetAmount() == 0, 900));
        Run("frames 1");
        Assert.Contains("10 Unpaid Workers!", Messages());
        // The unpaid upkeep costs 10 happiness: 100 becomes 90.
        Assert.Equal(90, WorkerHappiness.happiness);
    }

    [Fact]
    public void EngineersUnlockWithTier2ResearchAndTheLabWithItsScenarioEvent() {
        PlayEdited(() => Scenario_Info.sMapInfo.labAvailableEvent = Day(2));
        // Researcher houses are offered from the start; engineer and expert houses wait for
        // research.
        Assert.True(Host.Find(Left + "SubHousing/Researcher").activeSelf);
        Assert.False(Host.Find(Left + "SubHousing/Engineer").activeSelf);
        Assert.False(Host.Find(Left + "SubHousing/Expert").activeSelf);
        Assert.False(Host.Find(Left + "SubResearch/Lab").activeSelf);
        // The engineer key does nothing while its button is hidden.
        Run("key Y"); Tiles(17, 21); Run("tile 0 0 1");
        // No house appears at the clicked tile while the engineer button is hidden.
        Assert.Null(B("Engineer House 1"));
        // The lab's call on completing the research.
        Research.ResearchCompleted(Research.GetResearchSingle("sTier2"), false);
        Assert.True(Host.Find(Left + "SubHousing/Engineer").activeSelf);
        // Tier 2 unlocks only the engineer; the expert stays hidden.
        Assert.False(Host.Find(Left + "SubHousing/Expert").activeSelf);
        Run("key Y"); Tiles(17, 21); Run("tile 0 0 1");
        Assert.NotNull(B("Engineer House 1"));
        // The lab button appears only once its day 2 event arrives.
        Assert.True(RunUntil(() => Host.Find(Left + "SubResearch/Lab").activeSelf, 1800));
    }

    [Fact]
    public void TheLabWindowPicksResearchFromTheListOfResearchNotYetDone() {
        NewGame();
        BuildLab();
        Building_Lab lab = (Building_Lab)B("Lab 1");
        Research.Single tier2 = Research.GetResearchSingle("sTier2");
        Run("click pfLab(Clone)", "click " + Lab + "PickResearchBtn");
        // Rows list the research not yet completed, in the container's order.
        Assert.Equal(new[] { "sTier2", "sTier3", "sTier4" }, Rows());
        // sTier3 lists 2 researchers.
        Assert.Equal("2", TextAt(Pick + "sTier3/Researchers"));
        Run("click " + Pick + "sTier2/Button");
        // Picking a row closes the list and sets the lab's research, recipe and default blueprint
        // in one step.
        Assert.False(Host.Find(Canvas + "Window_PickResearch").activeSelf);
        Assert.Same(tier2, lab.researchSingle);
        Assert.Equal("dBlueprint Tier 1", lab.GetRecipe().Name);
        Assert.Equal("Default Blueprint Tier 1", lab.GetBlueprint().Name);
        Assert.Equal("Tier 2, Tier 1", TextAt(Lab + "GoodsType"));
        Assert.True(Host.Find(Lab + "Blueprints/DefaultBlueprintBtn").activeSelf);
        // Delete is refused for the blueprint the lab runs.
        Run("click " + Lab + "Blueprints/Container/pfWindow_Lab_BlueprintItem(Clone)/DeleteBtn", "click " + Canvas + "Question_Dialog/YesBtn");
        // The lab's only blueprint is the one it runs, so the delete is refused and it stays.
        Assert.Equal(new[] { "Default Blueprint Tier 1" }, Names(lab.GetRecipe()));
        // Completed research is no longer offered.
        Research.ResearchCompleted(tier2, false);
        Run("click " + Lab + "PickResearchBtn");
        Assert.Equal(new[] { "sTier3", "sTier4" }, Rows());
        // The next game records its own first researcher day.
        Assert.NotEqual(0, GameTimeline.firstResearcher);
        NewGame();
        Assert.Equal(0, GameTimeline.firstResearcher);
    }

    static string[] Rows() {
        List<string> rows = new List<string>();
        // The trailing slash is trimmed so Find reaches the container itself; its children are
        // read in hierarchy order, one row per research.
        foreach (Transform row in Host.Find(Pick.TrimEnd('/')).transform) rows.Add(row.name);
        return rows.ToArray();
    }

}

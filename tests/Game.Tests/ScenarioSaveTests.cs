/*
 * Drives whole games through the statically imported TestGame helpers and checks what they leave
 * behind: the active scene, buildings, storage, contracts, tutorial messages, islands and save
 * files. Each test starts its own game or menu before doing anything else. Input is fed to Run as
 * command strings, and later steps are polled with RunUntil under a limit, so an assert fails
 * instead of the test hanging. State() builds the text snapshot that the save test compares before
 * and after SaveAndLoad.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestGame;

// Games started from a scenario (new game, tutorial, sandbox, editor), its contracts, and a save
// read back by the matching loaders.
public class ScenarioSaveTests {

    [Fact]
    public void NewGameBuildsTheDefaultColony() {
        NewGame();
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        // Assert.Equal on sequences compares order, so the non-road buildings must appear in
        // instanceList in exactly this order.
        Assert.Equal(new[] { "Delivery Storage", "Delivery", "Construction", "Main", "Port 1" },
            Building.instanceList.FindAll(b => b.type != Building.Type.Road).ConvertAll(b => b.Name));
        Assert.Equal(37, Building.instanceList.FindAll(b => b.type == Building.Type.Road).Count);
        Assert.Same(Building_Main.instance, B("Main"));
        // The starting stock of 20 is also the baseline that
        // AGrabbedContractSellsTheDeliveredGoods subtracts from.
        Assert.Equal(20, B("Delivery Storage").GetStorageCount(G("dVegetables")));
        Assert.Equal(2, Building_Construction.airshipList.Count);
    }

    [Fact]
    public void AGrabbedContractSellsTheDeliveredGoods() {
        NewGame();
        // The scenario grabs its wood contract at the start and offers vegetables.
        Contract wood = Assert.Single(Contract.instanceList);
        Assert.Same(G("dWood"), wood.GetGoods().type);
        Contract.ContractInfo offer = Contract.GetAvailableContracts().Find(info => info.GetGoodsType() == G("dVegetables"));
        // Window_AvailableContracts' call.
        Assert.NotNull(offer.Grab());
        Run("frames 2700");
        // Counts the goods that left storage since the start: if 14 remain, sold is 20 - 14 = 6.
        int sold = 20 - B("Delivery Storage").GetStorageCount(G("dVegetables"));
        Assert.True(sold > 0);
        // Uses >= because the grabbed wood contract also adds revenue; with 6 sold at 5 gold each,
        // the last 3 days must total at least 30.
        Assert.True(Money.GetHistory(3).Sum(day => day.revenue) >= sold * offer.GetGoldPerGood());
    }

    [Fact]
    public void TheTutorialHoldsTheHouseBackUntilItsStepAndStepsOnAsEachActionIsDone() {
        NewGame("Building Basics");
        // Key E is road mode; Tiles takes coordinate pairs, and these ten pairs lay the roads.
        Run("key E"); Tiles(2, 19, 29, 19, 12, 10, 12, 18, 25, 20, 25, 20, 14, 20, 14, 20, 16, 6, 16, 8);
        Run("key F"); Tiles(14, 2);
        Assert.Contains("Welcome! Build a Crafter.", Messages());
        // Key T is house mode; the right click ("tile 0 0 1") ends the mode after the attempt.
        Run("key T"); Tiles(12, 21); Run("tile 0 0 1");
        // The tutorial has not reached its house step yet, so the placement made nothing.
        Assert.Null(B("Worker House 1"));
        Button("SubHarvesters/dWood"); Tiles(23, 20); Run("tile 0 0 1", "frames 300");
        Assert.Contains("Drag a Worker Route", Messages());
        // The route runs from the harvester at 23,20 to the storage placed at 14,2.
        DragRoute(23, 20, 14, 2);
        Assert.Contains("Your Workers carry the goods", Messages());
        Assert.True(RunUntil(() => Messages().Contains("Build a Worker House"), 1800));
        // The same placement as before, now accepted because the tutorial has reached its house
        // step.
        Run("key T"); Tiles(12, 21); Run("tile 0 0 1");
        Assert.NotNull(B("Worker House 1"));
        Assert.True(RunUntil(() => Messages().Contains("Upgrade a Building"), 1800));
        // Tier 2 comes researched; Main crafts the two green tokens from the routed wood.
        string canvas = "GameHandler/UI/Canvas/", token = canvas + "Window_Main/Recipes/Token1/CraftBtn";
        Run("click pfMain(Clone)", "click " + token, "click " + token);
        Assert.True(RunUntil(() => Building_Main.token1 == 2, 6000));
        Run("click pfCrafter2(Clone)", "click " + canvas + "pfWindow_Crafter(Clone)/UpgradeBtn");
        Assert.Contains("Upgrade a Worker Route.", Messages());
        // With no mode on, the tile click opens the storage window at 14,2, whose first route is
        // then upgraded.
        Tiles(14, 2); Run("click " + canvas + "pfWindow_Storage(Clone)/RouteContainer/Container/Route1/UpgradeBtn");
        Assert.Contains("Tutorial complete!", Messages());
    }

    [Fact]
    public void TheBlueprintTutorialHasTheMainsBlueprintMadeThenATokenCraftedAndSpentOnTheSecondIsland() {
        NewGame("Crafting Blueprints");
        Assert.Contains("Build a Lab.", Messages());
        BuildColony();
        BuildLab();
        Assert.Contains("Open the Lab", Messages());
        Run("click pfLab(Clone)");
        Assert.Contains("Open the Main building", Messages());
        string main = "GameHandler/UI/Canvas/Window_Main/", maker = "GameHandler/UI/Canvas/Window_BlueprintMaker/";
        // The wood a route would bring (this tutorial's harvesters wait for blueprints of the player's).
        B("Storage 2").AddGoods(new Goods(G("dWood"), 6));
        Run("click pfMain(Clone)", "click " + main + "Recipes/Token1/CraftBtn");
        // The slot waits for its first blueprint: no percentage while nothing runs.
        Assert.Equal("", TextAt(main + "Slots/Slot1/Progress"));
        Run("click " + main + "NewBlueprintBtn");
        Run("click " + maker + "AddCrafterBtn", "click " + maker + "Program/StartLBtn", "click " + maker + "Program/StartDBtn");
        // Each entry names an action button in the maker's program, clicked in this order.
        foreach (string action in new[] { "_G", "MR", "_D", "MR", "_G", "MR", "_D", "ML", "ML", "ML" }) Run("click " + maker + "Program/Actions/" + action);
        Run("click " + maker + "SaveBtn");
        Assert.Contains("Wait for the Main building", Messages());
        Assert.True(RunUntil(() => Messages().Contains("Craft a Token"), 3000));
        Run("click " + main + "Recipes/Token1/CraftBtn");
        Assert.True(RunUntil(() => Messages().Contains("Spend your Token"), 3000));
        Run("click pfColonizeBtn(Clone)/Sprite");
        Assert.True(MapManager.IsIslandColonized(1));
        Assert.Contains("Tutorial complete!", Messages());
    }

    [Fact]
    public void TheMoneyTutorialStepsOnWithAGrabbedContractItsDeliveryAndTheMissionOfTheSecondDay() {
        NewGame("Making Money");
        Assert.Contains("Grab a Contract.", Messages());
        string offers = "GameHandler/UI/Canvas/Window_AvailableContracts/Available/Container/";
        // Opens the contracts window with key C and grabs the first offer listed.
        Run("key C", "click " + offers + "Item1/GrabBtn");
        Assert.Contains("Deliver goods for your Contract.", Messages());
        Assert.True(RunUntil(() => Messages().Contains("Complete a Mission Contract."), 2700));
        Assert.True(RunUntil(() => Messages().Contains("Tutorial complete!"), 6000));
    }

    [Fact]
    public void ASandboxGameStartsOnItsGeneratedIslands() {
        Sandbox();
        Assert.StartsWith("uSandbox_", Scenario.name);
        Assert.Equal(4, MapManager.GetMap().Count);
        Assert.Same(Building_Main.instance, Building.instanceList.Find(b => b.type == Building.Type.Main));
        // Carries no assert, so it only checks that 300 frames run on the generated map without an
        // exception.
        Run("frames 300");
    }

    [Fact]
    public void TheEditorOpensANewScenarioInEditorMode() {
        Start("click Canvas/EditorBtn", "click Canvas/Editor/NewBtn");
        Run("frames 60");
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.True(GameHandler.isInEditorMode);
        Assert.StartsWith("uNewScenario_", Scenario_Info.sMapInfo.scenarioName);
        // The next start draws other ids, so its new scenario does not overwrite this one.
        string name = Scenario_Info.sMapInfo.scenarioName;
        Start("click Canvas/EditorBtn", "click Canvas/Editor/NewBtn");
        // A second new scenario must get a different name from the first.
        Assert.NotEqual(name, Scenario_Info.sMapInfo.scenarioName);
    }

    [Fact]
    public void ALoadedGameKeepsBuildingsGoodsRoutesResearchTiersHappinessAndMessagesAndGoesOn() {
        NewGame();
        BuildColony();
        DragRoute(23, 20, 14, 2);
        Run("frames 300");
        Research.ResearchCompleted(Research.GetResearchSingle("sTier2"), false);
        WorkerHappiness.TickHappiness(3, 0, 10, 0);
        B("Port 1").AddGoods(new Goods(G("dWood"), 3));
        Building_Main.QueueCrafting(Crafting.recipeList.Find(r => r.Name == "dToken Green"));
        // Paused, nothing ticks between this state and the save.
        Run("frames 30", "key " + Options.K_SpeedPause);
        // The snapshot is taken while paused, so no tick can change the state before the save.
        string saved = State();
        SaveAndLoad();
        // Any difference after loading shows up here, in any building, stock, route or message.
        Assert.Equal(saved, State());
        // The route's worker and Main's crafting carry on.
        int wood = B("Storage 2").GetStorageCount(G("dWood"));
        Assert.True(RunUntil(() => B("Storage 2").GetStorageCount(G("dWood")) > wood && Building_Main.token1 == 1, 2700));
    }

    [Fact]
    public void TheFifthDayIsSavedOnItsOwn() {
        NewGame();
        string saves = Application.dataPath + "/Saves";
        // Deleting the folder first means any day-5 file found afterwards was written by this run.
        if (Directory.Exists(saves)) Directory.Delete(saves, true);
        Assert.True(RunUntil(() => Clock.date == 5, 5000));
        // This overload requires exactly one file matching the suffix; saves from other days may
        // also be present.
        Assert.Single(Directory.GetFiles(saves), file => file.EndsWith("_Day_5.sav"));
    }

    /// <summary>
    /// Builds a text snapshot: global values first, then one line per building with its count of
    /// every goods type in GoodsType.GetAll() order, then one line per route, and finally the
    /// messages. Two snapshots are equal only if all of these match.
    /// </summary>
    static string State() {
        string state = "day " + Clock.date + " money " + Money.GetAmount() + " happiness " + WorkerHappiness.happiness + " tier 2 " + Research.IsUnlocked("sTier2")
            + " contracts " + Contract.instanceList.Count + " offered " + Contract.GetAvailableContracts().Count + "\n";
        foreach (Building b in Building.instanceList) {
            state += b.Name + " " + b.x + "," + b.y + " tier " + b.tier + " " + b.IsUnderConstruction();
            foreach (GoodsType t in GoodsType.GetAll()) state += " " + b.GetStorageCount(t);
            state += "\n";
        }
        foreach (WorkerRoute r in WorkerRoute.instanceList) state += r.from.Name + " > " + r.to.Name + " " + r.GetTier() + " x" + r.GetWorkerCount() + "\n";
        return state + Messages();
    }
}

/*
 * Each test builds a game with NewGame, or with PlayEdited after changing the scenario's settings,
 * drives it with Run commands (keys, clicks, frames, tile picks) and RunUntil waits, and checks
 * both the static game lists and the UI found by path through Host. Contract.instanceList holds
 * the held contracts in their shown order, so a row named ItemN under Held matches entry N of that
 * list. Rows reads chart rows back as text for the chart test.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// Contracts, contractors, missions, objectives and the win, scenario events and messages, the
// supply drop and the daily stats, driven through their windows.
public class ContractTests {

    /// <summary>
    /// Offers and Held end in a slash so that a row name such as Item1, and a child path after it,
    /// can be appended directly.
    /// </summary>
    const string Window = "GameHandler/UI/Canvas/Window_AvailableContracts";
    const string Offers = Window + "/Available/Container/";
    const string Held = Window + "/Active/Container/";

    [Fact]
    public void TheContractsKeyShowsTheOffersAndGrabAddsOneToTheHeldContracts() {
        NewGame();
        Run("key C");
        Assert.True(Host.Find(Window).activeSelf);
        // The scenario grabs its wood contract at the start, so only vegetables can be grabbed.
        Assert.Contains("\"Wood\"", Host.Run("show " + Offers + "Item0"));
        // Its grab button is hidden because that offer is already held.
        Assert.False(Host.Find(Offers + "Item0/GrabBtn").activeSelf);
        Assert.Contains("\"Vegetables\"", Host.Run("show " + Offers + "Item1"));
        Run("click " + Offers + "Item1/GrabBtn");
        // Held in order of pay: vegetables pay less than wood.
        Assert.Equal(new[] { G("dWood"), G("dVegetables") }, Contract.instanceList.Select(c => c.GetGoodsType()));
        Assert.Contains("\"Vegetables\"", Host.Run("show " + Held + "Item1"));
        // Once held, the vegetables offer hides its grab button as well.
        Assert.False(Host.Find(Offers + "Item1/GrabBtn").activeSelf);
    }

    [Fact]
    public void TheHeldContractButtonsReorderResizeAndCancelAContract() {
        NewGame();
        Run("key C", "click " + Offers + "Item1/GrabBtn");
        Contract wood = Contract.instanceList[0], vegetables = Contract.instanceList[1];
        // By pay, wood is first and vegetables second, so TopBtn on row 1 swaps them.
        Run("click " + Held + "Item1/TopBtn");
        Assert.Equal(new[] { vegetables, wood }, Contract.instanceList);
        // Each click moves an amount by one here: vegetables go from 1 to 3, wood from 5 to 4, and
        // DelAmountTotalBtn then drops wood to 1.
        Run("click " + Held + "Item0/AddAmountBtn", "click " + Held + "Item0/AddAmountBtn");
        Assert.Equal(3, vegetables.GetGoods().amt);
        Assert.Equal("3", TextAt(Held + "Item0/Amount"));
        Run("click " + Held + "Item1/DelAmountBtn");
        Assert.Equal(4, wood.GetGoods().amt);
        Run("click " + Held + "Item1/DelAmountTotalBtn");
        Assert.Equal(1, wood.GetGoods().amt);
        // The next day's deliveries follow the new order.
        Assert.True(RunUntil(() => Clock.date == 2, 1000));
        // GetActiveContract gives the first held contract, which is now vegetables.
        Assert.Same(G("dVegetables"), Contract.GetActiveContract().GetGoodsType());
        Run("click " + Held + "Item0/CancelBtn");
        Assert.Equal(new[] { wood }, Contract.instanceList);
        // With one held contract left, the second row is gone rather than hidden.
        Assert.Null(Host.Find(Held + "Item1"));
    }

    [Fact]
    public void ADeliveryPaysWithAPopupAndPleasesItsContractorUntilTheNextDay() {
        NewGame();
        Run("key C", "click " + Offers + "Item1/GrabBtn");
        Contractor blue = Contractor.GetContractor(Contractor.Name.Blue);
        // The held row shows its contractor's sprite, here the blue contractor's.
        Assert.Contains("sprite:contractorBlue", Host.Run("show " + Held + "Item1/Contractor"));
        // 2700 allows up to three days for the first delivery popup, a prefab clone at the root.
        Assert.True(RunUntil(() => Host.Find("pfDelivery_Goods(Clone)") != null, 2700));
        string popup = Host.Run("show pfDelivery_Goods(Clone)");
        Assert.Contains("sprite:gVegetables", popup);
        // Wood is held first, so index 1 is vegetables; the popup shows its inflated gold per good
        // with a plus sign.
        Assert.Contains("\"+" + Contract.instanceList[1].GetGoldPerGoodInflated() + "\"", popup);
        // The delivery lifts the contractor's happiness to 10, and the next day change sets it
        // back to 0.
        Assert.Equal(10, blue.happiness);
        int day = Clock.date;
        Assert.True(RunUntil(() => Clock.date > day, 900));
        Assert.Equal(0, blue.happiness);
    }

    [Fact]
    public void MissionsComeOneAfterAnotherAndEachEndsWhenItsAmountIsDelivered() {
        PlayEdited(() => {
            Scenario_Info.S_Missions missions = Scenario_Info.sMissions;
            // Two vegetables missions of 2 and 3 goods; missionCooldown 1 is the day's wait
            // between them.
            missions.missionContractList.Add(new MissionHandler.SpecialMissionContractInfo(missions.GetUniqueId(), 2, G("dVegetables"), 30));
            missions.missionContractList.Add(new MissionHandler.SpecialMissionContractInfo(missions.GetUniqueId(), 3, G("dVegetables"), 40));
            missions.missionCooldown = 1;
        });
        // MissionHandler.instanceList keeps the missions in the order they were added.
        MissionHandler.SpecialMissionContractInfo first = MissionHandler.instanceList[0], second = MissionHandler.instanceList[1];
        // Without a first-mission event the first mission comes with the game.
        Assert.Contains("New Mission Contract!", Messages());
        Run("key C");
        Assert.Equal("Vegetables x2", TextAt(Window + "/Mission/Text"));
        Assert.Equal("0/2", TextAt(Window + "/Mission/Completed"));
        // The mission's contract is held as row 1, flagged as a mission, and it cannot be
        // cancelled.
        Assert.True(Host.Find(Held + "Item1/Mission").activeSelf);
        Assert.False(Host.Find(Held + "Item1/CancelBtn").activeSelf);
        // Moving it to the top and raising its amount puts its deliveries ahead of wood's; 2700
        // allows up to three days.
        Run("click " + Held + "Item1/TopBtn", "click " + Held + "Item0/AddAmountBtn");
        Assert.True(RunUntil(() => first.completed, 2700));
        // The completed mission's contract leaves the held list at once, but the window text
        // updates only after another frame.
        Assert.DoesNotContain(Contract.instanceList, c => c.IsMissionContract());
        Run("frames 1");
        Assert.Equal("-", TextAt(Window + "/Mission/Text"));
        // The counter is completed missions over all missions: 1 of the 2.
        Assert.Equal("1/2", TextAt(Window + "/Mission/Completed"));
        // The timeline logs one entry, for the first mission.
        Assert.Equal(first.id, Assert.Single(GameTimeline.missionTimelineList).id);
        // The next one after the cooldown of a day.
        int day = Clock.date;
        Assert.True(RunUntil(() => Contract.instanceList.Any(c => c.specialMissionContractInfo == second), 1000));
        // The second mission's contract arrives one day after the first ended, matching
        // missionCooldown 1.
        Assert.Equal(day + 1, Clock.date);
        Assert.Equal("Vegetables x3", TextAt(Window + "/Mission/Text"));
        // The count stays 1/2 until the second mission is delivered.
        Assert.Equal("1/2", TextAt(Window + "/Mission/Completed"));
    }

    [Fact]
    public void TheLastObjectiveDoneShowsTheWinScreenWhoseLeaderboardUploadSteamRefuses() {
        NewGame();
        string win = "GameHandler/UI/Canvas/Window_YouWin";
        // The objective text is shown before the research is done.
        Assert.Equal("Complete the research Tier 2", TextAt("GameHandler/UI/Canvas/Window_Objectives/Text"));
        Assert.False(Host.Find(win).activeSelf);
        // Logged returns what was logged while its action ran; the leaderboard messages are
        // checked below.
        string log = Logged(() => {
            // The lab's call when its research is done (JobTests drives a lab to it).
            Research.ResearchCompleted(Research.GetResearchSingle("sTier2"), false);
            // 30 frames let the objective check, its message and the win window run.
            Run("frames 30");
        });
        Assert.True(Objectives.AllObjectivesDone());
        Assert.False(Host.Find("GameHandler/UI/Canvas/Window_Objectives").activeSelf);
        Assert.Contains("Objective Complete: Complete the research Tier 2", Messages());
        // The timeline records objective index 0.
        Assert.Equal(0, Assert.Single(GameTimeline.objectiveTimelineList).objectiveIndex);
        Assert.True(Host.Find(win).activeSelf);
        // Days: 1, because the win comes on the first day.
        Assert.Equal("Days: 1", TextAt(win + "/DaysText"));
        Assert.Equal("Average Reputation: 0", TextAt(win + "/ReputationText"));
        // The leaderboards: Steam never answers the look-up of the scenario's boards, so no
        // score is sent.
        Assert.Contains("Robot Supplier Days leaderboard not set!", log);
        Assert.Contains("Robot Supplier Reputation leaderboard not set!", log);
        Assert.False(Steamworks_Stats.lead_RobotSupplierDays_set);
        // ContinueBtn closes the win window.
        Run("click " + win + "/ContinueBtn");
        Assert.False(Host.Find(win).activeSelf);
    }

    [Fact]
    public void AScenarioEventOpensAnOfferWhenItsBuildingIsBuiltAndALoadReplaysItSilently() {
        PlayEdited(() => {
            // A worker house built (option 7).
            Scenario_Event.SingleSave houseBuilt = new Scenario_Event.SingleSave(Scenario_Event.Type.Build_Building, new[] { new Scenario_Event.Field(Scenario_Event.Field.Type.Option, "Building Type", "7") });
            // The events line up with the scenario's contracts: wood, the first, has none, and the
            // vegetables offer waits on the house.
            Scenario_Info.sContracts.events.AddRange(new[] { null, houseBuilt });
            Scenario_Info.sMessages.AddNewPopup("Workers are moving in.");
            // The popup is tied to the same event, so it opens when the house is built.
            Scenario_Info.sMessages.popupList[0].scenarioEventSingleSave = houseBuilt;
        });
        string popupWindow = "GameHandler/UI/Canvas/Window_Popup";
        Run("key C");
        // Before the house is built, only the wood offer is listed.
        Assert.Null(Host.Find(Offers + "Item1"));
        // Key T and the tile picks build the house, which fires the event.
        Run("key T"); Tiles(12, 21); Run("tile 0 0 1");
        // The window lists the new offer when opened again.
        Run("key C");
        Assert.Contains("\"Vegetables\"", Host.Run("show " + Offers + "Item1"));
        Assert.True(Host.Find(popupWindow).activeSelf);
        Run("click " + popupWindow + "/CloseBtn");
        // After a save and load, the event is replayed without reopening its popup, and both
        // offers are available.
        SaveAndLoad();
        Assert.False(Host.Find(popupWindow).activeSelf);
        Assert.Equal(2, Contract.GetAvailableContracts().Count);
    }

    [Fact]
    public void AScriptedDayShowsItsSideMessageAndAPopupThatHoldsTheClockUntilClosed() {
        PlayEdited(() => {
            // Day(2) makes an event for the start of day 2, shared by the side message and the
            // popup.
            Scenario_Event.SingleSave dayTwo = Day(2);
            Scenario_Info.S_Messages messages = Scenario_Info.sMessages;
            messages.AddNewSideMessage("Day two begins");
            messages.sideMessageList[0].scenarioEventSingleSave = dayTwo;
            messages.AddNewPopup("The storms are coming.");
            messages.popupList[0].scenarioEventSingleSave = dayTwo;
            messages.popupList[0].title = "NEWS";
            // pause holds the clock while the popup is open, and writeTime sets how long the text
            // takes to type out.
            messages.popupList[0].pause = true;
            messages.popupList[0].writeTime = 1f;
        });
        string popup = "GameHandler/UI/Canvas/Window_Popup";
        // 1000 is enough to cross into day 2.
        Assert.True(RunUntil(() => Host.Find(popup).activeSelf, 1000));
        Assert.Equal(2, Clock.date);
        Assert.Contains("Day two begins", Messages());
        Assert.Equal("NEWS", TextAt(popup + "/Title"));
        Assert.True(Clock.IsPaused());
        // The text is typed out in a second, while the clock stands still.
        Run("frames 10");
        Assert.StartsWith("The st", TextAt(popup + "/Text"));
        Assert.NotEqual("The storms are coming.", TextAt(popup + "/Text"));
        Run("frames 30");
        Assert.Equal("The storms are coming.", TextAt(popup + "/Text"));
        // The speed key can't resume it.
        int tick = Clock.tick;
        // Alpha1 asks for normal speed, but the tick stays the same over 60 frames because the
        // popup's pause wins.
        Run("key Alpha1", "frames 60");
        Assert.Equal(tick, Clock.tick);
        // Closing the popup releases the pause, and the ticks run again within 30 frames.
        Run("click " + popup + "/CloseBtn", "frames 30");
        Assert.False(Host.Find(popup).activeSelf);
        Assert.True(Clock.tick > tick);
    }

    [Fact]
    public void TheSupplyDropGivesItsTokensOnItsDayAndShowsThem() {
        NewGame();
        // The editor's supply drop settings: every second day, one token of the second kind and
        // one more for each day played.
        Scenario_Info.S_MapInfo info = Scenario_Info.sMapInfo;
        info.supplyDropCooldown = 2;
        info.supplyDropBase2 = 1;
        info.supplyDropExtraDay2 = 1;
        string drop = "GameHandler/UI/Canvas/Window_SupplyDrop";
        // A day's 900 frames bring no drop yet; it comes on day 2 with 1 base token plus 1 for
        // each of the 2 days, which makes 3.
        Run("frames 900");
        Assert.False(Host.Find(drop).activeSelf);
        Assert.True(RunUntil(() => Host.Find(drop).activeSelf, 900));
        Assert.Equal(2, Clock.date);
        Assert.Equal(3, Building_Main.token2);
        Assert.Equal("+3", TextAt(drop + "/Token2/Text"));
        // The first kind gives no tokens, so its row is hidden.
        Assert.False(Host.Find(drop + "/Token1").activeSelf);
        Run("click " + drop + "/CloseBtn");
        Assert.False(Host.Find(drop).activeSelf);
    }

    [Fact]
    public void TheChartsListEachClosedDaysReputationAndMoneyAndGrowWithEachNewDay() {
        NewGame();
        BuildColony();
        string charts = "GameHandler/UI/Canvas/Window_Charts";
        Run("click GameHandler/UI/Canvas/Buttons_Right/SideDown/Charts");
        Assert.True(Host.Find(charts).activeSelf);
        // After a day's 900 frames, the history holds days 1 and 2.
        Run("frames 900");
        Assert.Equal(new[] { 1, 2 }, GameStats.GetHistory(-1).Select(day => day.date));
        // Each chart row reads "Day N: value" in history order; money rows are numbered by their
        // position in Money.GetHistory(10).
        Assert.Equal(GameStats.GetHistory(-1).Select(day => "Day " + day.date + ": " + day.workerHappiness), Rows(charts + "/ReputationChart/Container"));
        Assert.Equal(Money.GetHistory(10).Select((day, i) => "Day " + (i + 1) + ": " + day.endAmt), Rows(charts + "/MoneyChart/Container"));
        Assert.Equal("" + GameStats.GetAverageReputation(), TextAt(charts + "/AvgReputation"));
    }

    [Fact]
    public void GrabsStopAtFiveContractsAndAmountsAtTheDeliveryLimit() {
        PlayEdited(() => {
            // Four more offers, paying less than vegetables.
            Scenario_Info.S_Contracts contracts = Scenario_Info.sContracts;
            // Four storage goods other than wood and vegetables become new offers after the
            // scenario's two.
            foreach (GoodsType type in GoodsType.GetAllGoodTypes_Storage().Where(type => type != G("dWood") && type != G("dVegetables")).Take(4)) {
                contracts.contracts.Add(new Contract.ContractInfo(contracts.GetUniqueId(), type, 5));
            }
        });
        // Grabbing Item1 and Item2 holds three contracts: wood, vegetables and one of the new
        // offers.
        Run("key C", "click " + Offers + "Item1/GrabBtn", "click " + Offers + "Item2/GrabBtn");
        Contract wood = Contract.instanceList[0];
        // 15 goods a day at the delivery's first tier, shared by the held contracts.
        for (int i = 0; i < 9; i++) Run("click " + Held + "Item0/AddAmountBtn");
        Assert.Equal(13, wood.GetGoods().amt);
        Assert.Equal(15, Contract.instanceList.Sum(c => c.GetGoods().amt));
        // At the limit a grab takes a good from the largest contract.
        Run("click " + Offers + "Item3/GrabBtn", "click " + Offers + "Item4/GrabBtn");
        Assert.Equal(5, Contract.instanceList.Count);
        Assert.Equal(11, wood.GetGoods().amt);
        // A sixth grab is refused with a warning tooltip, and the count stays at 5.
        Run("click " + Offers + "Item5/GrabBtn");
        Assert.Equal(5, Contract.instanceList.Count);
        Assert.Contains("No free Contract slots!", Host.Run("show GameHandler/UI/Canvas/Tooltip_UI_Warning"));
    }

    /// <summary>
    /// Reads each child row of a chart container in child order, as its Day text, a colon and its
    /// Value text, for comparison with the history lists.
    /// </summary>
    static string[] Rows(string container) {
        return Host.Find(container).transform.Cast<Transform>().Select(row => row.Find("Day").GetComponent<Text>().text + ": " + row.Find("Value").GetComponent<Text>().text).ToArray();
    }
}

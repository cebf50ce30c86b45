using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// The economy (daily money, spending), the clock and its speeds, and the options, music and sounds.
public class EconomyOptionsTests {

    const string UI = "GameHandler/UI/Canvas/";

    static string Text(string path) {
        return Host.Find(path).GetComponent<Text>().text;
    }

    [Fact]
    public void EachDayTheNetIsSettledIntoTheTreasuryAndTheTopBarWarnsWhileItShrinks() {
        NewGame();
        int maintenance = GameState.MaintenanceCosts;
        Assert.True(maintenance > 0);
        Assert.True(RunUntil(() => Clock.date == 2, 1000));
        Assert.Equal(5000 - maintenance, Money.GetAmount());
        Assert.Equal(-maintenance, Money.GetLastDayNet());
        Assert.Equal((5000 - maintenance) + " / 5000", Text(UI + "TopBar/Money"));
        Assert.True(Host.Find(UI + "TopBar/TreasuryDecreasingWarning").activeSelf);
        Assert.Contains("Negative Net: -" + maintenance, Messages());
        // The scenario's wood contract sells wood from the delivery storage (as a route would bring
        // it), and a day's sales outweigh the upkeep; the treasury stops at its maximum.
        B("Delivery Storage").AddGoods(new Goods(G("dWood"), 30));
        Assert.True(RunUntil(() => Money.GetLastDayNet() > 0, 1000));
        Assert.Equal(5000, Money.GetAmount());
        Assert.Equal("5000 / 5000", Text(UI + "TopBar/Money"));
        Assert.False(Host.Find(UI + "TopBar/TreasuryDecreasingWarning").activeSelf);
        Assert.DoesNotContain("Negative Net", Messages());
    }

    [Fact]
    public void BuildingSpendsConstructionGoodsButNoGoldAndTheDaysNetPopsUp() {
        NewGame();
        Building construction = B("Construction");
        int wood = construction.GetStorageCount(G("dWood"));
        Run("key F"); Tiles(14, 2); Run("tile 0 0 1");
        Assert.NotNull(B("Storage 2"));
        int cost = wood - construction.GetStorageCount(G("dWood"));
        Assert.True(cost > 0);
        Assert.Equal(5000, Money.GetAmount());
        Assert.Null(Host.Find(UI + "pfMoneyPopup_UI(Clone)"));
        // The only money event is the day's net, which rises as a popup over the treasury for 1.5 s.
        Assert.True(RunUntil(() => Host.Find(UI + "pfMoneyPopup_UI(Clone)") != null, 1000));
        Assert.Equal(Money.GetLastDayNet().ToString(), Text(UI + "pfMoneyPopup_UI(Clone)/Text"));
        float y = Host.Find(UI + "pfMoneyPopup_UI(Clone)").transform.localPosition.y;
        Run("frames 10");
        Assert.True(Host.Find(UI + "pfMoneyPopup_UI(Clone)").transform.localPosition.y > y);
        Run("frames 40");
        Assert.Null(Host.Find(UI + "pfMoneyPopup_UI(Clone)"));
    }

    [Fact]
    public void TheClockTicksFiveTimesASecondAndTheTopLeftBarShowsTheHourAndTheNewDay() {
        NewGame();
        int tick = Clock.tick;
        Run("frames 60");
        Assert.Equal(tick + 10, Clock.tick);
        Assert.True(RunUntil(() => Clock.tick == 75, 600));
        // Midday: the hour hand, one turn a day, points down; the minute hand up.
        Assert.Equal(180f, Host.Find(UI + "TopLeftBar/ClockHour").transform.localEulerAngles.z, 1);
        Assert.Equal(0f, Host.Find(UI + "TopLeftBar/ClockMinute").transform.localEulerAngles.z, 1);
        Assert.Equal("1", Text(UI + "TopLeftBar/ClockText"));
        Assert.True(RunUntil(() => Clock.date == 2, 600));
        Run("frames 12");
        Assert.Equal("2", Text(UI + "TopLeftBar/ClockText"));
        Assert.StartsWith("2-00:", Text(UI + "TopBar/Time"));
    }

    [Fact]
    public void SpeedKeysSetTheGameSpeedAndTheBackquoteKeyPausesAndResumesIt() {
        NewGame();
        Run("key Alpha3");
        Assert.Equal(Clock.Speed.Ultra, Clock.speed);
        int tick = Clock.tick;
        Run("frames 30");
        Assert.Equal(tick + 25, Clock.tick);
        Run("key BackQuote");
        Assert.True(Clock.IsPaused());
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Host.Find(UI + "TopLeftBar/PausedText").activeSelf);
        tick = Clock.tick;
        Run("frames 30");
        Assert.Equal(tick, Clock.tick);
        // Unpausing returns to the speed before the pause.
        Run("key BackQuote");
        Assert.Equal(Clock.Speed.Ultra, Clock.speed);
        Assert.Equal(5f, Time.timeScale);
        Assert.False(Host.Find(UI + "TopLeftBar/PausedText").activeSelf);
        Run("key Alpha1");
        Assert.Equal(Clock.Speed.Normal, Clock.speed);
        Assert.Equal(1f, Time.timeScale);
    }
}

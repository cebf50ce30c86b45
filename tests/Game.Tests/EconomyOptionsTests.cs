/*
 * Drives games and the main menu through keys, clicks and frames to check the daily money
 * settlement, the clock's rate and speed controls, the options windows and the PlayerPrefs they
 * write, the music player and the sound volume. Tests that change options clear Options.isInit
 * both before and in a finally block, so that a failure does not leak options into the next test.
 * SpeedShown reads which speed button shows its selected sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// The economy (daily money, spending), the clock and its speeds, and the options, music and sounds.
public class EconomyOptionsTests {

    const string UI = "GameHandler/UI/Canvas/";

    [Fact]
    public void EachDayTheNetIsSettledIntoTheTreasuryAndTheTopBarWarnsWhileItShrinks() {
        NewGame();
        // The treasury starts at 5000, its maximum, so the close of day 1 leaves 5000 minus the
        // upkeep.
        int maintenance = GameState.MaintenanceCosts;
        Assert.True(maintenance > 0);
        Assert.True(RunUntil(() => Clock.date == 2, 1000));
        Assert.Equal(5000 - maintenance, Money.GetAmount());
        Assert.Equal(-maintenance, Money.GetLastDayNet());
        // The top bar shows the amount over the maximum, and the warning shows while the last net
        // is negative.
        Assert.Equal((5000 - maintenance) + " / 5000", TextAt(UI + "TopBar/Money"));
        Assert.True(Host.Find(UI + "TopBar/TreasuryDecreasingWarning").activeSelf);
        Assert.Contains("Negative Net: -" + maintenance, Messages());
        // The scenario's wood contract sells wood from the delivery storage (as a route would bring
        // it), and a day's sales outweigh the upkeep; the treasury stops at its maximum.
        B("Delivery Storage").AddGoods(new Goods(G("dWood"), 30));
        Assert.True(RunUntil(() => Money.GetLastDayNet() > 0, 1000));
        Assert.Equal(5000, Money.GetAmount());
        Assert.Equal("5000 / 5000", TextAt(UI + "TopBar/Money"));
        Assert.False(Host.Find(UI + "TopBar/TreasuryDecreasingWarning").activeSelf);
        Assert.DoesNotContain("Negative Net", Messages());
    }

    [Fact]
    public void BuildingSpendsConstructionGoodsButNoGoldAndTheDaysNetPopsUp() {
        NewGame();
        Building construction = B("Construction");
        // Wood held by the Construction building before the build.
        int wood = construction.GetStorageCount(G("dWood"));
        // Key F and the tile at 14,2 build a second storage.
        Run("key F"); Tiles(14, 2); Run("tile 0 0 1");
        Assert.NotNull(B("Storage 2"));
        int cost = wood - construction.GetStorageCount(G("dWood"));
        Assert.True(cost > 0);
        // The cost comes out of Construction's wood, and the gold stays at 5000.
        Assert.Equal(5000, Money.GetAmount());
        Assert.Null(Host.Find(UI + "pfMoneyPopup_UI(Clone)"));
        // The only money event is the day's net, which rises as a popup over the treasury for 1.5 s.
        Assert.True(RunUntil(() => Host.Find(UI + "pfMoneyPopup_UI(Clone)") != null, 1000));
        Assert.Equal(Money.GetLastDayNet().ToString(), TextAt(UI + "pfMoneyPopup_UI(Clone)/Text"));
        // After 10 frames its y is higher; 40 more make 50 frames, about 1.7 s at 30 frames a
        // second, which is past its 1.5 s life.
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
        // 60 frames give 10 ticks, so at 5 ticks a second the loop runs 30 frames a second.
        Assert.Equal(tick + 10, Clock.tick);
        // With the hour hand at half a turn at tick 75, a day is 150 ticks: 30 s, or 900 frames.
        Assert.True(RunUntil(() => Clock.tick == 75, 600));
        // Midday: the hour hand, one turn a day, points down; the minute hand up.
        Assert.Equal(180f, Host.Find(UI + "TopLeftBar/ClockHour").transform.localEulerAngles.z, 1);
        Assert.Equal(0f, Host.Find(UI + "TopLeftBar/ClockMinute").transform.localEulerAngles.z, 1);
        // ClockText shows the day number.
        Assert.Equal("1", TextAt(UI + "TopLeftBar/ClockText"));
        Assert.True(RunUntil(() => Clock.date == 2, 600));
        // 12 frames let the bars catch up with the new day.
        Run("frames 12");
        Assert.Equal("2", TextAt(UI + "TopLeftBar/ClockText"));
        Assert.StartsWith("2-00:", TextAt(UI + "TopBar/Time"));
    }

    [Fact]
    public void SpeedKeysAndTheTopBarsButtonsSetTheGameSpeedAndTheBackquoteKeyPausesAndResumesIt() {
        NewGame();
        Assert.Equal("PlayBtn", SpeedShown());
        // Fast runs at time scale 2, Ultra at 5 and Normal at 1.
        Run("click " + UI + "TopBar/FastBtn");
        Assert.Equal(Clock.Speed.Fast, Clock.speed);
        Assert.Equal(2f, Time.timeScale);
        Assert.Equal("FastBtn", SpeedShown());
        Run("key Alpha3");
        Assert.Equal(Clock.Speed.Ultra, Clock.speed);
        int tick = Clock.tick;
        Run("frames 30");
        // At Ultra, 30 frames (one second) give 25 ticks: 5 ticks a second times 5.
        Assert.Equal(tick + 25, Clock.tick);
        Run("key BackQuote");
        Assert.True(Clock.IsPaused());
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Host.Find(UI + "TopLeftBar/PausedText").activeSelf);
        // While paused, the pause button shows selected and the ticks stop at time scale 0.
        Assert.Equal("PauseBtn", SpeedShown());
        tick = Clock.tick;
        Run("frames 30");
        Assert.Equal(tick, Clock.tick);
        // Unpausing returns to the speed before the pause.
        Run("key BackQuote");
        Assert.Equal(Clock.Speed.Ultra, Clock.speed);
        Assert.Equal(5f, Time.timeScale);
        Assert.False(Host.Find(UI + "TopLeftBar/PausedText").activeSelf);
        // Ultra has no button among the three, so none of them shows selected.
        Assert.Equal("", SpeedShown());
        Run("key Alpha1");
        Assert.Equal(Clock.Speed.Normal, Clock.speed);
        Assert.Equal(1f, Time.timeScale);
        Run("click " + UI + "TopBar/PauseBtn");
        Assert.True(Clock.IsPaused());
        Run("click " + UI + "TopBar/PlayBtn");
        Assert.Equal(Clock.Speed.Normal, Clock.speed);
        Assert.Equal("PlayBtn", SpeedShown());
    }

    // The top bar's speed buttons that show their selected sprite.
    static string SpeedShown() {
        // Concatenates the names of every selected button, so none selected gives "" and two would
        // run together.
        string shown = "";
        foreach (string button in new[] { "PauseBtn", "PlayBtn", "FastBtn" }) {
            if (Host.Find(UI + "TopBar/" + button).GetComponent<Image>().sprite.name.EndsWith("_Selected")) shown += button;
        }
        return shown;
    }

    // The options are a process's statics: each test that changes them starts and ends with a new
    // process's (the next boot reads them again).
    static void FreshOptions() {
        Options.isInit = false;
    }

    [Fact]
    public void TheMainMenusOptionsWindowScalesTheUiSetsVSyncAndTheMusicVolumeAndKeepsAConfirmedResolution() {
        FreshOptions();
        try {
            // Start opens the main menu and clicks its Options button.
            Start("click Canvas/OptionsBtn");
            string window = "Canvas/Window_Options";
            Assert.True(Host.Find(window).activeSelf);
            Assert.True(Host.Find(window + "/Menu_Video").activeSelf);
            Run("click " + window + "/Menu_Video/UIScaling_Right");
            Assert.Equal(1, Options.UIScaling);
            Assert.Equal("1", TextAt(window + "/Menu_Video/UIScaling"));
            // UIScaling 1 scales the canvas to 0.6.
            Assert.Equal(0.6f, Host.Find("Canvas").transform.localScale.x, 3);
            Run("click " + window + "/Menu_Video/VSync");
            Assert.True(Host.Find(window + "/Menu_Video/VSync/Check").activeSelf);
            Assert.Equal(1, QualitySettings.vSyncCount);
            Run("click " + window + "/AudioBtn/Button");
            Assert.True(Host.Find(window + "/Menu_Audio").activeSelf);
            Assert.False(Host.Find(window + "/Menu_Video").activeSelf);
            Run("click " + window + "/Menu_Audio/Music_Right");
            // Music step 6 becomes volume 0.6, a tenth of the shown number.
            Assert.Equal("6", TextAt(window + "/Menu_Audio/Music"));
            Assert.Equal(0.6f, Host.Find("Music_Player").GetComponent<AudioSource>().volume, 3);
            // A resolution is a video change: the big button applies it and asks.
            Run("click " + window + "/VideoBtn/Button", "click " + window + "/Menu_Video/Resolution_Right");
            // Until it is applied, the choice is only the label, and the screen stays 1280 wide.
            Assert.Equal("1920x1080", TextAt(window + "/Menu_Video/Resolution"));
            Assert.Equal(1280, Screen.width);
            Run("click " + window + "/ApplyBtn/Button");
            Assert.Equal(1920, Screen.width);
            Assert.True(Host.Find("Canvas/Question_Dialog").activeSelf);
            Assert.Equal("Keep resolution settings?", TextAt("Canvas/Question_Dialog/Text"));
            // Yes keeps 1920 and writes the options to PlayerPrefs; the 4 frames let the menu
            // scene reload.
            Run("click Canvas/Question_Dialog/YesBtn", "frames 4");
            Assert.Equal(1920, PlayerPrefs.GetInt("ResolutionWidth", 0));
            Assert.Equal(1, PlayerPrefs.GetInt("VSyncCount", 0));
            Assert.Equal(1, PlayerPrefs.GetInt("UIScaling", 0));
            Assert.Equal(6, PlayerPrefs.GetInt("MusicVolume", 0));
            // The main menu is loaded again, its options window closed.
            Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.False(Host.Find(window).activeSelf);
        } finally {
            FreshOptions();
        }
    }

    [Fact]
    public void ARebindingFromTheGameMenuDrivesTheGameAtOnceAndIsReadAtTheNextStartWhileSteamRefusesTheCloud() {
        FreshOptions();
        try {
            NewGame();
            string window = UI + "Window_Options";
            // Escape opens the game menu, whose OptionsBtn swaps it for the options window.
            Run("key Escape", "click " + UI + "Window_Menu/OptionsBtn");
            Assert.True(Host.Find(window).activeSelf);
            Assert.False(Host.Find(UI + "Window_Menu").activeSelf);
            Run("click " + window + "/ControlsBtn/Button");
            string row = window + "/Menu_Controls/Container/Container/SpeedPause/Btn";
            // Clicking a binding's button waits for the next key, with ClickBlocker shown in the
            // meantime.
            Run("click " + row + "/Button");
            Assert.True(Host.Find(window + "/ClickBlocker").activeSelf);
            Run("key P");
            Assert.Equal(KeyCode.P, Options.K_SpeedPause);
            Assert.Equal("P", TextAt(row + "/Text"));
            Assert.False(Host.Find(window + "/ClickBlocker").activeSelf);
            // Back saves the options and returns to the game menu; Steam refuses the cloud copy.
            Assert.Contains("Cloud Save: Failed", Logged(() => Run("click " + window + "/ApplyBtn/Button")));
            Assert.Equal("P", PlayerPrefs.GetString("K_SpeedPause", ""));
            Assert.False(Host.Find(window).activeSelf);
            Assert.True(Host.Find(UI + "Window_Menu").activeSelf);
            // Escape closes the game menu, and BackQuote, the old pause key, no longer pauses.
            Run("key Escape", "key BackQuote");
            Assert.False(Clock.IsPaused());
            Run("key P");
            Assert.True(Clock.IsPaused());
            // The next start (Dont_Destroy_Creator's Options.init) reads the saved binding; Steam,
            // refused, never starts the cloud restore, and one asked for finds no file and keeps it.
            Options.isInit = false;
            Options.K_SpeedPause = KeyCode.BackQuote;
            Options.init();
            Assert.Equal(KeyCode.P, Options.K_SpeedPause);
            // Cloud_Load logs its failure and leaves the binding at P.
            Assert.Contains("Cloud Load: Failed", Logged(Options.Cloud_Load));
            Assert.Equal(KeyCode.P, Options.K_SpeedPause);
        } finally {
            FreshOptions();
        }
    }

    [Fact]
    public void TheGameMenuSkipsPausesAndResumesTheMusic() {
        NewGame();
        AudioSource music = Host.Find("Music_Player").GetComponent<AudioSource>();
        Assert.Equal("progress", music.clip.name);
        Run("key Escape", "click " + UI + "Window_Menu/SkipSongBtn");
        Assert.Equal("sunshine", music.clip.name);
        Assert.True(music.isPlaying);
        // Paused longer than the song: it waits, and goes on where it was.
        Run("click " + UI + "Window_Menu/PauseMusicBtn", "frames 2000");
        Assert.False(music.isPlaying);
        Assert.Equal("sunshine", music.clip.name);
        Run("click " + UI + "Window_Menu/ResumeMusicBtn");
        Assert.True(music.isPlaying);
        Assert.Equal("sunshine", music.clip.name);
        // After the resume, the song ends within 1900 frames, and "lifesFantastic" follows and
        // plays.
        Assert.True(RunUntil(() => music.clip.name == "lifesFantastic", 1900));
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void SoundsAreSilentWhileTheSceneStartsThenPlayAtTheSoundVolumeOption() {
        FreshOptions();
        try {
            NewGame();
            AudioSource sounds = Host.Find("Sound_Manager").GetComponent<AudioSource>();
            // The clock's start set the speed twice, silently.
            Assert.Null(sounds.oneShotClip);
            // Alpha3 plays the speed sound at full volume; four Sound_Left clicks then take the
            // option from 10 to 6, which plays at 0.6.
            Run("key Alpha3");
            Assert.Equal("TimeSwoosh", sounds.oneShotClip.name);
            Assert.Equal(1f, sounds.oneShotVolume);
            Run("key Escape", "click " + UI + "Window_Menu/OptionsBtn", "click " + UI + "Window_Options/AudioBtn/Button");
            for (int i = 0; i < 4; i++) Run("click " + UI + "Window_Options/Menu_Audio/Sound_Left");
            Assert.Equal("6", TextAt(UI + "Window_Options/Menu_Audio/Sound"));
            Run("click " + UI + "Window_Options/ApplyBtn/Button", "key Escape");
            Run("key F"); Tiles(14, 2); Run("tile 0 0 1");
            Assert.Equal("Building", sounds.oneShotClip.name);
            Assert.Equal(0.6f, sounds.oneShotVolume, 3);
        } finally {
            FreshOptions();
        }
    }

    [Fact]
    public void AStoryPopupsPauseRefusesTheSpeedKeysUntilItIsClosedThenTheSpeedComesBack() {
        NewGame();
        Run("key Alpha3");
        // A scenario popup that pauses (Scenario_Info's call).
        Window_Popup.Show("Title", "Text", 400, 300, true, 0f);
        Assert.True(Clock.IsPaused());
        // Neither the pause key, the speed keys nor the play button lift a popup's pause.
        Run("key BackQuote", "key Alpha1", "key Alpha3", "click " + UI + "TopBar/PlayBtn");
        Assert.True(Clock.IsPaused());
        Assert.Equal("PauseBtn", SpeedShown());
        Assert.Equal(0f, Time.timeScale);
        Run("click " + UI + "Window_Popup/CloseBtn");
        Assert.Equal(Clock.Speed.Ultra, Clock.speed);
        Assert.Equal(5f, Time.timeScale);
    }

    [Fact]
    public void AnUnconfirmedResolutionRevertsOnNoOrAfterTenSecondsAndARebindOntoAUsedKeySwapsThem() {
        FreshOptions();
        try {
            Start("click Canvas/OptionsBtn");
            string window = "Canvas/Window_Options";
            Run("click " + window + "/Menu_Video/Resolution_Right", "click " + window + "/ApplyBtn/Button");
            Assert.Equal(1920, Screen.width);
            // No at once puts the screen, the option and the label back to 1280x720.
            Run("click Canvas/Question_Dialog/NoBtn");
            Assert.Equal(1280, Screen.width);
            Assert.Equal(1280, Options.ResolutionWidth);
            Assert.Equal("1280x720", TextAt(window + "/Menu_Video/Resolution"));
            // Unanswered, the dialog goes and the resolution comes back after 10 s.
            Run("click " + window + "/Menu_Video/Resolution_Right", "click " + window + "/ApplyBtn/Button", "frames 290");
            Assert.Equal(1920, Screen.width);
            Run("frames 20");
            Assert.Equal(1280, Screen.width);
            Assert.False(Host.Find("Canvas/Question_Dialog").activeSelf);
            // The pause key onto the road's key: the road takes the pause's old key. Shift is read
            // apart from the other keys.
            Run("click " + window + "/ControlsBtn/Button");
            string rows = window + "/Menu_Controls/Container/Container/";
            // E was the road's key, so the road takes BackQuote, the pause's old key.
            Run("click " + rows + "SpeedPause/Btn/Button", "key E");
            Assert.Equal(KeyCode.E, Options.K_SpeedPause);
            Assert.Equal(KeyCode.BackQuote, Options.K_Road);
            Assert.Equal("BackQuote", TextAt(rows + "K_Road/Btn/Text"));
            // Binding the road to LeftShift is accepted.
            Run("click " + rows + "K_Road/Btn/Button", "key LeftShift");
            Assert.Equal(KeyCode.LeftShift, Options.K_Road);
        } finally {
            FreshOptions();
        }
    }
}

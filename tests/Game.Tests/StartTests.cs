using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// The process start, the main menu and its widgets, the camera and the global keys and mouse
// buttons of a game, and the UI pieces they all go through.
public class StartTests {

    const string Canvas = "GameHandler/UI/Canvas/";

    [Fact]
    public void BootMakesThePersistentObjectsOnceLoadsTheSettingsAndStartsTheMusic() {
        // A new process: the options are read once a process.
        Options.isInit = false;
        Start();
        Assert.Equal("en-US", Thread.CurrentThread.CurrentCulture.Name);
        // First run: the screen's size is stored; the defaults are applied.
        Assert.Equal(1, PlayerPrefs.GetInt("FirstTime", 0));
        Assert.Equal(Screen.width, Options.ResolutionWidth);
        Assert.Equal(8, QualitySettings.antiAliasing);
        Assert.Equal(.5f, AudioListener.volume);
        Assert.False(Application.runInBackground);
        Assert.True(Host.Find("Music_Player").GetComponent<AudioSource>().isPlaying);
        Assert.True(Host.Find("TimeManager_Updater").TryGetComponent(out CursorManager_Updater _));

        Run("click Canvas/PlayBtn", "click Canvas/Play/Container/Item3/Button", "frames 4");
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        // The game scene's creator copy removes itself; the kept objects are there once.
        foreach (string name in new[] { "Dont_Destroy_Creator", "Sound_Manager", "TimeManager_Updater", "Music_Player", "BitmapFont_20000" }) {
            Assert.Single(Roots(name));
        }
        Assert.Same(Dont_Destroy_Creator.bitmapFont_20000, Host.Find("BitmapFont_20000"));
    }

    [Fact]
    public void TheMainMenuShowsOnePanelAtATimeOpensTheOptionsAndQuits() {
        Start();
        string[] panels = { "Play", "Load", "Editor", "Sandbox", "Workshop" };
        foreach (string panel in panels) {
            Run("click Canvas/" + panel + "Btn");
            foreach (string other in panels) Assert.Equal(other == panel, Host.Find("Canvas/" + other).activeSelf);
        }
        Run("click Canvas/Workshop/CloseBtn");
        Assert.False(Host.Find("Canvas/Workshop").activeSelf);
        // The built-in scenarios are listed under Play by file name, with their readable names.
        string[] builtIn = { "Building Basics", "Crafting Blueprints", "Making Money", "Robot Supplier", "Tutorial" };
        for (int i = 0; i < builtIn.Length; i++) Assert.Equal(builtIn[i], TextAt("Canvas/Play/Container/Item" + i + "/Name"));

        Run("click Canvas/PlayBtn", "click Canvas/OptionsBtn");
        Assert.False(Host.Find("Canvas/Play").activeSelf);
        Assert.True(Host.Find("Canvas/Window_Options").activeSelf);
        Run("click Canvas/Window_Options/ApplyBtn/Button");
        Assert.False(Host.Find("Canvas/Window_Options").activeSelf);

        // Steam refused at start: its store, review and forum overlays open nothing, and the menu stays.
        Run("click Canvas/StoreBtn", "click Canvas/ReviewBtn", "click Canvas/ForumsBtn");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

        // The refusal already asked to quit; the Quit button asks again.
        Application.quitRequested = false;
        Run("click Canvas/QuitBtn");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void TheEndlessWidgetShowsItsOwnGamesWithoutNetworkRotatesAndOpensTheFeaturedPage() {
        Start();
        string widget = "Canvas/EndlessLoopWidget/";
        // The download fails (no network), so the three built-in games stay and there is no next page.
        Assert.Equal("GameCorpDX", Featured());
        Assert.False(Host.Find(widget + "NextGames").activeSelf);
        Assert.Equal("SurvivorSquad_Small", Host.Find(widget + "VisualGame_Small_2").GetComponent<Image>().sprite.texture.name);
        // Every 6 seconds the next game is featured.
        Run("frames 181");
        Assert.Equal("SurvivorSquadGauntlets", Featured());
        Run("click " + widget + "VisualGame_Small_2");
        Assert.Equal("SurvivorSquad", Featured());
        // Hovering the big image shows its overlay and stops the carousel; its click opens the page.
        Assert.Contains("Application.OpenURL http://www.title-two.example/index2.html?r=bt", Logged(() => Run("click " + widget + "VisualGame")));
        Assert.True(Host.Find(widget + "VisualGame_Over").activeSelf);
        Run("frames 400");
        Assert.Equal("SurvivorSquad", Featured());
    }

    static string Featured() {
        return Host.Find("Canvas/EndlessLoopWidget/VisualGame").GetComponent<Image>().sprite.texture.name;
    }

    [Fact]
    public void TheNewsletterPostsTheEmailAndShowsTheServersAnswerOrAnError() {
        Start();
        string news = "Canvas/EndlessNewsletter/";
        // Only the characters of an address reach the field.
        InputField input = Host.Find(news + "TxtEmail").GetComponent<InputField>();
        Assert.Equal('a', input.onValidateInput("", 0, 'a'));
        Assert.Equal('\0', input.onValidateInput("", 0, '!'));

        // The post goes through a proxy on this machine, which answers as the list's server does.
        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        IWebProxy proxy = WebRequest.DefaultWebProxy;
        WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port);
        try {
            Task<string> request = Task.Run(() => Answer(server, "1"));
            input.text = "player@example.com";
            Run("click " + news + "SubmitBtn");
            Assert.True(Host.Find(news + "Loading").activeSelf);
            Assert.True(WaitFor(() => Host.Find(news + "Result").activeSelf));
            Assert.Contains("POST http://www.newsletter.example/newsletter_emailGame.php", request.Result);
            Assert.EndsWith("email=player%40example.com", request.Result);
            Assert.False(Host.Find(news + "Loading").activeSelf);
            Assert.Equal("That email address has already been added to the mailing list.", Host.Find(news + "Result/Label").GetComponent<Text>().text);
            Run("click " + news + "Result/CloseBtn");
            Assert.False(Host.Find(news + "Result").activeSelf);

            // No server: the answer is an error.
            server.Stop();
            Run("click " + news + "SubmitBtn");
            Assert.True(WaitFor(() => Host.Find(news + "Result").activeSelf));
            Assert.Equal("Error!", Host.Find(news + "Result/Label").GetComponent<Text>().text);
        } finally {
            WebRequest.DefaultWebProxy = proxy;
            server.Stop();
        }
    }

    // Reads one request and answers it; returns the request.
    static string Answer(TcpListener server, string reply) {
        using (TcpClient client = server.AcceptTcpClient()) {
            NetworkStream stream = client.GetStream();
            string request = "";
            byte[] buffer = new byte[4096];
            int headerEnd;
            while ((headerEnd = request.IndexOf("\r\n\r\n")) < 0) request += Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
            int length = 0;
            foreach (string line in request.Substring(0, headerEnd).Split("\r\n")) {
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15).Trim());
            }
            while (request.Length < headerEnd + 4 + length) request += Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
            byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + reply.Length + "\r\nConnection: close\r\n\r\n" + reply);
            stream.Write(answer, 0, answer.Length);
            return request;
        }
    }

    // Runs frames until done, for at most 10 seconds of real time (the reply comes on another thread).
    static bool WaitFor(Func<bool> done) {
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!done() && DateTime.Now < end) {
            Thread.Sleep(5);
            Run("frames 1");
        }
        return done();
    }

    [Fact]
    public void TheCameraPansEdgeScrollsZoomsCentresAndTracksTheIslandItIsOver() {
        // A sandbox, for islands to move between.
        Sandbox();
        Transform camera = Camera.main.transform;
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2);
        Vector3 start = camera.position;
        Run("key W", "key A");
        Assert.True(camera.position.y > start.y && camera.position.x < start.x);
        // The mouse at the right edge scrolls right.
        start = camera.position;
        Input.mousePosition = new Vector3(Screen.width - 1, Screen.height / 2);
        Run("frames 2");
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2);
        Assert.True(camera.position.x > start.x);
        Assert.Equal(start.y, camera.position.y);

        // Zoom steps of 40, with the keys and the wheel.
        float size = Camera.main.orthographicSize;
        Run("key KeypadMinus", "frames 30");
        Assert.Equal(size + 40, Camera.main.orthographicSize);
        Input.SetAxis("Mouse ScrollWheel", 1f);
        Run("frames 1");
        Input.SetAxis("Mouse ScrollWheel", 0f);
        Run("frames 30");
        Assert.Equal(size, Camera.main.orthographicSize);

        // A window's "centre" call moves the view to another island, which becomes the active one.
        Assert.Equal(0, GameState.activeIslandId);
        GameHandler.MoveCamera(MapManager.GetCenterPos(1));
        Assert.True(RunUntil(() => GameState.activeIslandId == 1, 300));
        // The centre key brings it back to Main.
        Run("key Space");
        Assert.True(RunUntil(() => Vector3.Distance(camera.position, Building_Main.instance.GetCenterWorldPosition() + new Vector3(0, 0, -10)) < 2, 300));
        Assert.True(RunUntil(() => GameState.activeIslandId == 0, 30));
    }

    [Fact]
    public void RightClickOpensTheBuildMenuAtTheMouseItsRowsSetTheModeAndRightClickCancelsIt() {
        NewGame();
        Run("tile 0 0 1");
        Assert.True(Host.Find(Canvas + "Window_MouseBuildMenu").activeSelf);
        // The rows are the build buttons the left menu shows; the locked Engineer house is left out.
        string menu = Canvas + "Window_MouseBuildMenu/Container";
        Transform road = Row(menu, "Name", "Road");
        Assert.Null(Row(menu, "Name", "Engineer"));
        Click(road.Find("Button"));
        Assert.False(Host.Find(Canvas + "Window_MouseBuildMenu").activeSelf);
        Assert.Equal(GameHandler.BuildMode.Road, Mode());
        // With a mode on, a right click only ends it.
        Run("tile 0 0 1");
        Assert.Equal(GameHandler.BuildMode.None, Mode());
        Assert.False(Host.Find(Canvas + "Window_MouseBuildMenu").activeSelf);
        // A right click toggles the menu; a left click in the world hides it.
        Run("tile 0 0 1", "tile 0 0 1");
        Assert.False(Host.Find(Canvas + "Window_MouseBuildMenu").activeSelf);
        Run("tile 0 0 1");
        Assert.True(Host.Find(Canvas + "Window_MouseBuildMenu").activeSelf);
        Run("tile 0 0");
        Assert.False(Host.Find(Canvas + "Window_MouseBuildMenu").activeSelf);
    }

    static GameHandler.BuildMode Mode() {
        GameHandler.GetActiveBuildMode(out GameHandler.BuildMode mode, out Crafting.Recipe recipe, out Building_House.Type houseType);
        return mode;
    }

    static Building_House.Type HouseType() {
        GameHandler.GetActiveBuildMode(out GameHandler.BuildMode mode, out Crafting.Recipe recipe, out Building_House.Type houseType);
        return houseType;
    }

    [Fact]
    public void TheRotateKeyAndTheMiddleButtonTurnTheBuildingBeingPlaced() {
        NewGame();
        try {
            Button("SubHousing/Marketplace");
            Run("key R");
            Tiles(8, 14);
            Assert.Equal(Building.Layout.Left, B("Marketplace 1").layout);
            Run(Tile(0, 0, 2), Tile(0, 0, 3));
            Tiles(8, 10);
            Assert.Equal(Building.Layout.Right, B("Marketplace 2").layout);
            // Roads don't turn.
            Run("key E", "key R", "tile 0 0 1");
            Button("SubHousing/Marketplace");
            Tiles(14, 4);
            Assert.Equal(Building.Layout.Right, B("Marketplace 3").layout);
        } finally {
            // The layout is kept for the process, as the next game starts with it.
            GameHandler.SetRotation(Building.Layout.Down);
        }
    }

    [Fact]
    public void ShortcutKeysPressTheShownSideMenuButtons() {
        NewGame();
        (string key, GameHandler.BuildMode mode)[] modes = { ("F", GameHandler.BuildMode.Storage), ("E", GameHandler.BuildMode.Road),
            ("Q", GameHandler.BuildMode.NewRouteDrag), ("B", GameHandler.BuildMode.Demolish), ("T", GameHandler.BuildMode.House) };
        foreach (var m in modes) {
            Run("key " + m.key);
            Assert.Equal(m.mode, Mode());
        }
        Run("key G");
        Assert.Equal(Building_House.Type.Researcher, HouseType());
        // The Engineer and Expert houses are locked: their buttons are hidden and their keys do nothing.
        Run("key Y", "key H");
        Assert.Equal(Building_House.Type.Researcher, HouseType());
        foreach (string key in new[] { "V", "C", "X" }) Run("key " + key);
        foreach (string window in new[] { "Window_Main", "Window_AvailableContracts", "Window_RouteList" }) Assert.True(Host.Find(Canvas + window).activeSelf);
    }

    [Fact]
    public void TheMenuKeyOpensTheMenuThatSavesOpensTheOptionsControlsTheMusicAndGoesBackToTheMainMenu() {
        NewGame();
        string menu = Canvas + "Window_Menu/";
        Run("key Escape");
        Assert.True(Host.Find(Canvas + "Window_Menu").activeSelf);
        string saves = Application.dataPath + "/Saves/";
        Directory.CreateDirectory(saves);
        string[] before = Directory.GetFiles(saves);
        Run("click " + menu + "SaveBtn");
        string save = Assert.Single(Directory.GetFiles(saves), file => Array.IndexOf(before, file) < 0);
        File.Delete(save);
        Assert.EndsWith("_Day_1.sav", save);
        Assert.StartsWith("Saved at ", Host.Find(menu + "SaveText").GetComponent<Text>().text);

        Run("click " + menu + "OptionsBtn");
        Assert.False(Host.Find(Canvas + "Window_Menu").activeSelf);
        Assert.True(Host.Find(Canvas + "Window_Options").activeSelf);
        Run("click " + Canvas + "Window_Options/ApplyBtn/Button");
        Assert.False(Host.Find(Canvas + "Window_Options").activeSelf);
        Assert.True(Host.Find(Canvas + "Window_Menu").activeSelf);

        // The music buttons act at once (the stand-in's clips are empty, so a new one starts each frame).
        AudioSource music = Host.Find("Music_Player").GetComponent<AudioSource>();
        AudioClip clip = music.clip;
        EngineLoop.Click(Host.Find(menu + "SkipSongBtn"));
        Assert.NotSame(clip, music.clip);
        EngineLoop.Click(Host.Find(menu + "PauseMusicBtn"));
        Assert.False(music.isPlaying);
        EngineLoop.Click(Host.Find(menu + "ResumeMusicBtn"));
        Assert.True(music.isPlaying);

        Run("key Escape");
        Assert.False(Host.Find(Canvas + "Window_Menu").activeSelf);
        Run("key Escape", "click " + menu + "MainMenuBtn", "frames 4");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheCloseKeyClosesEveryOpenWindow() {
        NewGame();
        Run("key V", "key C", "key X", "key Escape");
        string[] windows = { "Window_Main", "Window_AvailableContracts", "Window_RouteList", "Window_Menu" };
        foreach (string window in windows) Assert.True(Host.Find(Canvas + window).activeSelf);
        Run("key Z");
        foreach (string window in windows) Assert.False(Host.Find(Canvas + window).activeSelf);
    }

    [Fact]
    public void TheSleepKeyPutsTheFrontCrafterWindowsBuildingToSleepAndWakesIt() {
        NewGame();
        Button("SubHarvesters/dWood");
        Tiles(23, 20);
        Run("tile 0 0 1", "click pfCrafter2(Clone)");
        Building wood = B("Wood 1");
        Transform window = Host.Find(Canvas + "pfWindow_Crafter(Clone)").transform;
        Assert.Equal("SLEEP", window.Find("SleepBtn/Text").GetComponent<Text>().text);
        Run("key L");
        Assert.True(wood.IsSleeping());
        Assert.Equal("RESUME", window.Find("SleepBtn/Text").GetComponent<Text>().text);
        Run("key L");
        Assert.False(wood.IsSleeping());
    }

    [Fact]
    public void AWorldSpriteIgnoresAClickWhileThePointerIsOverTheUI() {
        NewGame();
        GameObject main = Host.Find("pfMain(Clone)");
        // Over the UI: Unity still sends the sprite its mouse messages, through the panel in front.
        EngineLoop.Hover(Host.Find(Canvas + "Buttons_Right/SideDown/Info"));
        Assert.True(main.TryGetComponent(out Button_Sprite sprite));
        typeof(Button_Sprite).GetMethod("OnMouseUpAsButton", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sprite, null);
        Run("frames 1");
        Assert.False(Host.Find(Canvas + "Window_Main").activeSelf);
        Run("click pfMain(Clone)");
        Assert.True(Host.Find(Canvas + "Window_Main").activeSelf);
    }

    [Fact]
    public void ATooltipShowsItsTextWhileTheMouseIsOverItsButton() {
        NewGame();
        GameObject tooltip = Host.Find(Canvas + "Tooltip_UI");
        GameObject button = Host.Find(Canvas + "Buttons_Right/SideDown/Contracts");
        Assert.False(tooltip.activeSelf);
        EngineLoop.Hover(button);
        Run("frames 1");
        Assert.True(tooltip.activeSelf);
        Assert.Equal("Contracts [C]", tooltip.transform.Find("Text").GetComponent<Text>().text);
        EngineLoop.Unhover(button);
        Run("frames 1");
        Assert.False(tooltip.activeSelf);
    }

    [Fact]
    public void TheCameraStaysOnTheMapAndWithinTheZoomLimits() {
        NewGame();
        // The mouse in the bottom-left corner scrolls until the map's edge.
        Input.mousePosition = Vector3.zero;
        Run("frames 400");
        Assert.Equal(new Vector3(0, 0, -10), Camera.main.transform.position);
        for (int i = 0; i < 8; i++) Run("key KeypadMinus");
        Run("frames 60");
        Assert.Equal(300, Camera.main.orthographicSize);
    }

    [Fact]
    public void ShortcutKeysAreOffWhileANameIsTyped() {
        NewGame();
        Button("SubHarvesters/dWood");
        Tiles(23, 20);
        Run("tile 0 0 1", "click pfCrafter2(Clone)", "click " + Canvas + "pfWindow_Crafter(Clone)/Blueprints/NewBlueprintBtn");
        string maker = Canvas + "Window_BlueprintMaker/";
        Assert.True(Host.Find(Canvas + "Window_BlueprintMaker").activeSelf);
        Run("click " + maker + "NameInput", "key E", "key Escape");
        Assert.Equal(GameHandler.BuildMode.None, Mode());
        Assert.False(Host.Find(Canvas + "Window_Menu").activeSelf);
        // Clicking elsewhere leaves the field, and the keys work again.
        Run("click " + maker + "Title", "key E");
        Assert.Equal(GameHandler.BuildMode.Road, Mode());
    }
}

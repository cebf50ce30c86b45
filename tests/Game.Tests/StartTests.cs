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

        Run("click Canvas/PlayBtn", "click Canvas/Play/Container/Item0/Button", "frames 4");
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        // The game scene's creator copy removes itself; the kept objects are there once.
        foreach (string name in new[] { "Dont_Destroy_Creator", "Sound_Manager", "TimeManager_Updater", "Music_Player", "BitmapFont_20000" }) {
            Assert.Single(Array.FindAll(SceneManager.GetActiveScene().GetRootGameObjects(), go => go.name == name));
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
        // The built-in scenario is listed under Play with its readable name.
        Assert.False(string.IsNullOrEmpty(Host.Find("Canvas/Play/Container/Item0/Name").GetComponent<Text>().text));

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
        TextWriter stdout = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try {
            Run("click " + widget + "VisualGame");
        } finally {
            Console.SetOut(stdout);
        }
        Assert.Contains("Application.OpenURL http://www.title-two.example/index2.html?r=bt", log.ToString());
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
            // Typing shows the address in the field's label.
            input.transform.Find("Text").GetComponent<Text>().text = "player@example.com";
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
}

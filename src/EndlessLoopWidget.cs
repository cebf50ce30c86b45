/*
 * Runs a rotating panel that advertises other games, with one large image and sale badge, up to
 * three thumbnails per page, and a button for paging. Setup wires hover and click handlers, fills
 * a shared list with three bundled entries the first time, and starts a remote fetch. The fetch
 * updates discounts, adds new entries with downloaded images, and replaces the list. Update
 * advances the selection every six unscaled seconds until the user hovers the large image or pages
 * by hand. The list and the download flag are static, so every widget instance in the process
 * shares them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class EndlessLoopWidget : MonoBehaviour {

    /// <summary>
    /// Remote rows with this exact name are never added as new entries.
    /// </summary>
    private const string thisGameName = "Blueprint Tycoon";
    /// <summary>
    /// Sent as the r query parameter when the large image is clicked.
    /// </summary>
    private const string referral = "bt";

    private class EndlessLoopWidget_Game {

        public string name;
        public string url;
        public Texture2D img;
        public Texture2D imgSmall;
        public int discount;

        public EndlessLoopWidget_Game(string name, string url, Texture2D img, Texture2D imgSmall, int discount) {
            this.name = name;
            this.url = url;
            this.img = img;
            this.imgSmall = imgSmall;
            this.discount = discount;
        }
    }

    /// <summary>
    /// Set only after a successful fetch, so a later instance retries after a failure but never
    /// after a success.
    /// </summary>
    static bool alreadyDownloaded;

    private float timer;
    /// <summary>
    /// Null until the first Setup fills it. It is shared by all instances and swapped wholesale
    /// when the download finishes.
    /// </summary>
    static List<EndlessLoopWidget_Game> EndlessLoopWidget_Games = null;
    /// <summary>
    /// Cleared by hovering the large image or clicking NextGames. Nothing sets it back, so rotation
    /// stays off for this instance.
    /// </summary>
    private bool timedCarousel = true;
    /// <summary>
    /// Index into the whole list, whereas pageIndex counts groups of three. For example, with 7
    /// games, index 4 is on page 1.
    /// </summary>
    private int selectedCarousel;
    private int pageIndex;

    void Start() {
        Setup();
    }

    private void Update() {
        if (timedCarousel) {
            timer += Time.unscaledDeltaTime;
            // With 4 games the selection runs 0,1,2,3,0. Going from 2 to 3 changes the page from 0
            // to 1, so the thumbnails are rebuilt before the large image is set.
            if (timer >= 6f) {
                timer = 0f;
                selectedCarousel = (selectedCarousel + 1) % EndlessLoopWidget_Games.Count;
                int newPageIndex = selectedCarousel / 3;
                if (newPageIndex != pageIndex) {
                    pageIndex = newPageIndex;
                    EndlessLoopWidget_SetupGameArray(EndlessLoopWidget_Games);
                }
                EndlessLoopWidget_DisplayGame(EndlessLoopWidget_Games[selectedCarousel]);
            }
        }
    }

    private void Setup() {
        Transform trans = transform;
        Transform transGameOver = trans.Find("VisualGame_Over");
        transGameOver.gameObject.SetActive(false);
        trans.Find("VisualGame").GetComponent<Button_UI>().MouseOverOnceFunc = () => {
            transGameOver.gameObject.SetActive(true);
            timedCarousel = false;
        };
        trans.Find("VisualGame").GetComponent<Button_UI>().MouseOutOnceFunc = () => {
            transGameOver.gameObject.SetActive(false);
        };
        trans.Find("NextGames").GetComponent<Button_UI>().ClickFunc = () => {
            if (EndlessLoopWidget_Games.Count > 3) {
                // The page count is the list size divided by three, rounded up. With 7 games there
                // are 3 pages, so pageIndex cycles 0,1,2 while selectedCarousel is left unchanged.
                pageIndex = (pageIndex + 1) % Mathf.CeilToInt((float)EndlessLoopWidget_Games.Count / 3f);
                EndlessLoopWidget_SetupGameArray(EndlessLoopWidget_Games);
                timedCarousel = false;
            }
        };
        // The coroutine shows this button only once it knows the list holds more than three games.
        trans.Find("NextGames").gameObject.SetActive(false);

        if (EndlessLoopWidget_Games == null) {
            EndlessLoopWidget_Games = new List<EndlessLoopWidget_Game>();
            EndlessLoopWidget_Games.Add(new EndlessLoopWidget_Game("Game Corp DX", "http://www.studio-portal.example/", (Texture2D)Resource_Loader.Load("EndlessLoopWidget/GameCorpDX"), (Texture2D)Resource_Loader.Load("EndlessLoopWidget/GameCorpDX_Small"), 0));
            EndlessLoopWidget_Games.Add(new EndlessLoopWidget_Game("Survivor Squad Gauntlets", "http://www.title-two.example/gauntlets/", (Texture2D)Resource_Loader.Load("EndlessLoopWidget/SurvivorSquadGauntlets"), (Texture2D)Resource_Loader.Load("EndlessLoopWidget/SurvivorSquadGauntlets_Small"), 0));
            EndlessLoopWidget_Games.Add(new EndlessLoopWidget_Game("Survivor Squad", "http://www.title-two.example/index2.html", (Texture2D)Resource_Loader.Load("EndlessLoopWidget/SurvivorSquad"), (Texture2D)Resource_Loader.Load("EndlessLoopWidget/SurvivorSquad_Small"), 0));
        }
        // Draws page 0, because pageIndex starts at zero in a new instance.
        EndlessLoopWidget_SetupGameArray(EndlessLoopWidget_Games);
        selectedCarousel = 0;

        if (!alreadyDownloaded) {
            StartCoroutine(EndlessLoopWidget_Download());
        }
    }

    private IEnumerator EndlessLoopWidget_Download() {
        string url = "http://www.studio-portal.example/endlessWidget";
        WWW www = new WWW(url);
        yield return www;
        
        List<EndlessLoopWidget_Game> downloadedList = null;
        if (www.error != null) {
            Debug.Log("Could not contact Endless Widget");
        } else {
            Debug.Log("Endless Widget Downloaded");
            alreadyDownloaded = true;
            downloadedList = new List<EndlessLoopWidget_Game>();
            // Each line holds '#'-separated fields: name, link, image base name, and discount
            // percent. Lines with fewer than four fields are skipped.
            string[] split = www.text.Split(new string[] { "\n" }, System.StringSplitOptions.None);
            foreach (string splitThis in split) {
                string[] content = splitThis.Split(new string[] { "#" }, System.StringSplitOptions.None);
                if (content.Length >= 4) {
                    bool found = false;
                    // An entry already in the list, matched by name, keeps its bundled textures
                    // and takes the remote discount. The new list follows the response's line
                    // order.
                    for (int i=0; i<EndlessLoopWidget_Games.Count; i++) {
                        EndlessLoopWidget_Game game = EndlessLoopWidget_Games[i];
                        if (game.name == content[0]) {
                            found = true;
                            if (game.discount != int.Parse(content[3])) {
                                game.discount = int.Parse(content[3]);
                            }
                            downloadedList.Add(game);
                        }
                    }
                    // A new entry is added only if it is not already listed, its name differs from
                    // thisGameName, and its link is an absolute http or https address.
                    if (!found && content[0] != thisGameName && IsWebUrl(content[1])) {
                        // If the image request fails, the 1x1 texture stays as the image.
                        Texture2D img = new Texture2D(1, 1, TextureFormat.ARGB32, true);
                        www = new WWW("http://www.studio-portal.example/EndlessWidget/"+content[2]+".png");
                        yield return www;
                        if (www.error == null) {
                            www.LoadImageIntoTexture(img);
                        }
                        Texture2D imgSmall = new Texture2D(1, 1, TextureFormat.ARGB32, true);
                        www = new WWW("http://www.studio-portal.example/EndlessWidget/" + content[2] + "_Small.png");
                        yield return www;
                        if (www.error == null) {
                            www.LoadImageIntoTexture(imgSmall);
                        }
                        downloadedList.Add(new EndlessLoopWidget_Game(content[0], content[1], img, imgSmall, int.Parse(content[3])));
                    }
                }
            }
        }
        // If the fetch fails or produces no entries, the current list is kept.
        if (downloadedList != null && downloadedList.Count > 0) {
            EndlessLoopWidget_Games = downloadedList;
        }
        Transform trans = transform;
        trans.Find("NextGames").gameObject.SetActive(EndlessLoopWidget_Games.Count > 3);
        EndlessLoopWidget_SetupGameArray(EndlessLoopWidget_Games);
        selectedCarousel = 0;
    }

    /// <summary>
    /// Returns true only for absolute URIs whose scheme is http or https. Relative or unparsable
    /// strings give false.
    /// </summary>
    private static bool IsWebUrl(string url) {
        System.Uri uri;
        if (!System.Uri.TryCreate(url, System.UriKind.Absolute, out uri)) {
            return false;
        }
        return uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps;
    }

    /// <summary>
    /// Hides all three thumbnail slots, then fills them from games[pageIndex*3] onward until the
    /// list ends. For example, with 5 games on page 1, indices 3 and 4 go into slots 0 and 1, and
    /// slot 2 stays hidden.
    /// </summary>
    private void EndlessLoopWidget_SetupGameArray(List<EndlessLoopWidget_Game> games) {
        Transform trans = transform;
        Transform transBig = trans.Find("VisualGame");
        trans.Find("VisualGame_Small_" + 0).gameObject.SetActive(false);
        trans.Find("VisualGame_Small_" + 1).gameObject.SetActive(false);
        trans.Find("VisualGame_Small_" + 2).gameObject.SetActive(false);
        int transCount = 0;
        for (int i = pageIndex * 3; i < pageIndex * 3 + 3; i++) {
            if (i >= games.Count) {
                break;
            }
            EndlessLoopWidget_Game game = games[i];
            trans.Find("VisualGame_Small_" + transCount).GetComponent<Image>().sprite = Sprite.Create(game.imgSmall, new Rect(0f, 0f, game.imgSmall.width, game.imgSmall.height), new Vector2(0.5f, 0.5f));
            trans.Find("VisualGame_Small_" + transCount).gameObject.SetActive(true);
            // The game variable is declared inside the loop, so each click handler captures its
            // own entry rather than the last one.
            trans.Find("VisualGame_Small_" + transCount).GetComponent<Button_UI>().ClickFunc = () => {
                EndlessLoopWidget_DisplayGame(game);
            };

            Transform transSale = trans.Find("VisualGame_Small_" + transCount).Find("Sale");
            // The badge appears only for a positive discount. For example, 25 is shown as "-25%".
            if (game.discount > 0) {
                transSale.gameObject.SetActive(true);
                transSale.Find("Discount").GetComponent<Text>().text = "-" + game.discount + "%";
            }
            else {
                transSale.gameObject.SetActive(false);
            }

            transCount++;
        }

        // Shows the page's first game large and restarts the six-second countdown from zero.
        EndlessLoopWidget_DisplayGame(games[pageIndex * 3]);

        timer = 0f;
    }

    /// <summary>
    /// Sets the large sprite and badge for the given game. It then replaces the click handler so
    /// that a click opens that game's link with "?r=" and the referral value appended.
    /// </summary>
    private void EndlessLoopWidget_DisplayGame(EndlessLoopWidget_Game game) {
        Transform trans = transform;
        Transform transBig = trans.Find("VisualGame");

        Transform transSale = transBig.Find("Sale");
        transBig.GetComponent<Image>().sprite = Sprite.Create(game.img, new Rect(0f, 0f, game.img.width, game.img.height), new Vector2(0.5f, 0.5f));
        if (game.discount > 0) {
            transSale.gameObject.SetActive(true);
            transSale.Find("Discount").GetComponent<Text>().text = "-" + game.discount + "%";
        } else {
            transSale.gameObject.SetActive(false);
        }

        transBig.GetComponent<Button_UI>().ClickFunc = () => {
            Application.OpenURL(game.url + "?r=" + referral);
        };
    }
}

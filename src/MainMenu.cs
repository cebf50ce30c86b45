using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main menu, on the MainMenu scene's canvas. The main buttons open one panel at a time: play a
/// scenario, load a save, start the editor, generate a sandbox, or upload to the workshop. Built-in
/// scenarios are the 'd' text assets in Resources/Scenarios (dDefault is only the editor's
/// template); user, sandbox and workshop scenarios are the folders under GameHandler.SCENARIOS_LOC.
/// </summary>
public class MainMenu : MonoBehaviour {

    private static MainMenu instance;

    public Transform pfMainMenu_Item;

    private static readonly string[] panels = { "Play", "Load", "Editor", "Sandbox", "Workshop" };

    // The order of NewSandboxScenario's parameters. Difficulties run 1 easy, 2 normal, 3 hard; the
    // island sizes are weights for picking each new island.
    private static readonly string[] sandboxSettings = { "Islands", "Gold", "Research", "Needs", "BlueprintSpeed", "Fertility", "SmallIslands", "MediumIslands", "LargeIslands" };
    private static readonly int[] sandboxMin = { 0, 1, 1, 1, 1, 1, 0, 0, 0 };
    private static readonly int[] sandboxMax = { 10, 3, 3, 3, 3, 3, 5, 5, 5 };
    private int[] sandboxValues = { 5, 2, 2, 2, 2, 2, 1, 1, 1 };

    private Transform windowOptions;

    private void Awake() {
        instance = this;
        // Back on the menu no editor session is pending, so no scenario loaded from here on gets
        // the editor's rename.
        Scenario_Info.modifyName = null;

        windowOptions = transform.Find("Window_Options");
        windowOptions.gameObject.SetActive(false);

        SetupButton(transform, "PlayBtn", () => ShowPanel("Play"));
        SetupButton(transform, "LoadBtn", () => ShowPanel("Load"));
        SetupButton(transform, "EditorBtn", () => ShowPanel("Editor"));
        SetupButton(transform, "SandboxBtn", () => ShowPanel("Sandbox"));
        SetupButton(transform, "WorkshopBtn", () => ShowPanel("Workshop"));
        SetupButton(transform, "OptionsBtn", () => {
            ShowPanel(null);
            windowOptions.gameObject.SetActive(true);
            windowOptions.GetComponent<Window_Options>().SetBackFunc(() => {
                windowOptions.gameObject.SetActive(false);
            });
        });
        SetupButton(transform, "StoreBtn", SteamManager.OpenStorePageOverlay);
        SetupButton(transform, "ReviewBtn", SteamManager.OpenGameReviewOverlay);
        SetupButton(transform, "ForumsBtn", SteamManager.ShowForums);
        SetupButton(transform, "QuitBtn", Application.Quit);
        foreach (string panel in panels) {
            SetupButton(transform.Find(panel), "CloseBtn", () => ShowPanel(null));
        }

        Transform editor = transform.Find("Editor");
        editor.Find("NameInput").GetComponent<InputField>().text = "New Scenario";
        SetupButton(editor, "NewBtn", () => {
            Scenario_Info.NewScenario(editor.Find("NameInput").GetComponent<InputField>().text);
        });

        Transform sandbox = transform.Find("Sandbox");
        sandbox.Find("NameInput").GetComponent<InputField>().text = "Sandbox";
        for (int i = 0; i < sandboxSettings.Length; i++) {
            int index = i;
            Transform setting = sandbox.Find(sandboxSettings[i]);
            SetupButton(setting, "LessBtn", () => ChangeSandboxValue(index, -1));
            SetupButton(setting, "MoreBtn", () => ChangeSandboxValue(index, +1));
            ChangeSandboxValue(index, 0);
        }
        SetupButton(sandbox, "CreateBtn", () => {
            int[] v = sandboxValues;
            Play(Scenario_Info.NewSandboxScenario(sandbox.Find("NameInput").GetComponent<InputField>().text, v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7], v[8]));
        });

        Transform workshop = transform.Find("Workshop");
        // Is_Downloaded subscribes to an item not yet subscribed; Steam then installs it and
        // Workshop copies it into the scenarios folder and calls RefreshWorkshop. Workshop's call
        // results exist only once Steam has started, so without Steam it is not called.
        SetupButton(workshop, "SubscribeBtn", () => {
            string workshopId = workshop.Find("IdInput").GetComponent<InputField>().text;
            SetWorkshopStatus(!SteamManager.Initialized ? "Download failed" : Workshop.Is_Downloaded(workshopId) ? "Downloaded" : "Downloading...");
        });
        SetupButton(workshop, "PageBtn", () => {
            SteamManager.ShowWorkshop(workshop.Find("IdInput").GetComponent<InputField>().text);
        });

        ShowPanel(null);
    }

    private void Start() {
        RefreshLists();
    }

    /// <summary>
    /// Workshop calls this whenever its scenario folders change, in any scene.
    /// </summary>
    public static void RefreshWorkshop() {
        if (instance != null) {
            instance.RefreshLists();
        }
    }

    private void RefreshLists() {
        Transform playContainer = ClearContainer("Play");
        Transform editorContainer = ClearContainer("Editor");
        int playIndex = 0, editorIndex = 0;

        foreach (TextAsset textAsset in Resources.LoadAll<TextAsset>("Scenarios")) {
            string scenarioName = textAsset.name;
            if (scenarioName[0] != 'd' || scenarioName == "dDefault") {
                continue;
            }
            string[] info = Scenario_Info.GetScenarioInfo(Save_Load_Handler.GetUnCompressedString(textAsset.text));
            Sprite sprite = SpriteHolder.GetSprite(info[2]);
            AddItem(playContainer, playIndex++, info[1], info[3], sprite, () => Play(scenarioName));
            // The editor opens a copy, under the typed name, so the built-in file stays as it is.
            AddItem(editorContainer, editorIndex++, info[1], info[3], sprite, () => {
                Scenario_Info.LoadDefaultScenario(scenarioName, transform.Find("Editor").Find("NameInput").GetComponent<InputField>().text);
            });
        }
        string[] folders = Directory.GetDirectories(GameHandler.SCENARIOS_LOC);
        Array.Sort(folders, StringComparer.Ordinal);
        // The workshop list below names some of these folders again.
        Dictionary<string, string> folderNamesReadable = new Dictionary<string, string>();
        foreach (string folder in folders) {
            string scenarioName = Path.GetFileName(folder);
            string[] info = Scenario_Info.GetScenarioInfo(Scenario_Info.GetFullScenarioInfo(scenarioName));
            folderNamesReadable[scenarioName] = info[1];
            AddItem(playContainer, playIndex++, info[1], info[3], SpriteHolder.GetSprite(info[2], scenarioName), () => Play(scenarioName));
        }

        Transform workshopContainer = ClearContainer("Workshop");
        List<string> userPacks = Workshop.GetUserPacks();
        for (int i = 0; i < userPacks.Count; i++) {
            string folder = userPacks[i];
            string nameReadable = folderNamesReadable[folder];
            AddItem(workshopContainer, i, nameReadable, Workshop.GetDescription(folder), null, () => {
                // As for subscribing, without Steam the upload is not started.
                if (!SteamManager.Initialized) {
                    SetWorkshopStatus("Upload failed");
                    return;
                }
                SetWorkshopStatus("Uploading " + nameReadable + "...");
                Workshop.Try_Upload_Workshop_Pack(folder, () => SetWorkshopStatus("Uploaded " + nameReadable), () => SetWorkshopStatus("Upload failed"));
            });
        }

        Transform loadContainer = ClearContainer("Load");
        string[] saveNames = Save_Load_Handler.GetSaveNames();
        for (int i = 0; i < saveNames.Length; i++) {
            string saveName = saveNames[i];
            AddItem(loadContainer, i, saveName, string.Empty, null, () => {
                Save_Load_Handler.Load(saveName);
                GameHandler.mode = GameHandler.Mode.Normal;
                GameHandler.load = true;
                Loader.Load("GameScene");
            });
        }
    }

    private static void Play(string scenarioName) {
        GameHandler.scenarioName = scenarioName;
        GameHandler.mode = GameHandler.Mode.Normal;
        GameHandler.load = false;
        Loader.Load("GameScene");
    }

    private void ShowPanel(string panelName) {
        foreach (string panel in panels) {
            transform.Find(panel).gameObject.SetActive(panel == panelName);
        }
    }

    private Transform ClearContainer(string panelName) {
        Transform container = transform.Find(panelName).Find("Container");
        foreach (Transform child in container) {
            Destroy(child.gameObject);
        }
        return container;
    }

    private void AddItem(Transform container, int index, string name, string description, Sprite sprite, MyUtils.DelVoid clickFunc) {
        Transform item = Instantiate(pfMainMenu_Item);
        item.name = "Item" + index;
        item.SetParent(container, false);
        item.localPosition = new Vector3(0, index * -60f);
        item.Find("Name").GetComponent<Text>().text = name;
        item.Find("Description").GetComponent<Text>().text = description;
        item.Find("Sprite").GetComponent<Image>().sprite = sprite;
        item.Find("Button").GetComponent<Button_UI>().ClickFunc = clickFunc;
    }

    private void ChangeSandboxValue(int index, int change) {
        sandboxValues[index] = Mathf.Min(Mathf.Max(sandboxValues[index] + change, sandboxMin[index]), sandboxMax[index]);
        transform.Find("Sandbox").Find(sandboxSettings[index]).Find("Value").GetComponent<Text>().text = sandboxValues[index].ToString();
    }

    private void SetWorkshopStatus(string text) {
        transform.Find("Workshop").Find("StatusText").GetComponent<Text>().text = text;
    }

    private static void SetupButton(Transform parent, string buttonName, MyUtils.DelVoid clickFunc) {
        parent.Find(buttonName).GetComponent<Button_UI>().ClickFunc = clickFunc;
    }
}

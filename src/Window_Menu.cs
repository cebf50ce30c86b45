/*
 * Wires the menu's buttons once in Awake and then starts the menu hidden; after that, Toggle shows
 * or hides it. The editor flag is read once in Awake and decides for the whole scene whether
 * saving writes the scenario or the game, and whether the Save As controls appear. The options
 * window sits under the same parent as this menu, opens in its place, and gets a back action that
 * brings the menu back.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-game menu on the game canvas, toggled with the menu key. In the editor its save buttons save
/// the scenario instead of the game. It also opens the canvas's Window_Options, which it keeps
/// hidden until then.
/// </summary>
public class Window_Menu : MonoBehaviour {

    private static Window_Menu instance;

    private Transform windowOptions;

    private void Awake() {
        instance = this;
        bool editor = GameHandler.mode == GameHandler.Mode.Editor;
        // Found through the parent, so Window_Options must sit beside this window under the same
        // parent.
        windowOptions = transform.parent.Find("Window_Options");
        windowOptions.gameObject.SetActive(false);

        SetupButton("CloseBtn", Hide_Instance);
        SetupButton("SaveBtn", () => {
            if (editor) {
                Scenario_Info.Save();
                SetSaveText("Saved " + Scenario_Info.sMapInfo.scenarioNameReadable);
            } else {
                SaveLoad.Save();
                SetSaveText("Saved at " + Save_Load_Handler.lastSaveTime);
            }
        });
        // Save As keeps the editor's naming: "u", the typed name without spaces, then a new id.
        SetupButton("SaveAsBtn", () => {
            string nameReadable = transform.Find("NameInput").GetComponent<InputField>().text;
            Scenario_Info.sMapInfo.scenarioNameReadable = nameReadable;
            // For a typed name of "My Map" the file name is "uMyMap_" followed by the new id.
            Scenario_Info.SaveAs("u" + nameReadable.Replace(" ", string.Empty) + "_" + MyUtils.GetIdStringLong(10));
            SetSaveText("Saved " + nameReadable);
        });
        transform.Find("SaveAsBtn").gameObject.SetActive(editor);
        transform.Find("NameInput").gameObject.SetActive(editor);

        SetupButton("OptionsBtn", () => {
            // The menu hides while the options are open, and the back action reverses both steps.
            Hide_Instance();
            windowOptions.gameObject.SetActive(true);
            Window_Handler.SendToTop(windowOptions);
            windowOptions.GetComponent<Window_Options>().SetBackFunc(() => {
                windowOptions.gameObject.SetActive(false);
                Show_Instance();
            });
        });
        SetupButton("SkipSongBtn", Music_Player.SkipSong);
        SetupButton("PauseMusicBtn", Music_Player.Pause);
        SetupButton("ResumeMusicBtn", Music_Player.Resume);
        SetupButton("MainMenuBtn", () => {
            Loader.Load("MainMenu");
        });
        SetupButton("QuitBtn", Application.Quit);

        // Runs after all the buttons are wired, so the menu starts hidden.
        Hide_Instance();
    }

    private void SetupButton(string buttonName, MyUtils.DelVoid clickFunc) {
        transform.Find(buttonName).GetComponent<Button_UI>().ClickFunc = clickFunc;
    }

    private void SetSaveText(string text) {
        transform.Find("SaveText").GetComponent<Text>().text = text;
    }

    public static void Toggle() {
        if (instance.gameObject.activeSelf) {
            instance.Hide_Instance();
        } else {
            instance.Show_Instance();
        }
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
        if (GameHandler.mode == GameHandler.Mode.Editor) {
            // Each opening overwrites the name field with the scenario's current name.
            transform.Find("NameInput").GetComponent<InputField>().text = Scenario_Info.sMapInfo.scenarioNameReadable;
        }
        UICanvas.Center(transform);
        Window_Handler.SendToTop(transform);
        // Clears the last save message so it doesn't carry over to the next opening.
        SetSaveText(string.Empty);
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }
}

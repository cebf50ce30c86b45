/*
 * Drives the options window: three stacked sub-menus for video, audio and controls, switched by
 * tab buttons. Arrow and toggle controls edit the static Options values, and a key-rebinding mode
 * changes the control bindings. Awake finds the child objects by name and wires each button to a
 * closure that carries its OptionType. RefreshAll then copies the current Options values back into
 * the labels and toggles, and each edit path ends in RefreshAll so the display follows the data. A
 * control button click stores the pending OptionType in rebindControl, and the next key caught by
 * OnGUI, or a Shift press polled in Update, writes that key and clears the state. Resolution and
 * fullscreen edits wait in Options for the bottom button, which runs either Apply (try the mode
 * with a ten-second revert) or BackButton (save and leave).
 */
using UnityEngine;
using UnityEngine.UI;

/*
 * Persistent (Non-static) class which handles UI operation of the options window
 * */
public class Window_Options : MonoBehaviour {
    /*
     * Static Variables/Functions
     * */
    private static Window_Options instance;
    /*
     * Instance Variables
     * */
    private Transform Menu_Video, Menu_Audio, Menu_Controls;
    /// <summary>
    /// Screen.resolutions as read in Awake. currentResolution indexes into it, is what the
    /// Resolution label shows, and wraps at both ends when stepped.
    /// </summary>
    private Resolution[] resolutions;
    private int currentResolution;
    /// <summary>
    /// True once resolution or fullscreen has been edited and not yet applied. While it is true,
    /// the bottom button runs Apply instead of BackButton.
    /// </summary>
    private bool videoOptionsChanged;

    /// <summary>
    /// Callback run after BackButton saves. It is supplied through SetBackFunc and invoked with no
    /// null check.
    /// </summary>
    private MyUtils.DelVoid BackFunc;
    private Button_UI applyBtn;
    /// <summary>
    /// Tab last chosen in ShowSub.
    /// </summary>
    private Sub activeSub;
    /// <summary>
    /// Control waiting for a new key. None means no rebind is in progress, and since None is the
    /// enum's first member it is also the field's starting value.
    /// </summary>
    private OptionType rebindControl;
    /// <summary>
    /// Set by a control button click to re-run that button's own setup, which restores its normal
    /// color and hover handlers. RefreshAll calls it after a key is captured. It is never cleared,
    /// so later refreshes redo the same reset for the last clicked button.
    /// </summary>
    private MyUtils.DelVoid resetButtonColor;

    /// <summary>
    /// Shown while a rebind is pending and hidden again once a key is captured.
    /// </summary>
    private GameObject clickBlocker;
    /*
     * Colors
     * */

    // menu select
    private Color mainButton_Normal = new Color(57f / 255f, 116f / 255f, 165f / 255f);
    /// <summary>
    /// Channels are written as 0-255 values divided by 255, because Color takes floats from 0 to 1.
    /// </summary>
    private Color mainButton_Over = new Color(89f / 255f, 161f / 255f, 219f / 255f);
    private Color mainButton_Selected = new Color(53f / 255f, 167f / 255f, 91f / 255f);

    // control select
    private Color controlButton_Normal = new Color(1, 1, 1, 43f / 255f);
    /// <summary>
    /// Control button colors are translucent: the fourth argument is alpha.
    /// </summary>
    private Color controlButton_Over = new Color(1, 1, 1, 70 / 255f);
    private Color controlButton_Selected = new Color(0, 1, 33f / 255f, 69f / 255f);
    /*
     * Private Enums
     * */
    private enum Dir {
        /// <summary>
        /// Step direction for arrow buttons: Right adds one and Left subtracts one.
        /// </summary>
        Left, Right
    }
    private enum OptionType {
        /// <summary>
        /// None marks that no rebind is pending. The values from C_PanUp onward are key bindings
        /// handled by GetKey and SetKey.
        /// </summary>
        None,
        Resolution, AntiAliasing, PanSpeed, Fullscreen, VSync, EdgeScrolling, TooltipSize, UIScaling, RunInBackground, AutoLoadDefault, 
        AudioMaster, AudioMusic, AudioSound,
        C_PanUp, C_PanDown, C_PanLeft, C_PanRight, C_SpeedPause, C_SpeedNormal, C_SpeedUltra, C_ZoomIn, C_ZoomOut, C_Menu, C_Rotate, C_CenterCamera, C_Storage, C_Road, C_DragRoute, C_Demolish, C_Main, C_Contracts, C_RouteList, C_HouseWorker, C_HouseResearcher, C_HouseEngineer, C_HouseExpert, C_CloseAllWindows, C_Sleep
    }
    private enum Sub {
        /// <summary>
        /// Which of the three sub-menus ShowSub leaves active.
        /// </summary>
        Video, Audio, Controls
    }
    /*
     * Unity funcs
     * */
    private void Awake () {
        // Stored so RefreshAll_Static can reach this window. It stays null until the first Awake
        // runs.
        instance = this;
        // get sub menus transforms
        Menu_Video = transform.Find("Menu_Video");
        Menu_Audio = transform.Find("Menu_Audio");
        Menu_Controls = transform.Find("Menu_Controls");
        // All three sub-menus share one position, and ShowSub chooses which one is visible by
        // activating just one of them.
        Menu_Video.localPosition = Vector3.zero;
        Menu_Audio.localPosition = Vector3.zero;
        Menu_Controls.localPosition = Vector3.zero;
        // setup sub menus
        Setup_Video();
        Setup_Audio();
        Setup_Controls();
        // big back buttom
        applyBtn = transform.Find("ApplyBtn").Find("Button").GetComponent<Button_UI>();
        // Starting action of the bottom button. VideoOptionsChangedFunc swaps it to Apply once a
        // video option is edited.
        applyBtn.ClickFunc = BackButton;
        // main menu buttons
        Setup_MainButtons();
        // Invokes the Video tab's click handler directly, so the window opens on the video page
        // with that tab colored as selected. This only works after Setup_MainButtons has assigned
        // the handler.
        transform.Find("VideoBtn").Find("Button").GetComponent<Button_UI>().ClickFunc();
        // Resolution
        resolutions = Screen.resolutions;
        // Finds the listed resolution nearest the saved one. The search starts at index 0 and
        // moves to a later entry whenever both its width and height differences are no larger than
        // the best so far, so ties go to the later entry. Example: with 800x600, 1280x720 and
        // 1920x1080 listed and 1920x1080 saved, index 1 beats 0 (640 and 360 against 1120 and
        // 480), then index 2 beats 1 (0 and 0).
        currentResolution = 0;
        float curWidth = Options.ResolutionWidth, curHeight = Options.ResolutionHeight;
        for(int i = 1; i < resolutions.Length; i++){
            if(Mathf.Abs(resolutions[i].width - curWidth) <= Mathf.Abs(resolutions[currentResolution].width - curWidth) && 
               Mathf.Abs(resolutions[i].height - curHeight) <= Mathf.Abs(resolutions[currentResolution].height - curHeight)){
                currentResolution = i;
            }
        }
        // ClickBlocker
        clickBlocker = transform.Find("ClickBlocker").gameObject;
        // Hidden at start so that it appears only during a rebind.
        clickBlocker.SetActive(false);
        // control container hide mask
        Menu_Controls.Find("Container").GetComponent<Mask>().enabled = true;
        Menu_Controls.Find("Container").GetComponent<Image>().color = new Color(1, 1, 1, 1);
        // refresh display
        RefreshAll();
    }
    public void BlockVideoOptions (bool block) {
        // Sets the active flag of the VideoOptionsBlocker child of the video menu. The flag is
        // kept even while the video page itself is inactive.
        Menu_Video.Find("VideoOptionsBlocker").gameObject.SetActive(block);
    }
    /// <summary>
    /// Unity function
    /// </summary>
    private void Update(){
        // Shift presses are polled here, separately from the OnGUI key events that HandleKeys
        // reads.
        HandleWeirdKeys();
    }
    /// <summary>
    /// Unity function
    /// </summary>
    private void OnGUI(){
        // OnGUI runs once per GUI event, so HandleKeys sees each key event through Event.current.
        HandleKeys();
    }
    /*
     * Setup btns
     * */
    private void Setup_MainButtons(){
        Transform[] btns = new Transform[]{
            transform.Find("VideoBtn").Find("Button"),
            transform.Find("AudioBtn").Find("Button"),
            transform.Find("ControlsBtn").Find("Button")
        };
        // Resets every tab to the normal color and gives it hover handlers that switch between the
        // normal and hover colors.
        foreach(Transform tmpBtn in btns){
            tmpBtn.GetComponent<Button_UI>().MouseOverOnceFunc = () => { tmpBtn.GetComponent<Image>().color = mainButton_Over; };
            tmpBtn.GetComponent<Button_UI>().MouseOutOnceFunc = () => { tmpBtn.GetComponent<Image>().color = mainButton_Normal; };
            tmpBtn.GetComponent<Image>().color = mainButton_Normal;
        }
        // Each tab click first resets all three tabs through this same method. It then removes the
        // hover handlers from the clicked tab, so moving the mouse off it does not overwrite its
        // selected color. Calling Setup_MainButtons again also reassigns all three click handlers.
        transform.Find("VideoBtn").Find("Button").GetComponent<Button_UI>().ClickFunc = () => {
            Setup_MainButtons();
            transform.Find("VideoBtn").Find("Button").GetComponent<Button_UI>().MouseOverOnceFunc = null;
            transform.Find("VideoBtn").Find("Button").GetComponent<Button_UI>().MouseOutOnceFunc = null;
            transform.Find("VideoBtn").Find("Button").GetComponent<Image>().color = mainButton_Selected;
            ShowSub(Sub.Video);
        };
        transform.Find("AudioBtn").Find("Button").GetComponent<Button_UI>().ClickFunc = () => {
            Setup_MainButtons();
            transform.Find("AudioBtn").Find("Button").GetComponent<Button_UI>().MouseOverOnceFunc = null;
            transform.Find("AudioBtn").Find("Button").GetComponent<Button_UI>().MouseOutOnceFunc = null;
            transform.Find("AudioBtn").Find("Button").GetComponent<Image>().color = mainButton_Selected;
            ShowSub(Sub.Audio);
        };
        transform.Find("ControlsBtn").Find("Button").GetComponent<Button_UI>().ClickFunc = () => {
            Setup_MainButtons();
            transform.Find("ControlsBtn").Find("Button").GetComponent<Button_UI>().MouseOverOnceFunc = null;
            transform.Find("ControlsBtn").Find("Button").GetComponent<Button_UI>().MouseOutOnceFunc = null;
            transform.Find("ControlsBtn").Find("Button").GetComponent<Image>().color = mainButton_Selected;
            ShowSub(Sub.Controls);
        };
    }
    private void Setup_Video () {
        // Each name is a child of the video menu. Setup_LeftRight expects children with _Left and
        // _Right suffixes, and Setup_Toggle expects a Button_Toggle on the named child.
        Setup_LeftRight (Menu_Video, "Resolution", OptionType.Resolution);
        Setup_LeftRight (Menu_Video, "AntiAliasing", OptionType.AntiAliasing);
        Setup_LeftRight (Menu_Video, "PanSpeed", OptionType.PanSpeed);
        Setup_Toggle (Menu_Video, "Fullscreen", OptionType.Fullscreen);
        Setup_Toggle (Menu_Video, "VSync", OptionType.VSync);
        Setup_Toggle (Menu_Video, "EdgeScrolling", OptionType.EdgeScrolling);
        Setup_LeftRight (Menu_Video, "TooltipSize", OptionType.TooltipSize);
        Setup_Toggle (Menu_Video, "RunInBackground", OptionType.RunInBackground);
        Setup_LeftRight (Menu_Video, "UIScaling", OptionType.UIScaling);
        // The AutoLoadBlueprints object drives the AutoLoadDefault option, and RefreshAll reads
        // the same object name.
        Setup_Toggle (Menu_Video, "AutoLoadBlueprints", OptionType.AutoLoadDefault);
    }
    private void Setup_Audio () {
        // Volume steps are clamped to 0-10 in ChangeOptionLR.
        Setup_LeftRight (Menu_Audio, "Master", OptionType.AudioMaster);
        Setup_LeftRight (Menu_Audio, "Music", OptionType.AudioMusic);
        Setup_LeftRight (Menu_Audio, "Sound", OptionType.AudioSound);
    }
    private void Setup_Controls () {
        // Each name must match a row under Menu_Controls/Container/Container, and RefreshAll
        // writes key labels to the same rows. A new binding needs matching entries here, in
        // OptionType, GetKey, SetKey and RefreshAll.
        Setup_ControlSelect("PanUp", OptionType.C_PanUp);
        Setup_ControlSelect("PanDown", OptionType.C_PanDown);
        Setup_ControlSelect("PanLeft", OptionType.C_PanLeft);
        Setup_ControlSelect("PanRight", OptionType.C_PanRight);
        Setup_ControlSelect("SpeedPause", OptionType.C_SpeedPause);
        Setup_ControlSelect("SpeedNormal", OptionType.C_SpeedNormal);
        Setup_ControlSelect("SpeedUltra", OptionType.C_SpeedUltra);
        Setup_ControlSelect("ZoomIn", OptionType.C_ZoomIn);
        Setup_ControlSelect("ZoomOut", OptionType.C_ZoomOut);
        Setup_ControlSelect("Menu", OptionType.C_Menu);
        Setup_ControlSelect("Rotate", OptionType.C_Rotate);
        Setup_ControlSelect("CenterCamera", OptionType.C_CenterCamera);
        Setup_ControlSelect("K_Storage", OptionType.C_Storage);
        Setup_ControlSelect("K_Road", OptionType.C_Road);
        Setup_ControlSelect("K_DragRoute", OptionType.C_DragRoute);
        Setup_ControlSelect("K_Demolish", OptionType.C_Demolish);
        Setup_ControlSelect("K_Main", OptionType.C_Main);
        Setup_ControlSelect("K_Contracts", OptionType.C_Contracts);
        Setup_ControlSelect("K_RouteList", OptionType.C_RouteList);
        Setup_ControlSelect("K_HouseWorker", OptionType.C_HouseWorker);
        Setup_ControlSelect("K_HouseResearcher", OptionType.C_HouseResearcher);
        Setup_ControlSelect("K_HouseEngineer", OptionType.C_HouseEngineer);
        Setup_ControlSelect("K_HouseExpert", OptionType.C_HouseExpert);
        Setup_ControlSelect("K_CloseAllWindows", OptionType.C_CloseAllWindows);
        Setup_ControlSelect("K_Sleep", OptionType.C_Sleep);
    }
    private void Setup_Toggle (Transform parent, string name, OptionType optionType) {
        Button_Toggle toggle = parent.Find(name).GetComponent<Button_Toggle> ();
        // The captured optionType tells ChangeOptionToggle which setting to change, and the bool
        // is the new toggle state.
        toggle.OnToggle = () => {
            ChangeOptionToggle (optionType, true);
        };
        toggle.OnUntoggle = () => {
            ChangeOptionToggle (optionType, false);
        };
    }
    private void Setup_ControlSelect (string name, OptionType optionType) {
        Transform btn = Menu_Controls.Find("Container").Find("Container").Find(name).Find("Btn").Find("Button");
        // A click marks this button as selected, starts rebind mode for its option, and removes
        // the hover handlers so the selected color stays. It remains until resetButtonColor
        // re-runs this method.
        btn.GetComponent<Button_UI>().ClickFunc = () => {
            btn.GetComponent<Image>().color = controlButton_Selected;
            DialogSelectControl(optionType);
            btn.GetComponent<Button_UI>().MouseOverOnceFunc = null;
            btn.GetComponent<Button_UI>().MouseOutOnceFunc = null;
            // Re-running the setup replaces these click and hover handlers with fresh ones and
            // sets the normal color again.
            resetButtonColor = () => {
                Setup_ControlSelect (name, optionType);
            };
        };
        btn.GetComponent<Button_UI>().MouseOverOnceFunc = () => { btn.GetComponent<Image>().color = controlButton_Over; };
        btn.GetComponent<Button_UI>().MouseOutOnceFunc = () => { btn.GetComponent<Image>().color = controlButton_Normal; };
        btn.GetComponent<Image>().color = controlButton_Normal;
    }

    void DialogSelectControl (OptionType optionType) {
        // HandleKeys and HandleWeirdKeys act only while rebindControl is not None.
        rebindControl = optionType;
        clickBlocker.SetActive(true);
    }
    KeyCode GetKey (OptionType optionType) {
        switch(optionType){
            // The default label shares the C_PanUp branch, so None and every option that is not a
            // binding return the pan-up key.
            default:
            case OptionType.C_PanUp: return Options.K_PanUp;
            case OptionType.C_PanDown: return Options.K_PanDown;
            case OptionType.C_PanLeft: return Options.K_PanLeft;
            case OptionType.C_PanRight: return Options.K_PanRight;
            case OptionType.C_SpeedPause: return Options.K_SpeedPause;
            case OptionType.C_SpeedNormal: return Options.K_SpeedNormal;
            case OptionType.C_SpeedUltra: return Options.K_SpeedUltra;
            case OptionType.C_ZoomIn: return Options.K_ZoomIn;
            case OptionType.C_ZoomOut: return Options.K_ZoomOut;
            case OptionType.C_Menu: return Options.K_Menu;
            case OptionType.C_Rotate: return Options.K_Rotate;
            case OptionType.C_CenterCamera: return Options.K_CenterCamera;
            case OptionType.C_Storage: return Options.K_Storage;
            case OptionType.C_Road: return Options.K_Road;
            case OptionType.C_DragRoute: return Options.K_DragRoute;
            case OptionType.C_Demolish: return Options.K_Demolish;
            case OptionType.C_Main: return Options.K_Main;
            case OptionType.C_Contracts: return Options.K_Contracts;
            case OptionType.C_RouteList: return Options.K_RouteList;
            case OptionType.C_HouseWorker: return Options.K_HouseWorker;
            case OptionType.C_HouseResearcher: return Options.K_HouseResearcher;
            case OptionType.C_HouseEngineer: return Options.K_HouseEngineer;
            case OptionType.C_HouseExpert: return Options.K_HouseExpert;
            case OptionType.C_CloseAllWindows: return Options.K_CloseAllWindows;
            case OptionType.C_Sleep: return Options.K_Sleep;
        }
    }
    void SetKey (OptionType optionType, KeyCode newKey) {
        // Options with no case, including None and the video and audio options, leave every
        // binding unchanged.
        switch(optionType){
            case OptionType.C_PanUp: { Options.K_PanUp = newKey; break; }
            case OptionType.C_PanDown: { Options.K_PanDown = newKey; break; }
            case OptionType.C_PanLeft: { Options.K_PanLeft = newKey; break; }
            case OptionType.C_PanRight: { Options.K_PanRight = newKey; break; }
            case OptionType.C_SpeedPause: { Options.K_SpeedPause = newKey; break; }
            case OptionType.C_SpeedNormal: { Options.K_SpeedNormal = newKey; break; }
            case OptionType.C_SpeedUltra: { Options.K_SpeedUltra = newKey; break; }
            case OptionType.C_ZoomIn: { Options.K_ZoomIn = newKey; break; }
            case OptionType.C_ZoomOut: { Options.K_ZoomOut = newKey; break; }
            case OptionType.C_Menu: { Options.K_Menu = newKey; break; }
            case OptionType.C_Rotate: { Options.K_Rotate = newKey; break; }
            case OptionType.C_CenterCamera: { Options.K_CenterCamera = newKey; break; }
            case OptionType.C_Storage: { Options.K_Storage = newKey; break; }
            case OptionType.C_Road: { Options.K_Road = newKey; break; }
            case OptionType.C_DragRoute: { Options.K_DragRoute = newKey; break; }
            case OptionType.C_Demolish: { Options.K_Demolish = newKey; break; }
            case OptionType.C_Main: { Options.K_Main = newKey; break; }
            case OptionType.C_Contracts: { Options.K_Contracts = newKey; break; }
            case OptionType.C_RouteList: { Options.K_RouteList = newKey; break; }
            case OptionType.C_HouseWorker: { Options.K_HouseWorker = newKey; break; }
            case OptionType.C_HouseResearcher: { Options.K_HouseResearcher = newKey; break; }
            case OptionType.C_HouseEngineer: { Options.K_HouseEngineer = newKey; break; }
            case OptionType.C_HouseExpert: { Options.K_HouseExpert = newKey; break; }
            case OptionType.C_CloseAllWindows: { Options.K_CloseAllWindows = newKey; break; }
            case OptionType.C_Sleep: { Options.K_Sleep = newKey; break; }
        }
    }
    void HandleWeirdKeys () {
        // Both Shift keys follow the same steps as HandleKeys. Each passes the new key and the
        // option's current key to Options.CheckKeyUsed, stores the new key and ends rebind mode.
        // It then hides the click blocker and refreshes, so the label shows the key and the button
        // color resets.
        if(rebindControl != OptionType.None){
            if(Input.GetKeyDown(KeyCode.LeftShift)){
                // CheckKeyUsed runs before SetKey, so GetKey still returns the key that is being
                // replaced.
                Options.CheckKeyUsed(KeyCode.LeftShift, GetKey(rebindControl));
                SetKey(rebindControl, KeyCode.LeftShift);
                rebindControl = OptionType.None;
                clickBlocker.SetActive(false);
                RefreshAll();
            }else if(Input.GetKeyDown(KeyCode.RightShift)){
                Options.CheckKeyUsed(KeyCode.RightShift, GetKey(rebindControl));
                SetKey(rebindControl, KeyCode.RightShift);
                rebindControl = OptionType.None;
                clickBlocker.SetActive(false);
                RefreshAll();
            }
        }
    }
    void HandleKeys () {
        if(rebindControl != OptionType.None){
            Event e = Event.current;
            // The first key event seen while a control is pending supplies e.keyCode and ends the
            // rebind.
            if(e != null && e.isKey){
                Options.CheckKeyUsed(e.keyCode, GetKey(rebindControl));
                SetKey(rebindControl, e.keyCode);
                // Clearing rebindControl is what stops later key events from rebinding the same
                // control.
                rebindControl = OptionType.None;
                clickBlocker.SetActive(false);
                RefreshAll();
            }
        }
    }

    void Setup_LeftRight (Transform parent, string name, OptionType optionType) {
        // The left and right buttons share one handler and differ only in direction.
        parent.Find(name + "_Left").GetComponent<Button_UI>().ClickFunc = () => { ChangeOptionLR (optionType, Dir.Left); };
        parent.Find(name + "_Right").GetComponent<Button_UI>().ClickFunc = () => { ChangeOptionLR (optionType, Dir.Right); };
    }
    /*
     * Control options
     * */
    private void ChangeOptionToggle (OptionType optionType, bool value) {
        // Only fullscreen counts as a pending video change. The other toggles take effect through
        // Options at once, and option types with no case do nothing.
        switch (optionType) {
            case OptionType.Fullscreen:
                Options.Fullscreen = value;
                // Marks the change so the bottom button becomes Apply. The screen mode itself
                // changes only in Apply or BackButton.
                VideoOptionsChangedFunc(true);
                break;
            case OptionType.VSync:
                Options.SetVSync (value);
                break;
            case OptionType.EdgeScrolling:
                Options.MapScrolling = value;
                break;
            case OptionType.RunInBackground:
                Options.SetRunInBackground (value);
                break;
            case OptionType.AutoLoadDefault:
                Options.AutoLoadDefault = value;
                break;
        }
    }
    private void ChangeOptionLR (OptionType optionType, Dir dir) {
        switch (optionType) {
            case OptionType.Resolution:
                // Steps the index and wraps it: from the last entry Right goes to 0, and from 0
                // Left goes to the last entry.
                currentResolution += (dir == Dir.Right) ? 1 : -1;
                if(currentResolution >= resolutions.Length){
                    currentResolution = 0;
                }
                if(currentResolution < 0){
                    currentResolution = resolutions.Length - 1;
                }
                // apply resolution
                Options.ResolutionWidth = resolutions[currentResolution].width;
                Options.ResolutionHeight = resolutions[currentResolution].height;
                VideoOptionsChangedFunc(true);
                break;
            case OptionType.AntiAliasing:
                int[] possibleAAs = new int[]{0, 2, 4, 8};
                // Moves one step from the current AA's position in the list. Example: 8 is at
                // index 3, Right gives 4, and 4 % 4 = 0 selects 0. At 0, Left gives -1, which %
                // leaves at -1, so the check below picks index 3, value 8. A stored value missing
                // from the list has index -1, so Right selects 0 and Left gives -2, which also
                // becomes 8.
                int aaIndex = System.Array.IndexOf(possibleAAs, Options.AA) + ((dir == Dir.Right) ? 1 : -1);
                aaIndex = aaIndex % possibleAAs.Length;
                if(aaIndex < 0){
                    aaIndex = possibleAAs.Length - 1;
                }
                Options.AA = possibleAAs[aaIndex];
                // Applied to QualitySettings at once, unlike resolution.
                QualitySettings.antiAliasing = Options.AA;
                break;
            case OptionType.PanSpeed:
                Options.PanSpeed += (dir == Dir.Right) ? 1 : -1;
                // Pan speed, like tooltip size below, is kept within 1-10.
                if(Options.PanSpeed > 10){
                    Options.PanSpeed = 10;
                }
                if(Options.PanSpeed < 1){
                    Options.PanSpeed = 1;
                }
                break;
            case OptionType.TooltipSize:
                Options.TooltipSize += (dir == Dir.Right) ? 1 : -1;
                if(Options.TooltipSize > 10){
                    Options.TooltipSize = 10;
                }
                if(Options.TooltipSize < 1){
                    Options.TooltipSize = 1;
                }
                break;
            case OptionType.UIScaling:
                // UI scaling is kept within 0-10, and RefreshAll shows 0 as Auto. RefreshScaling
                // applies the new value right away.
                Options.UIScaling += (dir == Dir.Right) ? 1 : -1;
                if(Options.UIScaling > 10){
                    Options.UIScaling = 10;
                }
                if(Options.UIScaling < 0){
                    Options.UIScaling = 0;
                }
                UIScaler.RefreshScaling();
                break;
            case OptionType.AudioMaster:
                Options.MasterVol += (dir == Dir.Right) ? 1 : -1;
                if(Options.MasterVol > 10){
                    Options.MasterVol = 10;
                }
                if(Options.MasterVol < 0){
                    Options.MasterVol = 0;
                }
                // Master volume is pushed to Options.SetAudio right away.
                Options.SetAudio(Options.AudioType.Master, Options.MasterVol);
                break;
            case OptionType.AudioMusic:
                Options.MusicVol += (dir == Dir.Right) ? 1 : -1;
                if(Options.MusicVol > 10){
                    Options.MusicVol = 10;
                }
                if(Options.MusicVol < 0){
                    Options.MusicVol = 0;
                }
                // Music volume is pushed to the music player right away. Sound volume below is
                // only stored.
                Music_Player.RefreshVolume();
                break;
            case OptionType.AudioSound:
                Options.SoundVol += (dir == Dir.Right) ? 1 : -1;
                if(Options.SoundVol > 10){
                    Options.SoundVol = 10;
                }
                if(Options.SoundVol < 0){
                    Options.SoundVol = 0;
                }
                break;
        }
        // Runs for every option type, so the labels show the clamped or wrapped values.
        RefreshAll();
    }
    private void ShowSub(Sub sub){
        // Exactly one sub-menu is left active. Together with the shared positions set in Awake,
        // this makes the tabs act as pages.
        activeSub = sub;
        switch(sub){
            case Sub.Video:
                Menu_Video.gameObject.SetActive(true);
                Menu_Audio.gameObject.SetActive(false);
                Menu_Controls.gameObject.SetActive(false);
                break;
            case Sub.Audio:
                Menu_Video.gameObject.SetActive(false);
                Menu_Audio.gameObject.SetActive(true);
                Menu_Controls.gameObject.SetActive(false);
                break;
            case Sub.Controls:
                Menu_Video.gameObject.SetActive(false);
                Menu_Audio.gameObject.SetActive(false);
                Menu_Controls.gameObject.SetActive(true);
                break;
        }
    }
    /// <summary>
    /// Called when another window make changes for graphics options
    /// </summary>
    public static void RefreshAll_Static () {
        // Does nothing before the first Awake, while instance is still null.
        if(instance != null){
            instance.RefreshAll();
        }
    }
    /*
     * Refresh display
     * */
    private void RefreshAll () {
        // Reads resolutions at currentResolution instead of Options, so it shows the list entry
        // chosen by the arrows or by the nearest-match search.
        Menu_Video.Find("Resolution").GetComponent<Text>().text = resolutions[currentResolution].width + "x" + resolutions[currentResolution].height;
        Menu_Video.Find("AntiAliasing").GetComponent<Text>().text = Options.AA + "x";
        Menu_Video.Find("PanSpeed").GetComponent<Text>().text = "" + Options.PanSpeed;
        Menu_Video.Find("Fullscreen").GetComponent<Button_Toggle>().Set_Manual_Toggle(Options.Fullscreen);
        // Toggle states are set from Options through Set_Manual_Toggle, so a setting changed
        // elsewhere appears here after RefreshAll_Static.
        Menu_Video.Find("VSync").GetComponent<Button_Toggle>().Set_Manual_Toggle(Options.GetVSync());
        Menu_Video.Find("EdgeScrolling").GetComponent<Button_Toggle>().Set_Manual_Toggle(Options.MapScrolling);
        Menu_Video.Find("TooltipSize").GetComponent<Text>().text = "" + Options.TooltipSize;
        // Zero is the automatic scaling setting and is shown as Auto.
        Menu_Video.Find("UIScaling").GetComponent<Text>().text = (Options.UIScaling == 0) ? "Auto" : "" + Options.UIScaling;
        Menu_Video.Find("RunInBackground").GetComponent<Button_Toggle>().Set_Manual_Toggle(Options.RunInBackground);
        Menu_Video.Find("AutoLoadBlueprints").GetComponent<Button_Toggle>().Set_Manual_Toggle(Options.AutoLoadDefault);

        // Audio labels come from Options.GetAudioInt, not from the raw volume fields edited in
        // ChangeOptionLR.
        Menu_Audio.Find("Master").GetComponent<Text>().text = "" + Options.GetAudioInt(Options.AudioType.Master);
        Menu_Audio.Find("Music").GetComponent<Text>().text = "" + Options.GetAudioInt(Options.AudioType.Music);
        Menu_Audio.Find("Sound").GetComponent<Text>().text = "" + Options.GetAudioInt(Options.AudioType.Sound);

        // Each row's Btn/Text label shows the bound key as formatted by Options.GetKeyString.
        Menu_Controls.Find("Container").Find("Container").Find("PanUp").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_PanUp);
        Menu_Controls.Find("Container").Find("Container").Find("PanDown").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_PanDown);
        Menu_Controls.Find("Container").Find("Container").Find("PanLeft").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_PanLeft);
        Menu_Controls.Find("Container").Find("Container").Find("PanRight").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_PanRight);
        Menu_Controls.Find("Container").Find("Container").Find("SpeedPause").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_SpeedPause);
        Menu_Controls.Find("Container").Find("Container").Find("SpeedNormal").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_SpeedNormal);
        Menu_Controls.Find("Container").Find("Container").Find("SpeedUltra").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_SpeedUltra);
        Menu_Controls.Find("Container").Find("Container").Find("ZoomIn").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_ZoomIn);
        Menu_Controls.Find("Container").Find("Container").Find("ZoomOut").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_ZoomOut);
        Menu_Controls.Find("Container").Find("Container").Find("Menu").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_Menu);
        Menu_Controls.Find("Container").Find("Container").Find("Rotate").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_Rotate);
        Menu_Controls.Find("Container").Find("Container").Find("CenterCamera").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_CenterCamera);
        Menu_Controls.Find("Container").Find("Container").Find("K_Storage").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_Storage);
        Menu_Controls.Find("Container").Find("Container").Find("K_Road").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_Road);
        Menu_Controls.Find("Container").Find("Container").Find("K_DragRoute").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_DragRoute);
        Menu_Controls.Find("Container").Find("Container").Find("K_Demolish").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_Demolish);
        Menu_Controls.Find("Container").Find("Container").Find("K_Main").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_Main);
        Menu_Controls.Find("Container").Find("Container").Find("K_Contracts").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_Contracts);
        Menu_Controls.Find("Container").Find("Container").Find("K_RouteList").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_RouteList);
        Menu_Controls.Find("Container").Find("Container").Find("K_HouseWorker").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_HouseWorker);
        Menu_Controls.Find("Container").Find("Container").Find("K_HouseResearcher").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_HouseResearcher);
        Menu_Controls.Find("Container").Find("Container").Find("K_HouseEngineer").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_HouseEngineer);
        Menu_Controls.Find("Container").Find("Container").Find("K_HouseExpert").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_HouseExpert);
        Menu_Controls.Find("Container").Find("Container").Find("K_CloseAllWindows").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_CloseAllWindows);
        Menu_Controls.Find("Container").Find("Container").Find("K_Sleep").Find("Btn").Find("Text").GetComponent<Text>().text = Options.GetKeyString(Options.K_Sleep);

        // Runs after the labels, so the last clicked control button gets back its normal color and
        // hover handlers once its key is set.
        if(resetButtonColor != null){
            resetButtonColor();
        }
    }

    private void VideoOptionsChangedFunc(bool changed){
        // Swaps the handler only on the first change, so repeated edits do not reassign it.
        // Passing false clears the flag and restores BackButton.
        if(changed){
            if(!videoOptionsChanged){
                videoOptionsChanged = true;
                applyBtn.ClickFunc = Apply;
            }
        }else{
            videoOptionsChanged = false;
            applyBtn.ClickFunc = BackButton;
        }
    }
    void BackButton () {
        // Resolution or fullscreen edits that were not applied are dropped by copying the live
        // screen state back into Options, so leaving without Apply keeps the current mode.
        if(videoOptionsChanged){
            bool lastFullscreen = Screen.fullScreen;
            int lastResolutionWidth = Screen.width;
            int lastResolutionHeight = Screen.height;
            Options.Fullscreen = lastFullscreen;
            Options.ResolutionWidth = lastResolutionWidth;
            Options.ResolutionHeight = lastResolutionHeight;
        }
        // Reapplies the settled mode, refreshes UI scaling and saves, then hands control to
        // BackFunc.
        Screen.SetResolution (Options.ResolutionWidth, Options.ResolutionHeight, Options.Fullscreen);
        UIScaler.RefreshScaling();
        Options.Save(true);
        BackFunc ();
    }
    void Apply () {
        // With no pending video change this does nothing. The button only points here while a
        // change is pending.
        if(videoOptionsChanged){            
            // Temporarily set the stuff
            bool lastFullscreen = Screen.fullScreen;
            int lastResolutionWidth = Screen.width;
            int lastResolutionHeight = Screen.height;
            // Reverts to the captured mode. It hides the question dialog, which matters when the
            // timer rather than the player triggers the revert, then restores Options and the
            // screen. It also re-runs the nearest-resolution search so the label matches the
            // restored size.
            MyUtils.DelVoid resolutionReset = () => {
                Question_Dialog.Hide();
                Options.Fullscreen = lastFullscreen;
                Options.ResolutionWidth = lastResolutionWidth;
                Options.ResolutionHeight = lastResolutionHeight;
                Screen.SetResolution (lastResolutionWidth, lastResolutionHeight, lastFullscreen);
                UIScaler.RefreshScaling();
                float curWidth = Options.ResolutionWidth, curHeight = Options.ResolutionHeight;
                for(int i = 1; i < resolutions.Length; i++){
                    if(Mathf.Abs(resolutions[i].width - curWidth) <= Mathf.Abs(resolutions[currentResolution].width - curWidth) && 
                       Mathf.Abs(resolutions[i].height - curHeight) <= Mathf.Abs(resolutions[currentResolution].height - curHeight)){
                        currentResolution = i;
                    }
                }
                RefreshAll();
            };
            // Unless it is stopped within 10 seconds, the timer named ResolutionReset reverts the
            // mode. Both dialog answers stop it by that name.
            FunctionTimer.NewTimer(resolutionReset.Invoke, 10f, "ResolutionReset");
            // The new mode is applied before asking, so the player sees it while deciding.
            Screen.SetResolution (Options.ResolutionWidth, Options.ResolutionHeight, Options.Fullscreen);
            UIScaler.RefreshScaling();
            Question_Dialog.Show("Keep resolution settings?", () => {
                FunctionTimer.StopTimer("ResolutionReset");
                // On confirm, options are saved and the scene reloaded only when the MainMenu
                // scene is loaded. Elsewhere the new mode stays applied and is saved when
                // BackButton runs.
                if(Application.loadedLevelName == "MainMenu"){
                    Options.Save(true);
                    Loader.Load("MainMenu");
                }
            },() => {
                FunctionTimer.StopTimer("ResolutionReset");
                // Declining reverts at once instead of waiting for the timer.
                resolutionReset ();
            });
            // Runs right after the dialog opens, without waiting for an answer. So
            // videoOptionsChanged is already false and the bottom button points back to BackButton
            // while the question is shown.
            VideoOptionsChangedFunc(false);
        }
    }
    public void SetBackFunc (MyUtils.DelVoid BackFunc){
        // Must be called before BackButton can run, because BackButton invokes the stored callback
        // directly.
        this.BackFunc = BackFunc;
    }
}

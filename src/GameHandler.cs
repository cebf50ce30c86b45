/*
 * Boots a scenario, handles per-frame input and camera movement, and runs both in-game building
 * placement and the scenario editor's mouse modes from one scene object. Awake resets static state
 * and initializes every subsystem after a save or scenario is in place, Start finishes loading and
 * positions the camera, and the first Update completes scenario-event setup. Mouse clicks become
 * grid positions and go to static one-shot callbacks, which SetBuildMode and SetEditorMouseMode
 * install. Those callbacks usually call the same setter again to arm the next click. Save, Load
 * and LoadAfterScenario store the game version and the list of goods crafted for the first time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameHandler : MonoBehaviour {

    public const bool steamworks = true;
    public const int appId = 454060;
    /// <summary>
    /// Save writes this as the first field, and versionList ends with the same entry;
    /// IsSavePrevious orders versions by their position in that list.
    /// </summary>
    public const string version = "1.09";
    /// <summary>
    /// Built from the application's data folder with a trailing slash, so a scenario file name can
    /// be appended directly.
    /// </summary>
    public static string SCENARIOS_LOC = Application.dataPath + "/Scenarios/";
    /// <summary>
    /// Ordered oldest to newest; IsSavePrevious compares array positions, so a new version only
    /// compares correctly when appended at the end.
    /// </summary>
    public static string[] versionList = new string[] { "0.09", "0.10", "0.11", "0.12", "0.13", "0.14", "0.15", "0.16", "1.00", "1.01", "1.02", "1.03", "1.04", "1.05", "1.06", "1.07", "1.08", "1.09" };
    /// <summary>
    /// Set before the scene starts; Awake, Start and the first Update branch on it: true restores a
    /// save, false starts scenarioName fresh.
    /// </summary>
    public static bool load = false;
    /// <summary>
    /// Passed to Scenario.Init on a fresh start and replaced by the loaded scenario's name when
    /// loading; Awake matches it against tutorial names and checks its first character.
    /// </summary>
    public static string scenarioName = "dRobotSupplier";

    /// <summary>
    /// Orthographic size limits: 300 is the largest size (zoomed furthest out) and 40 the smallest,
    /// so zooming in lowers orthoTarget toward maxZoom.
    /// </summary>
    private const int minZoom = 300;
    private const int maxZoom = 40;

    /// <summary>
    /// The _2 members are second-click stages: the first click stores buildPos and switches to the
    /// _2 mode, whose handler finishes the road or route.
    /// </summary>
    public enum BuildMode {
        None, Demolish, Road, Road_2, Storage, Marketplace, House, Crafter, Construction, Lab, WasteDisposal, NewRouteDrag, NewRouteDrag_2
    }

    /// <summary>
    /// Some modes chain through a second click: NewIsland_Pos passes its point to NewIsland_Size,
    /// and NewRoute_From passes its building to NewRoute_To.
    /// </summary>
    public enum EditorMouseMode {
        None, MoveMainBuildings, MovePort, NewIsland_Pos, NewIsland_Size, ModifyMapSingleOrigin, ModifyMapSingleSize, MoveExtraBuilding, NewRoute_From, NewRoute_To
    }

    public enum Mode {
        Normal, Editor
    }

    /// <summary>
    /// Signature of the build-mode click handlers; the handlers in this class read positionInfo
    /// only after checking that hasPositionInfo is true.
    /// </summary>
    private delegate void DelPositionInfo(bool hasPositionInfo, MapManager.PositionInfo positionInfo);

    /// <summary>
    /// As used by the editor route modes, obj is a building key string such as "Construction" or
    /// "ExtraBuilding", and obj2 is the extra building's id string.
    /// </summary>
    public delegate void Editor_BuildingClick(object obj, object obj2);

    /// <summary>
    /// Assigned in Awake; the static camera and editor methods go through it to reach prefab fields
    /// and per-instance camera state.
    /// </summary>
    public static GameHandler instance;
    public static string versionLoaded;
    /// <summary>
    /// One-shot left-click handler that receives the grid position shifted by
    /// MapManager.GetOrigin(-1); it is cleared before it runs.
    /// </summary>
    static MyUtils.DelVoid_Pos OnWorldClick;
    /// <summary>
    /// One-shot left-click handler that receives the global grid position; the editor modes use it
    /// for placement clicks.
    /// </summary>
    static MyUtils.DelVoid_Pos OnWorldClickGlobal;
    /// <summary>
    /// Unlike the click handlers, this runs every frame with the mouse grid position until set to
    /// null; ghost-following lambdas are added to it with +=.
    /// </summary>
    static MyUtils.DelVoid_Pos OnUpdateGlobal;
    /// <summary>
    /// One-shot build-mode click handler; Update looks up the clicked tile's position info before
    /// calling it.
    /// </summary>
    static DelPositionInfo OnWorldClickPositionInfo;
    /// <summary>
    /// Delegates queued through AddOnLateUpdate; all of them run once in the next LateUpdate and
    /// the field is then cleared.
    /// </summary>
    static MyUtils.DelVoid OnLateUpdate;
    /// <summary>
    /// Runs once during the first Update, after scenario events are set up and SaveLoad.FirstUpdate
    /// has run.
    /// </summary>
    public static MyUtils.DelVoid FirstUpdateFunc;
    /// <summary>
    /// Editor building-click handler; TryOnEditor_BuildingClick consumes it, and SetEditorMouseMode
    /// clears it on every mode change.
    /// </summary>
    static Editor_BuildingClick OnEditor_BuildingClick;

    /// <summary>
    /// Prefab references that are assigned in the inspector and read by this class and other code
    /// through instance.
    /// </summary>
    public Transform pfRoad, pfStorage, pfDelivery;
    public Transform pfCrafter2, pfCrafter3, pfCrafter4;
    public Transform pfMarketplace_LR, pfMarketplace_UD;
    public Transform pfHouse_Worker, pfHouse_Engineer, pfHouse_Researcher, pfHouse_Expert;
    public Transform pfConstruction, pfLab, pfMain, pfPort;

    /// <summary>
    /// Editor prefabs; the border prefabs below are the ghosts shown while moving buildings or
    /// sizing islands.
    /// </summary>
    public Transform pfEditor_Construction, pfEditor_Delivery, pfEditor_Main, pfEditor_Port, pfEditor_Storage,
                     pfEditor_Marketplace_UD, pfEditor_Marketplace_LR, pfEditor_HouseWorker, pfEditor_HouseResearcher,
                     pfEditor_HouseEngineer, pfEditor_HouseExpert, pfEditor_Lab, pfEditor_WasteDisposal, 
                     pfEditor_Crafter2, pfEditor_Crafter3, pfEditor_Road, pfEditor_IslandMoveBtn, pfEditor_IslandScaleBtn;

    public Transform pfEditor_ConstructionBorder, pfEditor_DeliveryBorder, pfEditor_MainBorder, pfEditor_PortBorder, pfEditor_Border2x2, 
                     pfEditor_Border3x3, pfEditor_Border4x4, pfEditor_Border5x5, pfEditor_BorderMarketplace_UD, pfEditor_BorderMarketplace_LR,
                     pfEditor_MapBorder_H, pfEditor_MapBorder_V;

    public Transform pfRouteVisual_Circle, pfRouteVisual_Dash, pfRoadGhost;

    public Transform pfDelivery_Goods, pfStorage_Goods, pfConstruction_Goods, pfPort_Goods;

    public Transform pfEntrance_Crafter_HB, pfEntrance_Crafter_HT, pfEntrance_Crafter_VD, pfEntrance_Crafter_VU;
    public Transform pfEntrance_Storage_L, pfEntrance_Storage_R, pfEntrance_Storage_U, pfEntrance_Storage_D;
    public Transform pfEntrance_Construction_L, pfEntrance_Construction_R, pfEntrance_Construction_U, pfEntrance_Construction_D;
    public Transform pfEntrance_HouseWorker_L, pfEntrance_HouseWorker_R, pfEntrance_HouseWorker_U, pfEntrance_HouseWorker_D;
    public Transform pfEntrance_HouseResearcher_L, pfEntrance_HouseResearcher_R, pfEntrance_HouseResearcher_U, pfEntrance_HouseResearcher_D;
    public Transform pfEntrance_HouseEngineer_L, pfEntrance_HouseEngineer_R, pfEntrance_HouseEngineer_U, pfEntrance_HouseEngineer_D;
    public Transform pfEntrance_HouseExpert_L, pfEntrance_HouseExpert_R, pfEntrance_HouseExpert_U, pfEntrance_HouseExpert_D;
    public Transform pfEntrance_Marketplace_D, pfEntrance_Marketplace_U, pfEntrance_Marketplace_Horiz;
    public Transform pfEntrance_Port_HB, pfEntrance_Port_HT, pfEntrance_Port_U, pfEntrance_Port_D;
    public Transform pfEntrance_Lab_U, pfEntrance_Lab_D, pfEntrance_Lab_Horiz;

    public Transform pfEdge, pfEdgeLineVertical, pfEdgeLineHorizontal;

    /// <summary>
    /// UI window and list-item prefabs used by the window classes that are initialized in Awake.
    /// </summary>
    public Transform pfWindow_NewRouteConfirm, pfWindow_Info_SupplyDemandItem, pfWindow_Storage, pfWindow_Storage_GoodsItem, pfWindow_Delivery, pfWindow_Delivery_GoodsItem,
                     pfWindow_Crafter, pfWindow_Crafter_GoodsItem, pfWindow_Crafter_RouteItem, pfWindow_Crafter_BlueprintItem, pfWindow_Crafter_SpeedItem, pfWindow_Lab, 
                     pfWindow_Lab_GoodsItem, pfWindow_Lab_RouteItem, pfWindow_Lab_BlueprintItem, pfWindow_House, pfWindow_House_GoodsItem, pfWindow_House_NeedsItem, 
                     pfWindow_Marketplace, pfWindow_Marketplace_GoodsItem, pfWindow_Construction, pfWindow_Construction_GoodsItem, pfWindow_Construction_AirshipItem, 
                     pfWindow_AirshipStorage, pfWindow_AirshipStorage_GoodsItem, pfWindow_Port, pfWindow_Port_GoodsItem, pfWindow_ShipTrading, pfWindow_ShipTrading_GoodsItem,
                     pfWindow_WasteDisposal, pfWindow_WasteDisposal_GoodsItem, pfWindow_WasteDisposal_RouteItem, pfWindow_WasteDisposal_BlueprintItem;

    public Transform pfMoneyPopup_UI, pfMoneyPopup;

    /// <summary>
    /// Countdown in unscaled seconds; HandleActiveIslandSwitching checks the camera's island only
    /// when it reaches zero, so at most every 0.05 s.
    /// </summary>
    float HandleActiveIslandSwitching_Timer = .05f;
    /// <summary>
    /// Orthographic size the camera eases toward; keys, the scroll wheel and MoveCamera change it,
    /// and HandleCameraZoom moves the real size.
    /// </summary>
    float orthoTarget;

    /// <summary>
    /// Secondary cameras that copy the main camera's position and orthographic size each frame.
    /// </summary>
    Camera innerCrafter_Camera;
    Camera airshipCamera;

    bool firstUpdate;

    /// <summary>
    /// Target of an automatic camera glide; null means no glide, and any manual pan sets it back to
    /// null.
    /// </summary>
    Vector3? autoCameraMovePos;

    /// <summary>
    /// Goods in the order they were first crafted; a fresh start creates it empty, and on load
    /// LoadAfterScenario replaces it from the save.
    /// </summary>
    public static List<GoodsType> goodsCraftedFirstTime;

    /// <summary>
    /// Chosen before the scene loads; Awake copies the comparison into isInEditorMode, which the
    /// rest of the class checks.
    /// </summary>
    public static Mode mode;
    public static bool isInEditorMode;
    static EditorMouseMode activeEditorMouseMode;
    /// <summary>
    /// Single-building ghost that follows the mouse in the editor move modes; Destroy is called on
    /// it when a mode ends.
    /// </summary>
    static Transform buildingMoveGhost;
    /// <summary>
    /// Four border pieces outlining an island rectangle in the editor's island modes.
    /// </summary>
    static Transform[] squareGhost;

    static BuildMode activeBuildMode = BuildMode.None;
    /// <summary>
    /// Global grid position from the first click of a road or route drag, read by the Road_2 and
    /// NewRouteDrag_2 handlers.
    /// </summary>
    static Pathfinding.Pos buildPos;
    public static Crafting.Recipe buildModeRecipe;
    /// <summary>
    /// Kept across SetBuildMode calls, so a chosen rotation carries over to the next building;
    /// ChangeRotation cycles it and SetRotation sets it.
    /// </summary>
    static Building.Layout buildLayout = Building.Layout.Down;
    static Building_House.Type buildHouseType;

    private void Awake() {
        // -1 lets the platform use its default frame rate instead of a fixed cap.
        Application.targetFrameRate = -1;

        CursorManager.SetCursor(CursorManager.CursorType.Arrow);

        // Static fields outlive a scene reload, so the per-run callbacks and flags are reset here
        // before anything can use them.
        firstUpdate = true;
        autoCameraMovePos = null;
        OnEditor_BuildingClick = null;

        isInEditorMode = mode == Mode.Editor;

        // Sounds stay off while subsystems initialize and are turned back on in the first Update.
        Sound_Manager.DisableAllSounds();

        instance = this;

        // Old listeners are cleared before the subsystems below register new ones.
        Event_Speaker.Reset_Listeners();

        TimeManager.Init_Static();

        Assistant.Disable();

        // When loading, goodsCraftedFirstTime is not created here; LoadAfterScenario fills it.
        // scenarioName is taken from the loaded scenario so the tutorial checks below match it.
        if (load) {
            SaveLoad.LoadScenario();
            scenarioName = Scenario.name;
        } else {
            goodsCraftedFirstTime = new List<GoodsType>();
            Scenario.Init(scenarioName);
        }
        Save_Load_Handler.lastSaveTime = string.Empty;

        // These initializers run only after the scenario has been loaded or initialized above, in
        // the order listed.
        Money.Init();
        Research.Init();
        Building_Marketplace.Init();
        WorkerRoute.Init();
        Building.Init();
        Crafting.Init();
        Contractor.Init();
        GameState.Init();
        Clock.Init();
        SideMessages.Init_Static();
        ErrorMessages.Init_Static();
        Contract.Init_Static();
        InnerCrafter_Handler.Init_Static();
        WorkerHappiness.Init();
        UIButtonsLeft.Init();

        Overlay_Storage.Init_Static();
        Overlay_Port.Init_Static();
        Overlay_Construction.Init_Static();

        AirshipConstruction.Init_Static();
        AirshipMain.Init_Static();
        AirshipStorage.Init_Static();
        ShipTrading.Init_Static();

        Unit.Init_Static();
        UnitDeliveryTransporter.Init_Static();
        UnitMarketplaceTransporter.Init_Static();
        UnitWorkerRoute.Init_Static();

        Window_AirshipStorage.Init_Static();
        Window_Construction.Init_Static();
        Window_Delivery.Init_Static();
        Window_House.Init_Static();
        Window_Lab.Init_Static();
        Window_Marketplace.Init_Static();
        Window_Crafter.Init_Static();
        Window_Port.Init_Static();
        Window_WasteDisposal.Init_Static();
        Window_Storage.Init_Static();
        Window_ShipTrading.Init_Static();
        Window_NewRouteConfirm.Init_Static();
        GameTimeline.Init_Static();
        // Tutorial assistants start only for the exact scenario names below and only outside the
        // editor; scenarioName must be non-empty for the '_' prefix check.
        if(!isInEditorMode) {
            if(scenarioName == "dBuildingBasics") {
                Assistant.Init(Assistant.Type.Welcome);
            }
            if(scenarioName == "dCraftingBlueprints") {
                Assistant.Init(Assistant.Type.Tutorial_2);
            }
            if(scenarioName == "dMakinMoney") {
                Assistant.Init(Assistant.Type.Tutorial_3);
            }
            if (scenarioName[0] == '_') {
                Steamworks_Stats.TryAchievement("workshopScenario");
            }
        } else {
            Steamworks_Stats.TryAchievement("openScenarioEditor");
        }
        // Created only for its constructor; the object is not stored here.
        new Pathfinding(true);

        // Child objects are found by name, so renaming them in the scene breaks these lookups.
        innerCrafter_Camera = transform.Find("InnerCrafter_Camera").GetComponent<Camera>();
        airshipCamera = transform.Find("AirshipCamera").GetComponent<Camera>();

        // Hidden once Awake has run to this point without throwing.
        transform.Find("UI").Find("Canvas").Find("InitializationFailed").gameObject.SetActive(false);
    }

    private void Start() {
        // The panel is shown with this text first and hidden only at the end of Start, so if any
        // step in between throws, it stays visible.
        transform.Find("UI").Find("Canvas").Find("InitializationFailed").gameObject.SetActive(true);
        transform.Find("UI").Find("Canvas").Find("InitializationFailed").Find("Text").GetComponent<Text>().text = "INITIALIZATION FAILED 2";

        // isLoading is set before LoadFirst runs so that code running during the load can tell a
        // restore from normal play.
        if (load) {
            GameState.isLoading = true;
            SaveLoad.LoadFirst();
        }

        // First_Tick listeners all run before any First_Tick_Late listener, so late listeners see
        // state set up in the first pass.
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.First_Tick);
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.First_Tick_Late);

        // Seeds the zoom target with the current size so the camera does not ease toward an
        // unrelated value on the first frame.
        orthoTarget = Camera.main.orthographicSize;

        Vector3 cameraPos;
        // In the editor there is no live main building, so the camera goes to island 0's origin
        // plus the scenario's main building position, times 10 world units per tile. Example:
        // origin (5,3) and mainPos (10,12) give (150,150).
        if (isInEditorMode) {
            cameraPos = new Vector3(MapManager.GetOrigin(0).x * 10, MapManager.GetOrigin(0).y * 10);
            cameraPos += new Vector3(Scenario_Info.sMapBuildings.mainPos.x * 10, Scenario_Info.sMapBuildings.mainPos.y * 10);
        } else {
            cameraPos = Building_Main.instance.GetCenterWorldPosition();
        }
        // The orthographic camera sits at z -10, in front of the 2D scene at z 0.
        cameraPos.z = -10;
        Camera.main.transform.position = cameraPos;

        transform.Find("UI").Find("Canvas").Find("InitializationFailed").gameObject.SetActive(false);
    }

    private void Update() {
        // One-time setup that must wait until after every Start has run. Scenario events are
        // created, listeners are told, events already completed in a save are triggered, and only
        // a fresh game fires Scenario_Start.
        if (firstUpdate) {
            firstUpdate = false;
            SetBuildMode(BuildMode.None);
            Sound_Manager.EnableAllSounds();
            if (!load) {
                Assistant.FirstTick();
            }
            Scenario_Event.SetupScenarioEvents();
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.After_Setup_Scenario_Events);
            Scenario_Event.TriggerAlreadyDoneEvents();
            if (!load) {
                Scenario_Event.Trigger(Scenario_Event.TriggerType.Scenario_Start);
            }
            SaveLoad.FirstUpdate();
            if (FirstUpdateFunc != null) {
                // Cleared before it is called, so it runs exactly once even if it assigns
                // FirstUpdateFunc again.
                MyUtils.DelVoid FirstUpdateFuncCopy = FirstUpdateFunc;
                FirstUpdateFunc = null;
                FirstUpdateFuncCopy();
            }
        }

        // Grid conversion: world units divided by 10 and rounded, so world x 134 gives tile 13 and
        // 136 gives tile 14.
        if (OnUpdateGlobal != null) {
            Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Pathfinding.Pos pos = new Pathfinding.Pos(Mathf.RoundToInt(mouseWorldPos.x / 10f), Mathf.RoundToInt(mouseWorldPos.y / 10f));
            OnUpdateGlobal(pos);
        }

        // Mouse buttons are ignored while the pointer is over UI, so clicking a window does not
        // also click the map.
        if(!UICanvas.IsPointerOverGameObject()) {
            // Right click cancels: in the editor it ends the mouse mode; in play it opens or
            // closes the build menu when idle, and it resets the build mode to None in every case.
            if (Input.GetMouseButtonDown(1)) {
                if (isInEditorMode) {
                    SetEditorMouseMode(EditorMouseMode.None);
                } else {
                    if(activeBuildMode == BuildMode.None) Window_MouseBuildMenu.Toggle();
                    SetBuildMode(BuildMode.None);
                }
            }
            if (Input.GetMouseButtonDown(0)) {
                Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Pathfinding.Pos pos = new Pathfinding.Pos(Mathf.RoundToInt(mouseWorldPos.x / 10f), Mathf.RoundToInt(mouseWorldPos.y / 10f));
                // Handlers run in a fixed order: global, then position-info, then island-local.
                // Each is copied and cleared before it is called, so a handler that arms a new one
                // (as SetBuildMode does) is not erased afterward.
                if (OnWorldClickGlobal != null) {
                    MyUtils.DelVoid_Pos OnWorldClickCopy = OnWorldClickGlobal;
                    OnWorldClickGlobal = null;
                    OnWorldClickCopy(pos);
                }
                if (OnWorldClickPositionInfo != null) {
                    bool hasPositionInfo = MapManager.TryGetPositionInfoGlobal(pos.x, pos.y, out MapManager.PositionInfo positionInfo);
                    DelPositionInfo OnWorldClickPositionInfoCopy = OnWorldClickPositionInfo;
                    OnWorldClickPositionInfo = null;
                    OnWorldClickPositionInfoCopy(hasPositionInfo, positionInfo);
                }
                // Only OnWorldClick receives the shifted position; the handlers above have already
                // used the global one.
                Pathfinding.Pos mainOffset = MapManager.GetOrigin(-1);
                pos.x -= mainOffset.x;
                pos.y -= mainOffset.y;
                if (OnWorldClick != null) {
                    MyUtils.DelVoid_Pos OnWorldClickCopy = OnWorldClick;
                    OnWorldClick = null;
                    OnWorldClickCopy(pos);
                }
                // Any left click on the map closes the build menu, whether or not a handler
                // consumed the click.
                Window_MouseBuildMenu.Hide();
            }
            // Middle mouse button or the extra mouse button rotates the building being placed.
            if(Input.GetMouseButtonDown(2) || Input.GetMouseButtonDown(3)) {
                ChangeRotation();
            }
        }

        Vector3 cameraPos_ = Camera.main.transform.position;
        // Maps the zoom to 0..1 so panning is faster when zoomed out. Example: size 170 gives
        // (170-40)/(300-40) = 0.5, so moveAmount is 40p + 30p*0.5 = 55p units per second for pan
        // speed p.
        float ortho01 = (Camera.main.orthographicSize - maxZoom) / (minZoom - maxZoom);
        float moveAmount = 40f * Options.PanSpeed + 30 * Options.PanSpeed * ortho01;
        // Edge scrolling uses a one-pixel border. Each edge is tested separately, so corners pan
        // diagonally, and any pan stops an automatic glide.
        if (Options.MapScrolling) {
            float MAPSCROLL_MOUSE_BORDER = 1;
            float mousePosX = Input.mousePosition.x;
            float mousePosY = Input.mousePosition.y;
            if (mousePosX < MAPSCROLL_MOUSE_BORDER) {
                cameraPos_.x -= moveAmount * TimeManager.getDeltaTimeUnpaused();
                autoCameraMovePos = null;
            }
            if (mousePosX >= Screen.width - MAPSCROLL_MOUSE_BORDER) {
                cameraPos_.x += moveAmount * TimeManager.getDeltaTimeUnpaused();
                autoCameraMovePos = null;
            }
            if (mousePosY < MAPSCROLL_MOUSE_BORDER) {
                cameraPos_.y -= moveAmount * TimeManager.getDeltaTimeUnpaused();
                autoCameraMovePos = null;
            }
            if (mousePosY >= Screen.height - MAPSCROLL_MOUSE_BORDER) {
                cameraPos_.y += moveAmount * TimeManager.getDeltaTimeUnpaused();
                autoCameraMovePos = null;
            }
        }

        // Keyboard shortcuts are off while a text input field has focus, so typing does not pan
        // the camera or trigger hotkeys.
        bool allowKeyboardInput = true;
        if (EventSystem.current != null) {
            GameObject currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
            if (currentSelectedGameObject != null) {
                if (currentSelectedGameObject.GetComponent<InputField>() != null) {
                    allowKeyboardInput = false;
                }
            }
        }
        if (allowKeyboardInput) {
            if (Input.GetKey(Options.K_PanUp)) {
                cameraPos_.y += moveAmount * TimeManager.getDeltaTimeUnpaused();
                autoCameraMovePos = null;
            }
            if (Input.GetKey(Options.K_PanDown)) {
                cameraPos_.y -= moveAmount * TimeManager.getDeltaTimeUnpaused();
                autoCameraMovePos = null;
            }
            if (Input.GetKey(Options.K_PanLeft)) {
                cameraPos_.x -= moveAmount * TimeManager.getDeltaTimeUnpaused();
                autoCameraMovePos = null;
            }
            if (Input.GetKey(Options.K_PanRight)) {
                cameraPos_.x += moveAmount * TimeManager.getDeltaTimeUnpaused();
                autoCameraMovePos = null;
            }
            if (Input.GetKeyDown(Options.K_Rotate)) {
                ChangeRotation();
            }
            if (Input.GetKeyDown(Options.K_SpeedNormal)) {
                Clock.TimeKey(1);
            }
            if (Input.GetKeyDown(Options.K_SpeedUltra)) {
                Clock.TimeKey(3);
            }
            if (Input.GetKeyDown(Options.K_SpeedPause)) {
                Clock.TryTogglePause();
            }
            if (Input.GetKeyDown(Options.K_Menu)) {
                Window_Menu.Toggle();
            }
            // Sets a glide target instead of jumping; in the editor the target is computed from
            // scenario data, the same way Start does it.
            if (Input.GetKeyDown(Options.K_CenterCamera)) {
                Vector3 buildingPos;
                if (!isInEditorMode) {
                    buildingPos = Building_Main.instance.GetCenterWorldPosition();
                } else {
                    Pathfinding.Pos mainPos = MapManager.GetOrigin(0) + Scenario_Info.sMapBuildings.mainPos;
                    buildingPos = new Vector3(mainPos.x * 10, mainPos.y * 10);
                }
                buildingPos.z = Camera.main.transform.position.z;
                autoCameraMovePos = buildingPos;
            }
            // Zoom steps of 40 are clamped to the limits. Example: 280+40 gives 300, and a further
            // step stays at 300.
            if (Input.GetKeyDown(Options.K_ZoomOut)) {
                orthoTarget = Mathf.Min(orthoTarget + 40, minZoom);
            }
            if (Input.GetKeyDown(Options.K_ZoomIn)) {
                orthoTarget = Mathf.Max(orthoTarget - 40, maxZoom);
            }
            // Each hotkey presses its sidebar button only if that button is active, so a hidden
            // button cannot be reached by key.
            if (Input.GetKeyDown(Options.K_Storage) && UIButtonsLeft.trans.Find("SideLeft").Find("Storage").gameObject.activeSelf) {
                UIButtonsLeft.trans.Find("SideLeft").Find("Storage").GetComponent<Button_UI>().ClickFunc();
            }
            if (Input.GetKeyDown(Options.K_Road) && UIButtonsLeft.trans.Find("SideLeft").Find("Road").gameObject.activeSelf) {
                UIButtonsLeft.trans.Find("SideLeft").Find("Road").GetComponent<Button_UI>().ClickFunc();
            }
            if (Input.GetKeyDown(Options.K_DragRoute) && UIButtonsLeft.trans.Find("SideLeft").Find("DragRoute").gameObject.activeSelf) {
                UIButtonsLeft.trans.Find("SideLeft").Find("DragRoute").GetComponent<Button_UI>().ClickFunc();
            }
            if (Input.GetKeyDown(Options.K_Demolish) && UIButtonsLeft.trans.Find("SideLeft").Find("Demolish").gameObject.activeSelf) {
                UIButtonsLeft.trans.Find("SideLeft").Find("Demolish").GetComponent<Button_UI>().ClickFunc();
            }
            if (Input.GetKeyDown(Options.K_Main) && UIButtonsRight.trans.Find("SideDown").Find("Main").gameObject.activeSelf) {
                UIButtonsRight.trans.Find("SideDown").Find("Main").GetComponent<Button_UI>().ClickFunc();
            }
            if (Input.GetKeyDown(Options.K_Contracts) && UIButtonsRight.trans.Find("SideDown").Find("Contracts").gameObject.activeSelf) {
                UIButtonsRight.trans.Find("SideDown").Find("Contracts").GetComponent<Button_UI>().ClickFunc();
            }
            if (Input.GetKeyDown(Options.K_RouteList) && UIButtonsRight.trans.Find("SideDown").Find("RouteList").gameObject.activeSelf) {
                UIButtonsRight.trans.Find("SideDown").Find("RouteList").GetComponent<Button_UI>().ClickFunc();
            }
            if (Input.GetKeyDown(Options.K_HouseWorker) && UIButtonsLeft.trans.Find("SubHousing").Find("Worker").gameObject.activeSelf) {
                UIButtonsLeft.trans.Find("SubHousing").Find("Worker").GetComponent<Button_UI>().ClickFunc();
            }
            if (Input.GetKeyDown(Options.K_HouseResearcher) && UIButtonsLeft.trans.Find("SubHousing").Find("Researcher").gameObject.activeSelf) {
                UIButtonsLeft.trans.Find("SubHousing").Find("Researcher").GetComponent<Button_UI>().ClickFunc();
            }
            if (Input.GetKeyDown(Options.K_HouseEngineer) && UIButtonsLeft.trans.Find("SubHousing").Find("Engineer").gameObject.activeSelf) {
                UIButtonsLeft.trans.Find("SubHousing").Find("Engineer").GetComponent<Button_UI>().ClickFunc();
            }
            if (Input.GetKeyDown(Options.K_HouseExpert) && UIButtonsLeft.trans.Find("SubHousing").Find("Expert").gameObject.activeSelf) {
                UIButtonsLeft.trans.Find("SubHousing").Find("Expert").GetComponent<Button_UI>().ClickFunc();
            }
            // Closing all windows by key is only available outside the editor.
            if (Input.GetKeyDown(Options.K_CloseAllWindows) && !isInEditorMode) {
                UICanvas.CloseAllWindows();
            }
            if (Input.GetKeyDown(Options.K_Sleep)) {
                Window_Handler.KeySleep();
            }
        }

        // Each frame the camera covers 5*dt of the remaining distance, in unscaled time so it
        // still moves while paused. Example: 100 units away at dt 0.02 it moves 10 units. The
        // glide ends within 2 units.
        if (autoCameraMovePos != null) {
            cameraPos_ = cameraPos_ + (((Vector3)autoCameraMovePos - cameraPos_)) * 5f * Time.unscaledDeltaTime;
            if (Vector3.Distance((Vector3)autoCameraMovePos, cameraPos_) < 2.0f) {
                autoCameraMovePos = null;
            }
        }

        float widthX;
        float heightY;

        // Editor bounds are the largest map size in tiles, times 10 world units, plus 1000 units
        // of margin; in play the cached maximums are used as they are.
        if (isInEditorMode) {
            widthX = MapManager.GetMaxWidth() * 10;
            heightY = MapManager.GetMaxHeight() * 10;
            widthX += 1000;
            heightY += 1000;
        } else {
            widthX = MapManager.GetMaxWidthCached();
            heightY = MapManager.GetMaxHeightCached();
        }

        // Clamps the camera to the range from zero to the bounds on each axis, after all panning
        // and gliding is applied.
        if (cameraPos_.x < 0) cameraPos_.x = 0;
        if (cameraPos_.y < 0) cameraPos_.y = 0;

        if (cameraPos_.x > widthX) cameraPos_.x = widthX;
        if (cameraPos_.y > heightY) cameraPos_.y = heightY;

        // All three cameras share the final clamped position so their layers stay aligned.
        Camera.main.transform.position = cameraPos_;
        innerCrafter_Camera.transform.position = cameraPos_;
        airshipCamera.transform.position = cameraPos_;

        // The scroll wheel uses the same 40-unit steps and limits as the zoom keys but is ignored
        // over UI.
        if (Input.GetAxis("Mouse ScrollWheel") < 0f && !UICanvas.IsPointerOverGameObject()) {
            orthoTarget = Mathf.Min(orthoTarget + 40, minZoom);
        }
        if (Input.GetAxis("Mouse ScrollWheel") > 0f && !UICanvas.IsPointerOverGameObject()) {
            orthoTarget = Mathf.Max(orthoTarget - 40, maxZoom);
        }

        HandleCameraZoom();
        // Receives the clamped position, so the active island is the one under the camera's final
        // position for this frame.
        HandleActiveIslandSwitching(cameraPos_);
    }

    private void LateUpdate() {
        // Handlers queued here become active only after this frame's Update, so the mouse press
        // that chose an editor mode in this frame is not taken as its placement click.
        if (OnLateUpdate != null) {
            OnLateUpdate();
            OnLateUpdate = null;
        }
    }

    void HandleCameraZoom() {
        // Moves 10*dt of the remaining gap each frame. Example: size 120, target 80, dt 0.02 gives
        // 120 + (80-120)*0.2 = 112. Within 0.01 of the target it snaps, so the value settles
        // exactly.
        Camera.main.orthographicSize += (orthoTarget - Camera.main.orthographicSize) * (10f * TimeManager.getDeltaTimeUnpaused());
        if (Mathf.Abs(orthoTarget - Camera.main.orthographicSize) < 0.01f) {
            Camera.main.orthographicSize = orthoTarget;
        }
        innerCrafter_Camera.orthographicSize = Camera.main.orthographicSize;
        airshipCamera.orthographicSize = Camera.main.orthographicSize;
    }

    void HandleActiveIslandSwitching(Vector3 camPos) {
        // Counts down in unscaled time so island switching still works while the game is paused.
        HandleActiveIslandSwitching_Timer -= Time.unscaledDeltaTime;
        if (HandleActiveIslandSwitching_Timer <= 0f) {
            HandleActiveIslandSwitching_Timer = .05f;
            int camActiveIslandId = MapManager.GetActiveIsland(camPos);
            // Only a change of island updates GameState, refreshes the editor map when the level
            // editor is on, and broadcasts Active_Island_Changed.
            if(camActiveIslandId != GameState.activeIslandId) {
                GameState.activeIslandId = camActiveIslandId;
                if (LevelEditorHandler.IsEnabled()) Editor_EditMap.Refresh();
                Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Active_Island_Changed);
            } 
        }
    }

    /// <summary>
    /// Converts grid to world units (times 10); an orthoTarget of -1 keeps the current zoom.
    /// </summary>
    public static void MoveCamera(Pathfinding.Pos globalPos, float orthoTarget = -1) {
        instance.MoveCamera_Instance(new Vector3(globalPos.x * 10, globalPos.y * 10), orthoTarget);
    }
    public static void MoveCamera(Vector3 targetPos, float orthoTarget = -1) {
        instance.MoveCamera_Instance(targetPos, orthoTarget);
    }

    /// <summary>
    /// Starts a glide rather than jumping; Update moves the camera and clamps it to the map bounds.
    /// </summary>
    void MoveCamera_Instance(Vector3 targetPos, float orthoTarget = -1) {
        if (orthoTarget != -1) {
            this.orthoTarget = orthoTarget;
        }
        // Keeps the camera's own z so the glide moves only in x and y.
        targetPos.z = Camera.main.transform.position.z;
        autoCameraMovePos = targetPos;
    }

    public void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
        switch(trigger) { 
        }
    }

    /// <summary>
    /// Entering any mode clears the building-click handler first. None tears down ghosts and the
    /// per-frame and click handlers. The other modes show a prompt, create a ghost, add a
    /// mouse-follow lambda to OnUpdateGlobal, and arm their click handler through AddOnLateUpdate.
    /// Each click handler ends by calling this method again.
    /// </summary>
    public static void SetEditorMouseMode(EditorMouseMode newMouseMode, object obj = null) {
        activeEditorMouseMode = newMouseMode;
        OnEditor_BuildingClick = null;
        switch (activeEditorMouseMode) {
            case EditorMouseMode.None:
                Editor_TopMessage.Hide();
                OnUpdateGlobal = null;
                OnWorldClickGlobal = null;
                if (buildingMoveGhost != null) Destroy(buildingMoveGhost.gameObject);
                if (squareGhost != null) foreach (Transform ghost in squareGhost) if (ghost != null) Destroy(ghost.gameObject);
                squareGhost = null;
                break;
            case EditorMouseMode.MoveMainBuildings:
                Editor_TopMessage.Show("Click to move building");
                // obj must be the building key string; unknown keys fall through to the
                // Construction border.
                string building = (string)obj;
                Transform pfBorder;
                switch (building) {
                    default:
                    case "Construction": pfBorder = instance.pfEditor_ConstructionBorder; break;
                    case "Main": pfBorder = instance.pfEditor_MainBorder; break;
                    case "Delivery": pfBorder = instance.pfEditor_DeliveryBorder; break;
                }
                buildingMoveGhost = Instantiate(pfBorder, Vector3.zero, Quaternion.identity);
                // Building ghosts sit on tile centers (times 10); the island border ghosts below
                // subtract 5 to sit on tile edges.
                OnUpdateGlobal += pos => {
                    buildingMoveGhost.position = new Vector3(pos.x * 10, pos.y * 10);
                };
                AddOnLateUpdate(() => {
                    OnWorldClickGlobal = pos => {
                        OnUpdateGlobal = null;
                        if(buildingMoveGhost != null) Destroy(buildingMoveGhost.gameObject);
                        // Stored relative to island 0's origin. Example: a click at (25,30) with
                        // origin (10,10) moves the building to (15,20).
                        Scenario_Info.sMapBuildings.MoveBuilding(building, pos - MapManager.GetOrigin(0));
                        GameState.RefreshMap();
                        SetEditorMouseMode(EditorMouseMode.None);
                    };
                });
                break;
            case EditorMouseMode.MovePort:
                Editor_TopMessage.Show("Click to move building");
                buildingMoveGhost = Instantiate(instance.pfEditor_PortBorder, Vector3.zero, Quaternion.identity);
                OnUpdateGlobal += pos => {
                    buildingMoveGhost.position = new Vector3(pos.x * 10, pos.y * 10);
                };
                MapManager.MapSingle mapSingle = (MapManager.MapSingle)obj;
                AddOnLateUpdate(() => {
                    OnWorldClickGlobal = pos => {
                        OnUpdateGlobal = null;
                        if (buildingMoveGhost != null) Destroy(buildingMoveGhost.gameObject);
                        // The port position is stored relative to its own island's origin, not
                        // island 0's.
                        mapSingle.MovePort(pos - mapSingle.GetOrigin());
                        GameState.RefreshMap();
                        SetEditorMouseMode(EditorMouseMode.None);
                    };
                });
                break;
            // First of two clicks; the clicked corner is passed as obj to NewIsland_Size.
            case EditorMouseMode.NewIsland_Pos:
                Editor_TopMessage.Show("Click to set new Island Lower Left corner");
                AddOnLateUpdate(() => {
                    OnWorldClickGlobal = pos => {
                        SetEditorMouseMode(EditorMouseMode.NewIsland_Size, pos);
                    };
                });
                break;
            case EditorMouseMode.NewIsland_Size:
                Editor_TopMessage.Show("Click to set new Island Upper Right corner");
                // Pieces 0 and 1 (bottom and left) stay anchored at the first corner; pieces 2 and
                // 3 (top and right) follow the mouse. Scale counts tiles along one axis, and the
                // -5 offset puts lines on tile edges.
                squareGhost = new Transform[] {
                    Instantiate(instance.pfEditor_MapBorder_H, Vector3.zero, Quaternion.identity),
                    Instantiate(instance.pfEditor_MapBorder_V, Vector3.zero, Quaternion.identity),
                    Instantiate(instance.pfEditor_MapBorder_H, Vector3.zero, Quaternion.identity),
                    Instantiate(instance.pfEditor_MapBorder_V, Vector3.zero, Quaternion.identity),
                };
                Pathfinding.Pos firstPos = (Pathfinding.Pos)obj;
                squareGhost[0].position = new Vector3(firstPos.x * 10 - 5, firstPos.y * 10 - 5);
                squareGhost[1].position = new Vector3(firstPos.x * 10 - 5, firstPos.y * 10 - 5);
                OnUpdateGlobal += pos => {
                    squareGhost[0].localScale = new Vector3(pos.x - firstPos.x, 1);
                    squareGhost[1].localScale = new Vector3(1, pos.y - firstPos.y);
                    squareGhost[2].position = new Vector3(firstPos.x * 10 - 5, pos.y * 10 - 5);
                    squareGhost[3].position = new Vector3(pos.x * 10 - 5, firstPos.y * 10 - 5);
                    squareGhost[2].localScale = new Vector3(pos.x - firstPos.x, 1);
                    squareGhost[3].localScale = new Vector3(1, pos.y - firstPos.y);
                };
                AddOnLateUpdate(() => {
                    OnWorldClickGlobal = pos => {
                        OnUpdateGlobal = null;
                        if (squareGhost != null) Destroy(squareGhost[0].gameObject);
                        if (squareGhost != null) Destroy(squareGhost[1].gameObject);
                        if (squareGhost != null) Destroy(squareGhost[2].gameObject);
                        if (squareGhost != null) Destroy(squareGhost[3].gameObject);
                        // Both sides must be more than 5 tiles. Example: first corner (10,10) and
                        // a click at (14,20) give width 4, so "Island too small!". A click left of
                        // or below the first corner gives a negative side and the other warning.
                        int width = pos.x - firstPos.x;
                        int height = pos.y - firstPos.y;
                        if (width > 5 && height > 5) {
                            // A new island starts with its port at local (0,0) facing Left and a
                            // TokenCost of 5.
                            MapManager.AddMap(new MapManager.MapSingle(firstPos.x, firstPos.y, width, height,
                                                                       new MapManager.MapSingle.PortInfo(0, 0, Building.Layout.Left), new Structs.TokenCost(5)));
                            GameState.RefreshMap_Full();
                        } else {
                            if(width < 0 || height < 0) {
                                Tooltip_UI_Warning.ShowWarning("Width or Height is negative! Please select the lower left corner first then the upper right", 2.5f);
                            } else {
                                Tooltip_UI_Warning.ShowWarning("Island too small!", 1.5f);
                            }
                        }
                        // The mode resets whether or not the island was added, and the scenario
                        // map panel is refreshed after the reset.
                        SetEditorMouseMode(EditorMouseMode.None);
                        Editor_ScenarioMap.Refresh();
                    };
                });
                break;
            // Moves an existing island without resizing it: the outline is scaled once to the
            // island's size, and then only its position follows the mouse.
            case EditorMouseMode.ModifyMapSingleOrigin:
                Editor_TopMessage.Show("Click on new Lower Left corner");
                mapSingle = (MapManager.MapSingle)obj;
                squareGhost = new Transform[] {
                    Instantiate(instance.pfEditor_MapBorder_H, Vector3.zero, Quaternion.identity),
                    Instantiate(instance.pfEditor_MapBorder_V, Vector3.zero, Quaternion.identity),
                    Instantiate(instance.pfEditor_MapBorder_H, Vector3.zero, Quaternion.identity),
                    Instantiate(instance.pfEditor_MapBorder_V, Vector3.zero, Quaternion.identity),
                };
                squareGhost[0].localScale = new Vector3(mapSingle.width, 1);
                squareGhost[1].localScale = new Vector3(1, mapSingle.height);
                squareGhost[2].localScale = new Vector3(mapSingle.width, 1);
                squareGhost[3].localScale = new Vector3(1, mapSingle.height);
                OnUpdateGlobal += pos => {
                    squareGhost[0].position = new Vector3(pos.x * 10 - 5, pos.y * 10 - 5);
                    squareGhost[1].position = new Vector3(pos.x * 10 - 5, pos.y * 10 - 5);
                    squareGhost[2].position = new Vector3(pos.x * 10 - 5, (pos.y + mapSingle.height) * 10 - 5);
                    squareGhost[3].position = new Vector3((pos.x + mapSingle.width) * 10 - 5, pos.y * 10 - 5);
                };
                AddOnLateUpdate(() => {
                    OnWorldClickGlobal = pos => {
                        OnUpdateGlobal = null;
                        if (squareGhost != null) Destroy(squareGhost[0].gameObject);
                        if (squareGhost != null) Destroy(squareGhost[1].gameObject);
                        if (squareGhost != null) Destroy(squareGhost[2].gameObject);
                        if (squareGhost != null) Destroy(squareGhost[3].gameObject);

                        // Edges are recalculated after the origin changes and before the full map
                        // refresh.
                        mapSingle.ModifyOrigin(pos);
                        MapManager.CalcEdges();
                        GameState.RefreshMap_Full();
                        SetEditorMouseMode(EditorMouseMode.None);
                    };
                });
                break;
            // The outline is anchored at the island's current origin, and its far corner follows
            // the mouse.
            case EditorMouseMode.ModifyMapSingleSize:
                Editor_TopMessage.Show("Click on new Upper Right corner");
                mapSingle = (MapManager.MapSingle)obj;
                squareGhost = new Transform[] {
                    Instantiate(instance.pfEditor_MapBorder_H, Vector3.zero, Quaternion.identity),
                    Instantiate(instance.pfEditor_MapBorder_V, Vector3.zero, Quaternion.identity),
                    Instantiate(instance.pfEditor_MapBorder_H, Vector3.zero, Quaternion.identity),
                    Instantiate(instance.pfEditor_MapBorder_V, Vector3.zero, Quaternion.identity),
                };
                squareGhost[0].position = new Vector3(mapSingle.x * 10 - 5, mapSingle.y * 10 - 5);
                squareGhost[1].position = new Vector3(mapSingle.x * 10 - 5, mapSingle.y * 10 - 5);
                OnUpdateGlobal += pos => {
                    squareGhost[0].localScale = new Vector3(pos.x - mapSingle.x, 1);
                    squareGhost[1].localScale = new Vector3(1, pos.y - mapSingle.y);
                    squareGhost[2].localScale = new Vector3(pos.x - mapSingle.x, 1);
                    squareGhost[3].localScale = new Vector3(1, pos.y - mapSingle.y);
                    squareGhost[2].position = new Vector3(mapSingle.x * 10 - 5, pos.y * 10 - 5);
                    squareGhost[3].position = new Vector3(pos.x * 10 - 5, mapSingle.y * 10 - 5);
                };
                AddOnLateUpdate(() => {
                    OnWorldClickGlobal = pos => {
                        OnUpdateGlobal = null;
                        if (squareGhost != null) Destroy(squareGhost[0].gameObject);
                        if (squareGhost != null) Destroy(squareGhost[1].gameObject);
                        if (squareGhost != null) Destroy(squareGhost[2].gameObject);
                        if (squareGhost != null) Destroy(squareGhost[3].gameObject);

                        // New size is the click minus the origin. Example: origin (10,10) and a
                        // click at (30,25) give size (20,15), which passes the rule that both
                        // sides exceed 5.
                        Pathfinding.Pos sizePos = pos - mapSingle.GetOrigin();
                        if (sizePos.x > 5 && sizePos.y > 5) {
                            mapSingle.ModifySize(sizePos);
                            MapManager.CalcEdges();
                            GameState.RefreshMap_Full();
                        } else {
                            if (sizePos.x < 0 || sizePos.y < 0) {
                                Tooltip_UI_Warning.ShowWarning("Width or Height is negative! Please select the lower left corner first then the upper right", 2.5f);
                            } else {
                                Tooltip_UI_Warning.ShowWarning("Island too small!", 1.5f);
                            }
                        }
                        SetEditorMouseMode(EditorMouseMode.None);
                    };
                });
                break;
            case EditorMouseMode.MoveExtraBuilding:
                Editor_TopMessage.Show("Click to move building");
                // Ghost shape follows the building type: House 3x3, harvester Crafter 2x2 and
                // other Crafters 3x3, Marketplace by its layout, Lab 5x5, and other types and
                // unknown values the port border.
                Scenario_Info.S_MapBuildings.ExtraBuilding extraBuilding = (Scenario_Info.S_MapBuildings.ExtraBuilding)obj;
                switch (extraBuilding.type) {
                    default:
                    case Building.Type.Main:
                    case Building.Type.Port:
                    case Building.Type.WasteDisposal:
                    case Building.Type.Storage:
                    case Building.Type.Delivery:
                        buildingMoveGhost = Instantiate(instance.pfEditor_PortBorder, Vector3.zero, Quaternion.identity);
                        break;
                    case Building.Type.House:
                        buildingMoveGhost = Instantiate(instance.pfEditor_Border3x3, Vector3.zero, Quaternion.identity);
                        break;
                    case Building.Type.Crafter:
                        Crafting.Recipe recipe = Crafting.GetRecipe(extraBuilding.recipeName);
                        if(recipe.IsHarvester()) {
                            buildingMoveGhost = Instantiate(instance.pfEditor_Border2x2, Vector3.zero, Quaternion.identity);
                        } else {
                            buildingMoveGhost = Instantiate(instance.pfEditor_Border3x3, Vector3.zero, Quaternion.identity);
                        }
                        break;
                    case Building.Type.Marketplace:
                        if(extraBuilding.layout == Building.Layout.Up || extraBuilding.layout == Building.Layout.Down) {
                            buildingMoveGhost = Instantiate(instance.pfEditor_BorderMarketplace_UD, Vector3.zero, Quaternion.identity);
                        } else {
                            buildingMoveGhost = Instantiate(instance.pfEditor_BorderMarketplace_LR, Vector3.zero, Quaternion.identity);
                        }
                        break;
                    case Building.Type.Lab:
                        buildingMoveGhost = Instantiate(instance.pfEditor_Border5x5, Vector3.zero, Quaternion.identity);
                        break;
                }
                OnUpdateGlobal += pos => {
                    buildingMoveGhost.position = new Vector3(pos.x * 10, pos.y * 10);
                };
                AddOnLateUpdate(() => {
                    OnWorldClickGlobal = pos => {
                        OnUpdateGlobal = null;
                        if (buildingMoveGhost != null) Destroy(buildingMoveGhost.gameObject);
                        // The new position is stored relative to the origin of the building's own
                        // island, looked up by its id string.
                        extraBuilding.MovePos(pos - MapManager.GetOrigin(extraBuilding.islandIdString));
                        GameState.RefreshMap();
                        SetEditorMouseMode(EditorMouseMode.None);
                    };
                });
                break;
            case EditorMouseMode.NewRoute_From:
                Editor_TopMessage.Show("Click to select 'From' building");
                AddOnLateUpdate(() => {
                    OnEditor_BuildingClick = (obj1, obj2) => {
                        // Construction and extra buildings of House, WasteDisposal, Lab or
                        // Marketplace type are rejected and the From step restarts. Every other
                        // key goes on to the To step with both click values.
                        switch ((string)obj1) {
                            case "Construction":
                                Tooltip_UI_Warning.ShowWarning("Construction does not have outputs!", 1.5f);
                                SetEditorMouseMode(EditorMouseMode.NewRoute_From);
                                return;
                            case "ExtraBuilding":
                                Scenario_Info.S_MapBuildings.ExtraBuilding clickedExtraBuilding = Scenario_Info.sMapBuildings.GetExtraBuildingId((string)obj2);
                                if(clickedExtraBuilding.type == Building.Type.House || clickedExtraBuilding.type == Building.Type.WasteDisposal || clickedExtraBuilding.type == Building.Type.Lab || clickedExtraBuilding.type == Building.Type.Marketplace) {
                                    Tooltip_UI_Warning.ShowWarning("Building does not have outputs!", 1.5f);
                                    SetEditorMouseMode(EditorMouseMode.NewRoute_From);
                                    return;
                                }
                                break;
                        }
                        SetEditorMouseMode(EditorMouseMode.NewRoute_To, new object[] { obj1, obj2 });
                    };
                });
                break;
            case EditorMouseMode.NewRoute_To:
                Editor_TopMessage.Show("Click to select 'To' building");
                // obj must be the two-item array from the From step; the To click is not checked
                // here and goes straight to AddNewRoute.
                object[] newRouteObjFrom = (object[])obj;
                AddOnLateUpdate(() => {
                    OnEditor_BuildingClick = (obj1, obj2) => {
                        Scenario_Info.sRoutes.AddNewRoute(newRouteObjFrom, new object[] { obj1, obj2 });
                        SetEditorMouseMode(EditorMouseMode.None);
                        Editor_Routes.Show();
                    };
                });
                break;
        }
    }

    /// <summary>
    /// Returns true only when a handler was waiting and consumed the click. The handler is cleared
    /// before it runs, so it can arm the next step.
    /// </summary>
    public static bool TryOnEditor_BuildingClick(object obj1, object obj2) {
        if(OnEditor_BuildingClick != null) {
            Editor_BuildingClick copyOnEditor_BuildingClick = OnEditor_BuildingClick;
            OnEditor_BuildingClick = null;
            copyOnEditor_BuildingClick(obj1, obj2);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Appends with +=, so several delegates queued in one frame all run at the next LateUpdate.
    /// </summary>
    public static void AddOnLateUpdate(MyUtils.DelVoid del) {
        OnLateUpdate += del;
    }

    /// <summary>
    /// Modes that place nothing (None, Demolish and the route drags) fall to the default and map to
    /// Road; SetBuildMode depends on this to compute a cost for every mode.
    /// </summary>
    public static Building.Type BuildModeToBuildingType(BuildMode buildMode) {
        switch (buildMode) {
            default:
            case BuildMode.Road:
            case BuildMode.Road_2:
                return Building.Type.Road;
            case BuildMode.Storage:
                return Building.Type.Storage;
            case BuildMode.Marketplace:
                return Building.Type.Marketplace;
            case BuildMode.House:
                return Building.Type.House;
            case BuildMode.Crafter:
                return Building.Type.Crafter;
            case BuildMode.Construction:
                return Building.Type.Construction;
            case BuildMode.Lab:
                return Building.Type.Lab;
            case BuildMode.WasteDisposal:
                return Building.Type.WasteDisposal;
        }
    }

    /// <summary>
    /// Sets the layout only; the ghost keeps its current look until the next SetBuildMode or
    /// ChangeRotation.
    /// </summary>
    public static void SetRotation(Building.Layout newLayout) {
        buildLayout = newLayout;
    }

    static void ChangeRotation() {
        if (isInEditorMode) return;
        if (!CanBuildModeRotate()) {
            return;
        }
        Building.Layout[] layouts = new Building.Layout[] { Building.Layout.Down, Building.Layout.Left, Building.Layout.Up, Building.Layout.Right };
        // Steps Down, Left, Up, Right and back to Down. Example: Right is index 3, and (3+1)%4 = 0
        // gives Down. A layout not in the array gives IndexOf -1, which moves to index 0.
        buildLayout = layouts[(System.Array.IndexOf(layouts, buildLayout) + 1) % layouts.Length];
        ShowBuildingGhost();
    }

    static void ShowBuildingGhost() {
        Building_Ghost.Show(activeBuildMode, buildLayout, buildModeRecipe);
    }

    public static bool IsBuildModeIdle() {
        return activeBuildMode == BuildMode.None;
    }

    /// <summary>
    /// Overloads fill in a null recipe and the Worker house type when the caller does not supply
    /// them.
    /// </summary>
    public static void SetBuildMode(BuildMode buildMode) {
        SetBuildMode(buildMode, null, Building_House.Type.Worker);
    }

    public static void SetBuildMode(BuildMode buildMode, Crafting.Recipe recipe) {
        SetBuildMode(buildMode, recipe, Building_House.Type.Worker);
    }

    public static void SetBuildMode(BuildMode buildMode, Building_House.Type houseType) {
        SetBuildMode(buildMode, null, houseType);
    }

    /// <summary>
    /// Shows the build area and ghost again for the current mode without reinstalling click
    /// handlers or touching the cost UI.
    /// </summary>
    static void RefreshBuildMode() {
        if(activeBuildMode != BuildMode.None) {
            MapManager.ShowBuildArea(activeBuildMode, buildModeRecipe);
            ShowBuildingGhost();
        }
    }

    /// <summary>
    /// Returns the current mode, recipe and house type together so a caller can restore or compare
    /// the whole build state.
    /// </summary>
    public static void GetActiveBuildMode(out BuildMode buildMode, out Crafting.Recipe buildModeRecipe, out Building_House.Type buildHouseType) {
        buildMode = activeBuildMode;
        buildModeRecipe = GameHandler.buildModeRecipe;
        buildHouseType = GameHandler.buildHouseType;
    }

    /// <summary>
    /// Rotation applies only to modes that place a whole building; road, demolish and route modes
    /// keep their layout fixed.
    /// </summary>
    static bool CanBuildModeRotate() {
        switch(activeBuildMode) {
            default:
                return false;
            case BuildMode.Storage:
            case BuildMode.Marketplace:
            case BuildMode.House:
            case BuildMode.Crafter:
            case BuildMode.Construction:
            case BuildMode.Lab:
            case BuildMode.WasteDisposal:
                return true;
        }
    }

    /// <summary>
    /// Ignored in the editor. Stores the mode, recipe and house type, shows or hides the build area
    /// and ghost, computes a default cost, and installs the click handler for the new mode. Every
    /// click handler ends by calling this method again, which arms a fresh one-shot handler for the
    /// next click.
    /// </summary>
    static void SetBuildMode(BuildMode buildMode, Crafting.Recipe buildModeRecipe, Building_House.Type houseType) {
        if (isInEditorMode) return;
        activeBuildMode = buildMode;
        GameHandler.buildModeRecipe = buildModeRecipe;
        buildHouseType = houseType;
        if (activeBuildMode == BuildMode.None) {
            MapManager.HideBuildArea();
            Building_Ghost.Hide();
        } else {
            MapManager.ShowBuildArea(buildMode, buildModeRecipe);
            ShowBuildingGhost();
        }
        // Computed for every mode through BuildModeToBuildingType; some cases below replace it
        // with a mode-specific cost.
        Structs.Cost cost = Building.GetBuildCost(BuildModeToBuildingType(buildMode), buildModeRecipe, houseType);
        Tooltip_UI.GetTransformParent().Find("Tooltip_UI_DragRoute").GetComponent<Tooltip_UI>().HideTip_Instance();
        switch (activeBuildMode) {
            // Leaving build mode clears route and road previews, cost displays and both click
            // handlers, and selects the mouse button in the sidebar.
            case BuildMode.None:
                Tooltip_CostBuilding.HideTip();
                GameState.HideRouteVisuals();
                GameState.HideRouteGhost();
                GameState.StopRoadGhost();
                CostBar.Hide();
                UIButtonsLeft.SelectMouse();
                OnWorldClick = null;
                OnWorldClickPositionInfo = null;
                break;
            // First route click: the clicked building must accept a manual output. Its global tile
            // is saved in buildPos for the second stage. A building without output restarts this
            // stage with a warning; an off-map click only warns.
            case BuildMode.NewRouteDrag:
                GameState.PrintRouteVisuals();
                GameState.HideRouteGhost();
                Tooltip_UI.GetTransformParent().Find("Tooltip_UI_DragRoute").GetComponent<Tooltip_UI>().ShowTip_Instance("Select 'From' building");
                cost = Scenario_Info.costs.workerRoute.buildCost;
                Tooltip_CostBuilding.ShowTip(cost);
                CostBar.Show(cost);
                OnWorldClickPositionInfo = (hasPositionInfo, positionInfo) => {
                    if (hasPositionInfo) {
                        Building building = MapManager.GetBuildingAtGlobal(positionInfo.globalX, positionInfo.globalY);
                        if (building != null && building.CanHaveManualOutput()) {
                            buildPos = new Pathfinding.Pos(positionInfo.globalX, positionInfo.globalY);
                            SetBuildMode(BuildMode.NewRouteDrag_2);
                        } else {
                            SetBuildMode(BuildMode.NewRouteDrag);
                            Tooltip_UI_Warning.ShowWarning("'From' building needs to have Output", 1.5f);
                        }
                    } else {
                        Tooltip_UI_Warning.ShowWarning("Cannot build here!", 1.5f);
                    }
                };
                break;
            case BuildMode.NewRouteDrag_2:
                 // Second route click. The From building is read from buildPos once, when this
                 // stage starts, and the handler captures it. The worker-route cost must be
                 // affordable; the message for failing that check is "Not enough workers!".
                 cost = Scenario_Info.costs.workerRoute.buildCost;
                Tooltip_CostBuilding.ShowTip(cost);
                CostBar.Show(cost);
                Tooltip_UI.GetTransformParent().Find("Tooltip_UI_DragRoute").GetComponent<Tooltip_UI>().ShowTip_Instance("Select 'To' building");
                Building from = MapManager.GetBuildingAtGlobal(buildPos.x, buildPos.y);
                GameState.PrintRouteGhost(from);
                OnWorldClickPositionInfo = (hasPositionInfo, positionInfo) => {
                    if (hasPositionInfo) {
                        if (GameState.CanAffordCost(cost)) {
                            Building buildingTo = MapManager.GetBuildingAt(positionInfo.localX, positionInfo.localY, positionInfo.islandId);
                            // The To building must accept manual input and differ from From; any
                            // other click stays in this stage.
                            if (buildingTo != null && buildingTo.CanHaveManualInput() && buildingTo != from) {
                                Building building = buildingTo;
                                if (from.islandId == building.islandId) {
                                    bool hasOutput;
                                    // Auto-fill goods decide the outcome: more than 5 opens the
                                    // route window with the first 5. Otherwise, with the assistant
                                    // off and more than one good, a confirm window opens; in the
                                    // remaining cases the route is built at once. Example: 3 goods
                                    // with the assistant off open the confirm window, and 1 good
                                    // builds directly.
                                    List<Goods> twoGoods = WorkerRoute.GetAutoFillGoods(from, building, out hasOutput);
                                    if (twoGoods != null && twoGoods.Count > 0) {
                                        if (Assistant.IsEnabled() && !Assistant.CanSetupRoute(from, building, twoGoods, out string reason)) {
                                            Tooltip_UI_Warning.ShowWarning(reason, 1.5f);
                                            SetBuildMode(BuildMode.NewRouteDrag);
                                        } else {
                                            if (twoGoods.Count > 5) {
                                                Tooltip_UI_Warning.ShowWarning("Too many goods for auto fill, opening New Route Window", 2.5f);
                                                List<Goods> twoGoods_5 = new List<Goods>();
                                                for (int i = 0; i < 5; i++) {
                                                    twoGoods_5.Add(twoGoods[i]);
                                                }
                                                Window_NewRoute.Show(from, building, twoGoods_5);
                                                SetBuildMode(BuildMode.None);
                                            } else {
                                                if (!Assistant.IsEnabled() && twoGoods.Count > 1) {
                                                    Window_NewRouteConfirm.Show(from, building, twoGoods);
                                                } else {
                                                    new WorkerRoute(from, building, twoGoods, WorkerRoute.Type.Normal, true, true, WorkerRoute.Tier.Worker);
                                                }
                                                // Stays in the first route stage so the player can
                                                // drag another route straight away.
                                                SetBuildMode(BuildMode.NewRouteDrag);
                                            }
                                        }
                                    } else if (hasOutput) {
                                        Tooltip_UI_Warning.ShowWarning("No goods auto fill possible, opening New Route Window", 2.5f);
                                        Window_NewRoute.Show(from, building, null);
                                        SetBuildMode(BuildMode.None);
                                    } else {
                                        if (buildingTo is Building_Lab && ((Building_Lab)buildingTo).IsIdle()) {
                                            Tooltip_UI_Warning.ShowWarning("Choose Lab Research before setting routes", 2.5f);
                                        } else {
                                            Tooltip_UI_Warning.ShowWarning("'From' outputs don't match 'To' inputs", 2.5f);
                                        }
                                        SetBuildMode(BuildMode.None);
                                    }
                                } else {
                                    // Cross-island routes are refused, but the chosen From is
                                    // kept, so the player can pick another To.
                                    Tooltip_UI_Warning.ShowWarning("'From' and 'To' must be on the same Island, use a Ship to transport between Ports", 2.5f);
                                    SetBuildMode(BuildMode.NewRouteDrag_2);
                                }
                            } else { 
                                SetBuildMode(BuildMode.NewRouteDrag_2);
                                // Warnings appear only for a real building other than From that
                                // cannot take input; clicking From itself or an empty tile changes
                                // nothing visible.
                                if (buildingTo != null && !buildingTo.CanHaveManualInput() && buildingTo != from) {
                                    if(buildingTo is Building_Delivery) {
                                        Tooltip_UI_Warning.ShowWarning("Set up routes to Delivery Storage not directly to Delivery", 2.5f);
                                    } else {
                                        Tooltip_UI_Warning.ShowWarning("'To' building needs to have Input", 2f);
                                    }
                                }
                            }
                        } else {
                            SetBuildMode(BuildMode.NewRouteDrag_2);
                            Tooltip_UI_Warning.ShowWarning("Not enough workers!", 1.5f);
                        }
                    } else {
                        Tooltip_UI_Warning.ShowWarning("Cannot build here!", 1.5f);
                    }
                };
                break;
            // Demolishes at the clicked island-local tile and then re-enters Demolish so the
            // player can keep clicking.
            case BuildMode.Demolish:
                Tooltip_CostBuilding.HideTip();
                CostBar.Hide();
                OnWorldClickPositionInfo = (hasPositionInfo, positionInfo) => {
                    if (hasPositionInfo) {
                        Building.Demolish(positionInfo.localX, positionInfo.localY, positionInfo.islandId);
                    } else {
                        Tooltip_UI_Warning.ShowWarning("Cannot build here!", 1.5f);
                    }
                    SetBuildMode(activeBuildMode);
                };
                break;
            // First road click: the tile must be buildable, and its global position is saved as
            // the start for Road_2.
            case BuildMode.Road:
                Tooltip_CostBuilding.HideTip();
                CostBar.Show(cost);
                GameState.StopRoadGhost();
                OnWorldClickPositionInfo = (hasPositionInfo, positionInfo) => {
                    if (hasPositionInfo) {
                        if (MapManager.CanBuildAt(positionInfo.localX, positionInfo.localY, positionInfo.islandId)) {
                            buildPos = new Pathfinding.Pos(positionInfo.globalX, positionInfo.globalY);
                            SetBuildMode(BuildMode.Road_2);
                        } else {
                            Tooltip_UI_Warning.ShowWarning("Cannot build road here!", 1.5f);
                            SetBuildMode(BuildMode.Road);
                        }
                    } else {
                        Tooltip_UI_Warning.ShowWarning("Cannot build here!", 1.5f);
                        SetBuildMode(BuildMode.Road);
                    }
                };
                break;
            // Builds from the saved start to the clicked global tile and then returns to Road for
            // the next segment, whether or not the click hit the map.
            case BuildMode.Road_2:
                Tooltip_CostBuilding.HideTip();
                CostBar.Show(cost);
                GameState.ShowRoadGhost();
                OnWorldClickPositionInfo = (hasPositionInfo, positionInfo) => {
                    if (hasPositionInfo) {
                        Building.Build_RoadGlobal(buildPos, new Pathfinding.Pos(positionInfo.globalX, positionInfo.globalY), false);
                    } else {
                        Tooltip_UI_Warning.ShowWarning("Cannot build here!", 1.5f);
                    }
                    SetBuildMode(BuildMode.Road);
                };
                break;
            // Placement modes share one pattern: on the map and affordable, build at the
            // island-local tile; otherwise warn. Then re-enter the same mode so the player can
            // place again.
            case BuildMode.Storage:
                Tooltip_CostBuilding.ShowTip(cost);
                CostBar.Show(cost);
                OnWorldClickPositionInfo = (hasPositionInfo, positionInfo) => {
                    if (hasPositionInfo) {
                        if (Building.CanAffordBuildCosts(cost)) {
                            int islandId = positionInfo.islandId;
                            // Storage is built with the current buildLayout.
                            Building.Build(Building.Type.Storage, positionInfo.localX, positionInfo.localY, buildLayout, true, null, false, false, Building_House.Type.Worker, islandId);
                        } else {
                            Tooltip_UI_Warning.ShowWarning(Building.GetAffordBuildCostsWarning(cost), 1.5f);
                        }
                    } else {
                        Tooltip_UI_Warning.ShowWarning("Cannot build here!", 1.5f);
                    }
                    // Re-entering through the one-argument overload resets the recipe to null and
                    // the house type to Worker, which this mode does not use.
                    SetBuildMode(activeBuildMode);
                };
                break;
            case BuildMode.Marketplace:
                Tooltip_CostBuilding.ShowTip(cost);
                CostBar.Show(cost);
                OnWorldClickPositionInfo = (hasPositionInfo, positionInfo) => {
                    if (hasPositionInfo) {
                        if (Building.CanAffordBuildCosts(cost)) {
                            int islandId = positionInfo.islandId;
                            Building.Build(Building.Type.Marketplace, positionInfo.localX, positionInfo.localY, buildLayout, true, null, false, false, Building_House.Type.Worker, islandId);
                        } else {
                            Tooltip_UI_Warning.ShowWarning(Building.GetAffordBuildCostsWarning(cost), 1.5f);
                        }
                    } else {
                        Tooltip_UI_Warning.ShowWarning("Cannot build here!", 1.5f);
                    }
                    SetBuildMode(activeBuildMode);
                };
                break;
            case BuildMode.House:
                // The chosen house type is copied into a local so both the click handler and the
                // re-entry keep it, instead of the Worker default of the short overload.
                Building_House.Type houseType_ = houseType;
                cost = Building.GetBuildCost(BuildModeToBuildingType(buildMode), null, houseType_);
                Tooltip_CostBuilding.ShowTip(cost);
                CostBar.Show(cost);
                OnWorldClickPositionInfo = (hasPositionInfo, positionInfo) => {
                    if (hasPositionInfo) {
                        if (Building.CanAffordBuildCosts(cost)) {
                            Building_House.Type houseTypeToBuild = houseType_;
                            int islandId = positionInfo.islandId;
                            Building.Build(Building.Type.House, positionInfo.localX, positionInfo.localY, buildLayout, true, null, false, false, houseTypeToBuild, islandId);
                        } else {
                            Tooltip_UI_Warning.ShowWarning(Building.GetAffordBuildCostsWarning(cost), 1.5f);
                        }
                    } else {
                        Tooltip_UI_Warning.ShowWarning("Cannot build here!", 1.5f);
                    }
                    SetBuildMode(activeBuildMode, houseType_);
                };
                break;
            case BuildMode.Crafter:
                cost = Building.GetBuildCost(BuildModeToBuildingType(buildMode), buildModeRecipe, Building_House.Type.Worker);
                Tooltip_CostBuilding.ShowTip(cost);
                CostBar.Show(cost);
                // Harvesters get the cost tooltip again, offset 35 units up.
                if(buildModeRecipe.IsHarvester()) {
                    Vector3 tooltipOffset = new Vector3(0, 35);
                    Tooltip_CostBuilding.ShowTip(cost, null, null, tooltipOffset);
                }
                OnWorldClickPositionInfo = (hasPositionInfo, positionInfo) => {
                    if (hasPositionInfo) {
                        // For a harvester, the footprint at the chosen layout needs fertility
                        // above zero, and this is checked before cost. The handler reads
                        // buildModeRecipe when the click happens, and re-entry passes the same
                        // recipe on.
                        if(buildModeRecipe.IsHarvester() && Building_Crafter.GetFertilityAt(positionInfo.localX, positionInfo.localY, buildModeRecipe.fertilityType, buildLayout, positionInfo.islandId) <= 0) {
                            Tooltip_UI_Warning.ShowWarning("No fertility here!", 1.5f);
                        } else {
                            if (Building.CanAffordBuildCosts(cost)) {
                                Crafting.Recipe recipe = buildModeRecipe;
                                Building.Build(Building.Type.Crafter, positionInfo.localX, positionInfo.localY, buildLayout, true, recipe, false, false, Building_House.Type.Worker, positionInfo.islandId);
                            } else {
                                Tooltip_UI_Warning.ShowWarning(Building.GetAffordBuildCostsWarning(cost), 1.5f);
                            }
                        }
                    } else {
                        Tooltip_UI_Warning.ShowWarning("Cannot build here!", 1.5f);
                    }
                    SetBuildMode(activeBuildMode, buildModeRecipe);
                };
                break;
            case BuildMode.Lab:
                Tooltip_CostBuilding.ShowTip(cost);
                CostBar.Show(cost);
                OnWorldClickPositionInfo = (hasPositionInfo, positionInfo) => {
                    if (hasPositionInfo) {
                        if (Building.CanAffordBuildCosts(cost)) {
                            int islandId = positionInfo.islandId;
                            // buildMode is the captured parameter, so the type built is the one
                            // this handler was installed for.
                            Building.Build(BuildModeToBuildingType(buildMode), positionInfo.localX, positionInfo.localY, buildLayout, true, null, false, false, Building_House.Type.Worker, islandId);
                        } else {
                            Tooltip_UI_Warning.ShowWarning(Building.GetAffordBuildCostsWarning(cost), 1.5f);
                        }
                    } else {
                        Tooltip_UI_Warning.ShowWarning("Cannot build here!", 1.5f);
                    }
                    SetBuildMode(activeBuildMode);
                };
                break;
            case BuildMode.WasteDisposal:
                Tooltip_CostBuilding.ShowTip(cost);
                CostBar.Show(cost);
                OnWorldClickPositionInfo = (hasPositionInfo, positionInfo) => {
                    if (hasPositionInfo) {
                        if (Building.CanAffordBuildCosts(cost)) {
                            int islandId = positionInfo.islandId;
                            Building.Build(BuildModeToBuildingType(buildMode), positionInfo.localX, positionInfo.localY, buildLayout, true, null, false, false, Building_House.Type.Worker, islandId);
                        } else {
                            Tooltip_UI_Warning.ShowWarning(Building.GetAffordBuildCostsWarning(cost), 1.5f);
                        }
                    } else {
                        Tooltip_UI_Warning.ShowWarning("Cannot build here!", 1.5f);
                    }
                    SetBuildMode(activeBuildMode);
                };
                break;
        }
        // Broadcast only after the new handler and UI are in place, so listeners see the final
        // build state.
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.BuildMode_Changed);
        UIButtonsLeft.RefreshActiveButtons();
    }

    /// <summary>
    /// Returns true when testVersion appears at or after compareVersion in versionList, meaning the
    /// same version or a later one. An unknown compareVersion starts at index 0, and an unknown
    /// testVersion returns false. Example: ("1.02","1.00") is true, and ("0.12","1.00") is false.
    /// </summary>
    public static bool IsSavePrevious(string testVersion, string compareVersion) {
        int compareVersionIndex = System.Array.IndexOf(versionList, compareVersion);
        if(compareVersionIndex == -1) {
            compareVersionIndex = 0;
        }
        for(int i = compareVersionIndex; i < versionList.Length; i++) {
            if (testVersion == versionList[i]) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Achievement calls depend on the exact goods names. Every call also checks the first-crafted
    /// list, so the Crafted_FirstTime scenario event fires only once per goods type for each run or
    /// save.
    /// </summary>
    public static void CraftedGoods(GoodsType goodsType) {
        switch (goodsType.Name) {
            case "dScienceEquipment":
                Steamworks_Stats.TryAchievement("craftScienceEquipment");
                break;
            case "uRoyalewithCheese_vza35ht7":
                Steamworks_Stats.TryAchievement("craftRoyaleWithCheese");
                break;
            case "dRobot":
                Steamworks_Stats.TryAchievement("craftRobot");
                break;
            case "uMicrochip_3lhg3anl":
                Steamworks_Stats.TryAchievement("craftMicrochip");
                break;
            case "uMeat_oottq6cl":
                Steamworks_Stats.TryAchievement("craftMeat");
                break;
            case "dLuxuryMeal":
                Steamworks_Stats.TryAchievement("craftLuxuryMeal");
                break;
        }
        if (goodsCraftedFirstTime.IndexOf(goodsType) == -1) {//Not crafted yet
            goodsCraftedFirstTime.Add(goodsType);
            Scenario_Event.Trigger(Scenario_Event.TriggerType.Crafted_FirstTime, goodsType);
        }
    }

    /// <summary>
    /// Output is the version, then the first-crafted goods list, separated by #GAMEHANDLER#; goods
    /// inside the list are separated by #GOODSCRAFTED#.
    /// </summary>
    public static string Save() {
        string[] save = new string[] { version, MyUtils.Save_List(goodsCraftedFirstTime, GoodsType.Save_Static, "#GOODSCRAFTED#") };
        return string.Join("#GAMEHANDLER#", save);
    }
    /// <summary>
    /// Reads only the version field. The goods list is restored later by LoadAfterScenario, once
    /// goods types from the scenario can be resolved.
    /// </summary>
    public static void Load(string save) {
        string[] saveSplit = save.Split(new[] { "#GAMEHANDLER#" }, StringSplitOptions.None);
        versionLoaded = saveSplit[0];
    }
    public static void LoadAfterScenario(string save) {
        string[] saveSplit = save.Split(new[] { "#GAMEHANDLER#" }, StringSplitOptions.None);
        MyUtils.StringArrPushIfIndex(1, ref saveSplit);
        goodsCraftedFirstTime = MyUtils.Load_List(saveSplit[1], GoodsType.Load, "#GOODSCRAFTED#");
    }
    /// <summary>
    /// Returns the first field without changing any state; a string with no separator comes back
    /// whole.
    /// </summary>
    public static string GetLoadVersion(string save) {
        string[] saveSplit = save.Split(new[] { "#GAMEHANDLER#" }, StringSplitOptions.None);
        return saveSplit[0];
    }
}

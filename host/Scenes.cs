/*
 * Builds each of the three scenes in code when its name is loaded. Register maps a name to a
 * builder, and a builder creates a camera, root objects and canvases, hanging each UI component on
 * its own child object through Add. Fill sets each unset public Transform, Sprite or Font field
 * through reflection, so it runs on a component before that component's Awake reads those fields.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

// The scene builders. Awake runs once a builder returns, in the order the components were added:
// SpriteHolder and UIButtonsLeft before GameHandler, whose Awake reads the sprites and calls
// UIButtonsLeft.Init; TopLeftBar and EditorCanvasHider after it, as GameHandler.Awake resets the
// listeners and sets the editor mode.
public static class Scenes {

    /// <summary>
    /// These are the names SceneManager.LoadScene takes; Host.Boot loads "MainMenu".
    /// </summary>
    public static void Register() {
        SceneManager.RegisterScene("MainMenu", BuildMainMenu);
        SceneManager.RegisterScene("LoadingScreen", BuildLoadingScreen);
        SceneManager.RegisterScene("GameScene", BuildGameScene);
    }

    static void BuildMainMenu() {
        NewCamera();
        new GameObject("CheckVideoReset").AddComponent<CheckVideoReset>();
        new GameObject("Dont_Destroy_Creator").AddComponent<Dont_Destroy_Creator>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        Fill(new GameObject("SpriteHolder").AddComponent<SpriteHolder>());
        // The main menu canvas holds MainMenu itself, so Fill treats its prefab fields as UI ones.
        Transform canvas = NewCanvas(null, "Canvas");
        Fill(canvas.gameObject.AddComponent<MainMenu>());
        canvas.gameObject.AddComponent<UIScaler>();
        Add<Question_Dialog>(canvas);
        Add<EndlessLoopWidget>(canvas);
        Add<EndlessNewsletter>(canvas);
        Add<Window_Options>(canvas);
    }

    static void BuildLoadingScreen() {
        NewCamera();
        new GameObject("Loader").AddComponent<Loader>();
    }

    static void BuildGameScene() {
        NewCamera();
        new GameObject("Dont_Destroy_Creator").AddComponent<Dont_Destroy_Creator>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        Fill(new GameObject("SpriteHolder").AddComponent<SpriteHolder>());
        new GameObject("LevelEditorHandler").AddComponent<LevelEditorHandler>();
        GameObject gameHandler = new GameObject("GameHandler");
        // UI hangs under GameHandler, so the canvases are reached by path as
        // "GameHandler/UI/Canvas" and "GameHandler/UI/EditorCanvas".
        Transform ui = new GameObject("UI").transform;
        ui.SetParent(gameHandler.transform, false);
        Transform canvas = NewCanvas(ui, "Canvas");
        canvas.gameObject.AddComponent<UICanvas>();
        canvas.gameObject.AddComponent<Window_Handler>();
        canvas.gameObject.AddComponent<UIScaler>();
        Add<Tooltip_UI>(canvas);
        // The second Tooltip_UI gets its own name; under the default type name Host.Find would
        // only ever reach the first.
        Add<Tooltip_UI>(canvas, "Tooltip_UI_DragRoute");
        Add<Tooltip_UI_Warning>(canvas);
        Add<Tooltip_Cost>(canvas);
        Add<Tooltip_BuildCost>(canvas);
        Add<Tooltip_CostBuilding>(canvas);
        Add<Tooltip_RecipeCost>(canvas);
        Add<Tooltip_Worker>(canvas);
        // Its object is named "Buttons_Left", not after the class, so paths must use that name.
        Fill(Add<UIButtonsLeft>(canvas, "Buttons_Left"));
        Add<UIButtonsRight>(canvas, "Buttons_Right");
        Fill(gameHandler.AddComponent<GameHandler>());
        Add<TopLeftBar>(canvas);
        Add<TopBar>(canvas);
        Add<CostBar>(canvas);
        Add<LeftCostBar>(canvas.Find("LeftBar"));
        Add<Question_Dialog>(canvas);
        Add<MaintenanceDebug>(canvas);
        Fill(Add<Window_AvailableContracts>(canvas));
        Fill(Add<Window_RouteList>(canvas));
        Fill(Add<Window_Charts>(canvas));
        Add<Window_Info>(canvas);
        Fill(Add<Window_BlueprintMaker>(canvas));
        Fill(Add<Window_PickResearch>(canvas));
        Fill(Add<Window_Main>(canvas));
        Fill(Add<Window_NewRoute>(canvas));
        Add<Window_NewRouteAirshipStorage>(canvas);
        canvas.gameObject.AddComponent<EditorCanvasHider>();
        // A second full-screen canvas beside Canvas; the editor panels go on it, and the remaining
        // windows go back on Canvas.
        Transform editorCanvas = NewCanvas(ui, "EditorCanvas");
        Add<UIEditorButtons>(editorCanvas);
        Add<Editor_TopMessage>(editorCanvas);
        Fill(Add<Editor_ScenarioMap>(editorCanvas));
        Fill(Add<Editor_Routes>(editorCanvas));
        Fill(Add<Editor_BuildingGoods>(editorCanvas));
        Fill(Add<Editor_ConstructionGoods>(editorCanvas));
        Add<Editor_EditMap>(editorCanvas);
        Fill(Add<Misc_PickOption>(editorCanvas));
        Add<Window_Options>(canvas);
        Add<Window_Menu>(canvas);
        Fill(Add<Window_MouseBuildMenu>(canvas));
        Add<Window_Objectives>(canvas);
        Add<Window_Popup>(canvas);
        Add<Window_SupplyDrop>(canvas);
        Add<Window_YouWin>(canvas);
        new GameObject("Building_Ghost").AddComponent<Building_Ghost>();
        new GameObject("Overlay_Building_Area_Manager").AddComponent<Overlay_Building_Area_Manager>();
        new GameObject("Loader_Callback").AddComponent<Loader_Callback>();
    }

    static void NewCamera() {
        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        // The scene camera's zoom: the island in view, within the game's 40..300.
        cameraObject.AddComponent<Camera>().orthographicSize = 150;
    }

    // A screen-space canvas: its centre at the screen's centre, in pixels.
    static Transform NewCanvas(Transform parent, string name) {
        // The object is created with a RectTransform, so the cast cannot fail, and the Canvas is
        // added alongside it.
        RectTransform canvas = (RectTransform)new GameObject(name, typeof(RectTransform), typeof(Canvas)).transform;
        canvas.SetParent(parent, false);
        // With a 1920x1080 screen the canvas sits at (960,540) with size 1920x1080.
        canvas.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
        canvas.sizeDelta = new Vector2(Screen.width, Screen.height);
        return canvas;
    }

    static T Add<T>(Transform parent, string name = null) where T : Component {
        // Without a name the object takes the component's type name, as in "Canvas/TopBar", and
        // every added object gets a RectTransform whatever the component.
        GameObject go = new GameObject(name ?? typeof(T).Name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    // What the inspector fills: prefab fields get blank prefabs (UI ones for UI owners and windows),
    // sprite and font fields blank assets, each named after its field.
    static void Fill(Component owner) {
        // Only public instance fields are seen; private or static fields stay unset.
        foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
            // A field already holding a Unity object is kept, so calling Fill twice adds nothing.
            if (f.GetValue(owner) as UnityEngine.Object != null) continue;
            UnityEngine.Object asset = null;
            if (f.FieldType == typeof(Transform)) {
                // A Transform field gets a UI prefab when its owner sits on a RectTransform, or
                // when its name starts with pfWindow or ends with _UI; a plain root owner's other
                // prefab fields get non-UI ones.
                bool ui = owner.transform is RectTransform || f.Name.StartsWith("pfWindow") || f.Name.EndsWith("_UI");
                asset = EngineLoop.NewPrefab(f.Name, ui).transform;
            } else if (f.FieldType == typeof(Sprite)) {
                // A new 2x2 texture with a centred pivot.
                asset = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
            } else if (f.FieldType == typeof(Font)) {
                asset = new Font();
            }
            if (asset == null) continue;
            // The field name becomes the asset name, which Host's show command prints after
            // sprite:.
            asset.name = f.Name;
            f.SetValue(owner, asset);
        }
    }
}

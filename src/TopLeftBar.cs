/*
 * Keeps a top-left HUD panel in step with the game. It shows the clock text and hand angles, the
 * available count for each of four worker kinds, and the construction storage counts for four
 * goods, and it dims entries that are still locked. Awake caches child references by fixed names,
 * adds tooltips and registers a listener. From then on Event_Callback sends each trigger to the
 * narrow update it affects, while UpdateAll refreshes every part at once. The static instance is
 * set in Awake, so static UpdateAll needs Awake to have run first.
 */
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

public class TopLeftBar : MonoBehaviour {

    /// <summary>
    /// Read by the static UpdateAll. Each Awake overwrites it, so only the most recently woken bar
    /// is refreshed through it.
    /// </summary>
    private static TopLeftBar instance;

    private Text clockTxt;
    private Text workersAvailableTxt;
    private Text researchersAvailableTxt;
    private Text engineersAvailableTxt;
    private Text expertsAvailableTxt;
    private Transform pointerMinute;
    private Transform pointerHour;

    /// <summary>
    /// Reused for every tick. Only z is ever written, so x and y stay at 0 and the hands turn flat
    /// in the UI plane.
    /// </summary>
    private Vector3 pointerMinuteEuler;
    private Vector3 pointerHourEuler;
    
    private void Awake() {
        instance = this;
        // Child names must match the hierarchy exactly. A missing child makes the chained
        // GetComponent call throw here, at startup, rather than later.
        clockTxt = transform.Find("ClockText").GetComponent<Text>();
        workersAvailableTxt = transform.Find("Workers").Find("Text").GetComponent<Text>();
        researchersAvailableTxt = transform.Find("Researchers").Find("Text").GetComponent<Text>();
        engineersAvailableTxt = transform.Find("Engineers").Find("Text").GetComponent<Text>();
        expertsAvailableTxt = transform.Find("Experts").Find("Text").GetComponent<Text>();
        pointerHour = transform.Find("ClockHour");
        pointerMinute = transform.Find("ClockMinute");
        pointerHourEuler = new Vector3(0, 0, 0);
        pointerMinuteEuler = new Vector3(0, 0, 0);

        // The tips are given methods rather than fixed strings, so the text can reflect current
        // counts instead of the counts at Awake time.
        Tooltip_UI.AddTip(transform.Find("Workers").Find("Button"), GetTooltipWorkers);
        Tooltip_UI.AddTip(transform.Find("Researchers").Find("Button"), GetTooltipResearchers);
        Tooltip_UI.AddTip(transform.Find("Engineers").Find("Button"), GetTooltipEngineers);
        Tooltip_UI.AddTip(transform.Find("Experts").Find("Button"), GetTooltipExperts);

        // The string names this listener. Without this registration nothing in this class updates
        // except through explicit UpdateAll calls.
        Event_Speaker.Add_Listener(Event_Callback, "TopLeftBar");   // Don't remove
    }

    public void Event_Callback(Event_Trigger trigger, object obj) {

        switch (trigger) {
            // Day changes, scenario setup and the first tick get a full refresh. Editor mode skips
            // it entirely.
            case Event_Trigger.New_Day_Late:
            case Event_Trigger.After_Setup_Scenario_Events:
            case Event_Trigger.First_Tick_Late:
                if (GameHandler.isInEditorMode) {
                    return;
                }
                UpdateAll();
                break;

            // Time ticks touch only the clock, keeping the most frequent event cheap.
            case Event_Trigger.Time_Tick:
                UpdateTime();
                break;
            // Spawns, deaths, use and building changes can all alter how many workers are free, so
            // each one recounts all four kinds.
            case Event_Trigger.Worker_Spawned:
            case Event_Trigger.Worker_Died:
            case Event_Trigger.Worker_Used:
            case Event_Trigger.Building_Upgraded:
            case Event_Trigger.Building_Sleep:
            case Event_Trigger.Building_WakeUp:
            case Event_Trigger.Something_Built:
                UpdateWorkers();
                break;
            case Event_Trigger.Construction_StorageChanged:
                UpdateConstruction();
                break;

            case Event_Trigger.ResearchCompleted:
            case Event_Trigger.Researchers_Available:
            case Event_Trigger.Engineers_Available:
            case Event_Trigger.Experts_Available:
                UpdateResearch();
                break;
            case Event_Trigger.Clock_Speed_Changed:
                UpdateClockSpeed();
                break;
        }
    }

    public static void UpdateAll() {
        instance.UpdateAll_Instance();
    }
    private void UpdateAll_Instance() {
        UpdateTime();
        UpdateWorkers();
        UpdateConstruction();
        UpdateResearch();
        UpdateClockSpeed();
    }
    private void UpdateTime() {
        clockTxt.text = Clock.GetDate();
        // The hour hand makes one full turn per 24 hours and includes the minute fraction. At 6:30
        // the angle is -(6/24 + 30/60/24)*360 = -97.5. The value is negative because a positive z
        // angle turns counterclockwise.
        pointerHourEuler.z = -(Clock.GetHour() / 24f + Clock.GetMinute() / 60f / 24f) * 360f;
        // The minute hand makes one turn per hour, so 15 minutes gives -90.
        pointerMinuteEuler.z = -(Clock.GetMinute() / 60f) * 360f;

        // The whole vector is assigned because localEulerAngles is a property that returns a copy,
        // and its z cannot be set on its own.
        pointerHour.localEulerAngles = pointerHourEuler;
        pointerMinute.localEulerAngles = pointerMinuteEuler;
    }
    private void UpdateWorkers() {
        Structs.WorkerTypesInt workersInt = GameState.GetWorkersAvailable();
        workersAvailableTxt.text = "" + workersInt.workerCount;
        researchersAvailableTxt.text = "" + workersInt.researcherCount;
        engineersAvailableTxt.text = "" + workersInt.engineerCount;
        expertsAvailableTxt.text = "" + workersInt.expertCount;
    }
    private void UpdateConstruction() {
        // Reads the first construction building only, so at least one must exist. The goods
        // children are looked up by name on every call.
        Building_Construction construction = Building_Construction.instanceList[0];
        transform.Find("Wood").Find("Text").GetComponent<Text>().text = "" + construction.GetStorageCount(GoodsType.constructionTypes[0]);
        transform.Find("IronIngot").Find("Text").GetComponent<Text>().text = "" + construction.GetStorageCount(GoodsType.constructionTypes[1]);
        transform.Find("BuildingModule").Find("Text").GetComponent<Text>().text = "" + construction.GetStorageCount(GoodsType.constructionTypes[2]);
        transform.Find("PowerTools").Find("Text").GetComponent<Text>().text = "" + construction.GetStorageCount(GoodsType.constructionTypes[3]);
    }
    private void UpdateResearch() {
        // A worker entry is fully opaque once its unlocking scenario event is complete, and at 0.3
        // alpha before that.
        researchersAvailableTxt.transform.parent.GetComponent<CanvasGroup>().alpha = Scenario_Event.IsEventComplete(Scenario_Info.sWorkers.researcherAvailableEvent.single) ? 1f : 0.3f;
        engineersAvailableTxt.transform.parent.GetComponent<CanvasGroup>().alpha = Scenario_Event.IsEventComplete(Scenario_Info.sWorkers.engineerAvailableEvent.single) ? 1f : 0.3f;
        expertsAvailableTxt.transform.parent.GetComponent<CanvasGroup>().alpha = Scenario_Event.IsEventComplete(Scenario_Info.sWorkers.expertAvailableEvent.single) ? 1f : 0.3f;

        // Wood (index 0) is never dimmed. Each other good is bright only if a recipe exists and
        // its event is complete. The && short-circuits, so a null recipe dims the entry without
        // reaching eventSingleSave.
        transform.Find("IronIngot").GetComponent<CanvasGroup>().alpha = (Crafting.GetRecipe(GoodsType.constructionTypes[1]) != null && Scenario_Event.IsEventComplete(Crafting.GetRecipe(GoodsType.constructionTypes[1]).eventSingleSave.single)) ? 1f : 0.3f;
        transform.Find("BuildingModule").GetComponent<CanvasGroup>().alpha = (Crafting.GetRecipe(GoodsType.constructionTypes[2]) != null && Scenario_Event.IsEventComplete(Crafting.GetRecipe(GoodsType.constructionTypes[2]).eventSingleSave.single)) ? 1f : 0.3f;
        transform.Find("PowerTools").GetComponent<CanvasGroup>().alpha = (Crafting.GetRecipe(GoodsType.constructionTypes[3]) != null && Scenario_Event.IsEventComplete(Crafting.GetRecipe(GoodsType.constructionTypes[3]).eventSingleSave.single)) ? 1f : 0.3f;
    }
    private void UpdateClockSpeed() {
        // The paused label is visible exactly while the clock reports paused.
        transform.Find("PausedText").gameObject.SetActive(Clock.IsPaused());
    }
    
    /// <summary>
    /// The tooltip pairs the free count with the total count, for example "Workers Available: 3;
    /// Total: 10".
    /// </summary>
    private string GetTooltipWorkers() {
        return "Workers Available: " + GameState.GetWorkersAvailable().workerCount + "; Total: " + GameState.GetWorkerCount().workerCount;
    }
    private string GetTooltipResearchers() {
        return "Researchers Available: " + GameState.GetWorkersAvailable().researcherCount + "; Total: " + GameState.GetWorkerCount().researcherCount;
    }
    private string GetTooltipEngineers() {
        return "Engineers Available: " + GameState.GetWorkersAvailable().engineerCount + "; Total: " + GameState.GetWorkerCount().engineerCount;
    }
    private string GetTooltipExperts() {
        return "Experts Available: " + GameState.GetWorkersAvailable().expertCount + "; Total: " + GameState.GetWorkerCount().expertCount;
    }
}

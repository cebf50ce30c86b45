using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// The level editor's panel for the island under the camera.
/// </summary>
public class Editor_EditMap : MonoBehaviour {

    private static Editor_EditMap instance;

    private void Awake() {
        instance = this;
        // Like UIEditorButtons, the panel belongs to the level editor and is hidden without it.
        if (!LevelEditorHandler.IsEnabled()) {
            gameObject.SetActive(false);
            return;
        }
        transform.Find("SaveSandboxBtn").GetComponent<Button_UI>().ClickFunc = () => {
            Scenario_Info.SaveMapSingleSandbox(MapManager.GetMap()[GameState.activeIslandId]);
        };
        Event_Speaker.Add_Listener(Event_Callback, "Editor_EditMap");
    }

    public void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
            case Event_Trigger.First_Tick_Late:
                Refresh();
                break;
        }
    }

    public static void Refresh() {
        int islandId = GameState.activeIslandId;
        MapManager.MapSingle.PortInfo portInfo = MapManager.GetPortInfo(islandId);
        instance.transform.Find("Text").GetComponent<Text>().text = "Island " + (islandId + 1) + ": " + MapManager.GetMapWidth(islandId) + "x" + MapManager.GetMapHeight(islandId)
            + ", Port " + portInfo.x + "," + portInfo.y + " " + portInfo.layout;
    }
}

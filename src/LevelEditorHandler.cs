using UnityEngine;

/// <summary>
/// The level editor's painter: a left click paints land or the picked fertility under a square
/// brush on the island under the mouse. UIEditorButtons picks what is painted.
/// </summary>
public class LevelEditorHandler : MonoBehaviour {

    /// <summary>
    /// Land_0 and Land_1 paint the land flag ("L" in the map file) off or on; Fertility paints the
    /// amount of the picked fertility type.
    /// </summary>
    public enum Mode {
        Land_0, Land_1, Fertility
    }

    public static LevelEditorHandler instance;

    /// <summary>
    /// Set in the inspector; the level editor's panels and the painter do nothing without it.
    /// </summary>
    public bool editorEnabled;

    private Mode mode;
    private GoodsType fertilityType;
    private int fertilityAmount;
    // The brush reaches this many tiles around the clicked one: 0 is 1x1, 2 is 5x5.
    private int brushSize;

    private void Awake() {
        instance = this;
    }

    public static bool IsEnabled() {
        return instance.editorEnabled;
    }

    public static void SetMode(Mode mode) {
        instance.mode = mode;
    }

    public static void SetFertilityType(GoodsType goodsType) {
        instance.fertilityType = goodsType;
        instance.mode = Mode.Fertility;
        RefreshFertility();
    }

    public static void SetFertilityAmount(int amount) {
        instance.fertilityAmount = amount;
    }

    public static void SetBrushSize(int size) {
        instance.brushSize = size;
    }

    /// <summary>
    /// Shows the picked type's fertility on every island. Nothing shows before a type is picked.
    /// </summary>
    public static void RefreshFertility() {
        if (instance.fertilityType != null) {
            Fertility_Visual_Manager.Show(instance.fertilityType);
        }
    }

    private void Update() {
        if (!editorEnabled || !Input.GetMouseButtonDown(0) || UICanvas.IsPointerOverGameObject()) {
            return;
        }
        Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        MapManager.PositionInfo positionInfo;
        if (!MapManager.TryGetPositionInfoGlobal(Mathf.RoundToInt(mouseWorldPos.x / 10f), Mathf.RoundToInt(mouseWorldPos.y / 10f), out positionInfo)) {
            return;
        }
        int islandId = positionInfo.islandId;
        // A type with no map yet gets an empty one on every island.
        if (mode == Mode.Fertility && !MapManager.HasFertility(islandId, fertilityType)) {
            MapManager.AddNewFertility(fertilityType);
        }
        for (int x = positionInfo.localX - brushSize; x <= positionInfo.localX + brushSize; x++) {
            for (int y = positionInfo.localY - brushSize; y <= positionInfo.localY + brushSize; y++) {
                if (x < 0 || y < 0 || x >= MapManager.GetMapWidth(islandId) || y >= MapManager.GetMapHeight(islandId)) continue;
                if (mode == Mode.Fertility) {
                    MapManager.GetFertilityMap(islandId, fertilityType)[x, y] = fertilityAmount;
                } else {
                    MapManager.GetLandMap(islandId)[x, y] = mode == Mode.Land_1;
                }
            }
        }
        if (mode == Mode.Fertility) {
            RefreshFertility();
        } else {
            // The edges follow the land, and the full refresh redraws ground, edges and overlays.
            MapManager.CalcEdges();
            GameState.RefreshMap_Full();
        }
    }
}

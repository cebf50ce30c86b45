using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The build area shown in build mode, one Overlay_Building_Area per island. An island's overlay
/// is made the first time it is shown. One root object in the game scene.
/// </summary>
public class Overlay_Building_Area_Manager : MonoBehaviour {

    private static Overlay_Building_Area_Manager instance;

    private List<Overlay_Building_Area> list = new List<Overlay_Building_Area>();

    private void Awake() {
        instance = this;
    }

    /// <summary>
    /// Buildable cells green, the island's other land red.
    /// </summary>
    public static void Show(int islandId, List<Pathfinding.Pos> buildableNodes, bool[,] landMap) {
        instance.GetArea(islandId).Show(buildableNodes, landMap, false);
    }

    /// <summary>
    /// Buildable cells clear, so the fertility overlay shows through them.
    /// </summary>
    public static void ShowOnlyRed(int islandId, List<Pathfinding.Pos> buildableNodes, bool[,] landMap) {
        instance.GetArea(islandId).Show(buildableNodes, landMap, true);
    }

    /// <summary>
    /// Hides every island's area.
    /// </summary>
    public static void Hide() {
        foreach (Overlay_Building_Area area in instance.list) { area.gameObject.SetActive(false); }
    }

    /// <summary>
    /// Drops the overlays after islands were added, moved or resized; the next Show makes them
    /// again at the new size.
    /// </summary>
    public static void Refresh() {
        foreach (Overlay_Building_Area area in instance.list) { Destroy(area.gameObject); }
        instance.list.Clear();
    }

    private Overlay_Building_Area GetArea(int islandId) {
        // The list index is the island index, as in Fertility_Visual_Manager.
        while (list.Count <= islandId) {
            MapManager.MapSingle island = MapManager.GetMap()[list.Count];
            GameObject go = new GameObject("Overlay_Building_Area_" + list.Count);
            go.transform.SetParent(transform, false);
            go.transform.position = new Vector3(10f * island.x, 10f * island.y);
            Overlay_Building_Area area = go.AddComponent<Overlay_Building_Area>();
            area.GetMapWidth = island.GetMapWidth;
            area.GetMapHeight = island.GetMapHeight;
            list.Add(area);
        }
        return list[islandId];
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One island's build area for Overlay_Building_Area_Manager. Each cell is clear, green
/// (buildable) or red (land that is taken). Cells without the landMap flag are not land
/// (MapSingle.HasLand) and stay clear.
/// </summary>
public class Overlay_Building_Area : Overlay_Base {

    private const int Clear = 0, Green = 1, Red = 2;

    private int[,] cells;

    public override void ReInit() {
        Start();
    }

    protected override void Start() {
        // The tileset is 96x32: clear, green and red, 32 pixels each.
        UVTextureSize = new Vector2(96, 32);
        UVList = new UVVectors[3];
        for (int i = 0; i < UVList.Length; i++) {
            UVList[i] = new UVVectors(
                new Vector2(i * 32, 32),
                new Vector2(i * 32, 0),
                new Vector2((i + 1) * 32, 0),
                new Vector2((i + 1) * 32, 32));
        }

        base.Start();

        SetMaterial(Resource_Loader.Load("Materials/TileSet/BuildingArea_Tileset") as Material);
        // Over the ground (-5), under the buildings.
        GetComponent<MeshRenderer>().sortingLayerName = "Background";
        GetComponent<MeshRenderer>().sortingOrder = -4;
        // Show ran before the mesh existed, so its cells are painted now.
        Paint();
    }

    public void Show(List<Pathfinding.Pos> buildableNodes, bool[,] landMap, bool onlyRed) {
        cells = new int[landMap.GetLength(0), landMap.GetLength(1)];
        for (int x = 0; x < cells.GetLength(0); x++)
            for (int y = 0; y < cells.GetLength(1); y++)
                cells[x, y] = landMap[x, y] ? Red : Clear;
        foreach (Pathfinding.Pos pos in buildableNodes) {
            cells[pos.x, pos.y] = onlyRed ? Clear : Green;
        }
        Paint();
        gameObject.SetActive(true);
    }

    private void Paint() {
        for (int x = 0; x < cells.GetLength(0); x++)
            for (int y = 0; y < cells.GetLength(1); y++)
                SetUV(x, y, cells[x, y]);
    }
}

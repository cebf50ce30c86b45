/*
 * Paints each cell of a map section's ground grid with one rectangle of a 500x500 tileset, using
 * SetUV and the width and height inherited from Overlay_Base. The land map, road map, island id
 * and size callbacks must be set before Start runs. Start builds the UV list, clears the grid, and
 * then draws land followed by roads. Refresh redraws both without rebuilding.
 */
using static Pathfinding;
using System.Collections.Generic;
using UnityEngine;

public class Tile_Ground : Overlay_Base {
    private int islandId;
    private bool[,] landMap;
    private bool[,] roadMap;

    public Tile_Ground() {}

    public void SetGetMapWidthHeight(GetInt getMapWidth, GetInt getMapHeight) {
        GetMapWidth = getMapWidth;
        GetMapHeight = getMapHeight;
    }

    public override void ReInit() {
        Start();
    }

    public void SetIslandId(int islandId) {
        this.islandId = islandId;
    }

    public void SetLandMap(bool[,] landMap) {
        this.landMap = landMap;
    }

    public void SetRoadMap(bool[,] roadMap) {
        this.roadMap = roadMap;
    }

    protected override void Start() {


        UVTextureSize = new Vector2(500, 500);

        List<UVVectors> list = new List<UVVectors>();

        int horizontalCount = 5;
        int VerticalCount = 5;
        int pixelGap = 6;
        int cellSize = 100;

        // Builds a 5x5 grid of 100-pixel cells, each inset 6 pixels on every side and indexed
        // i*5+j from the bottom row; entry 7 spans x 206 to 294 and y 106 to 194.
        for (int i = 0; i < VerticalCount; i++) {
            for (int j = 0; j < horizontalCount; j++) {
                list.Add(
                    new UVVectors(
                        new Vector2(cellSize * j + pixelGap, cellSize * i + cellSize - pixelGap),
                        new Vector2(cellSize * j + pixelGap, cellSize * i + pixelGap),
                        new Vector2(cellSize * j + cellSize - pixelGap, cellSize * i + pixelGap),
                        new Vector2(cellSize * j + cellSize - pixelGap, cellSize * i + cellSize - pixelGap)
                   )
                );
            }
        }

        UVList = list.ToArray();

        base.Start();

        SetMaterial((Material) Resource_Loader.Load("Materials/TileSet/BackgroundRoad_Tileset"));

        ClearAll();


        if (landMap != null) ShowLandMap();
        if (roadMap != null) ShowRoadMap();
    }

    public void Refresh() {
        if (landMap != null) ShowLandMap();
        if (roadMap != null) ShowRoadMap();
    }

    /// <summary>
    /// Material 1 is the same rectangle ShowLandMap uses for non-land cells.
    /// </summary>
    public void ClearAll() {
        for (int i=0;i<width;i++) {
            for (int j=0;j<height;j++) {
                SetUV(i,j,1);
            }
        }
    }

    public void SetList(List<Pos> list, int material) {
        foreach (var pos in list) {
            SetUV(pos.x, pos.y, material);
        }
    }

    private void ShowLandMap() {

        for (int i=0;i<GetMapWidth();i++) {
            for (int j=0;j<GetMapHeight();j++) {
                int z;

                if (landMap[i,j]) {
                    z = 0;
                } else {
                    z = 1;
                }

                SetUV(i,j, z);
            }
        }
    }

    /// <summary>
    /// Runs after ShowLandMap, so roads overwrite land. A road cell keeps its land rectangle unless
    /// a Building_Road stands there on this island. That road's roadSprite value picks entry 2 plus
    /// that value, so value 3 gives entry 5.
    /// </summary>
    private void ShowRoadMap() {
        for (int i=0;i<GetMapWidth();i++) {
            for (int j=0;j<GetMapHeight();j++) {
                if (roadMap[i,j]) {
                    Building building = MapManager.GetBuildingAt(i, j, islandId);
                    if (building == null || !(building is Building_Road)) continue;
    
                    Building_Road building_Road = (Building_Road)building;
                    int z = 2 + (int) building_Road.roadSprite;
                    SetUV(i,j,z);
                }
            }
        }
    }
}

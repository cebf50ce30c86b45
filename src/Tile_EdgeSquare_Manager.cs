/*
 * Creates one Tile_EdgeSquare object per map section, parented under GameHandler.instance at 10
 * times the section's x and y, and builds its edge mesh; Refresh destroys them and runs Init
 * again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Tile_EdgeSquare_Manager {
    public static List<Tile_EdgeSquare> tiles;

    public static void Init() {
        tiles = new List<Tile_EdgeSquare>();
        int mapSingleIdx = 0;

        foreach (var mapSingle in MapManager.GetMap()) {
            GameObject tile = new GameObject();
            tile.name = "Tile_EdgeLine_" + mapSingleIdx;
            tile.transform.parent = GameHandler.instance.transform;
            tile.transform.position = new Vector3(10*mapSingle.x, 10*mapSingle.y);
            Tile_EdgeSquare edgeSquare = tile.AddComponent<Tile_EdgeSquare>();
            edgeSquare.Init(mapSingle);
            tiles.Add(edgeSquare);
            mapSingleIdx++;
        }
    }

    public static void Refresh() {
        foreach (var tile in tiles) {
            // Destroy takes effect at the end of the frame, so old and new tiles briefly coexist.
            UnityEngine.Object.Destroy(tile.gameObject);
        }
        tiles.Clear();
        Init();
    }
}

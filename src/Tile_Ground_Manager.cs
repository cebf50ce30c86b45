/*
 * Creates one Tile_Ground per map section, parented under GameHandler.instance and placed at 10
 * times the section's x and y, and hands it that section's size callbacks, land and road maps and
 * island id. RefreshTiles repaints the existing tiles; Refresh destroys them and calls Init again,
 * so Init must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Tile_Ground_Manager {
    
    public static List<Tile_Ground> tileGrounds;

    public static void Init() {
        tileGrounds = new List<Tile_Ground>();
        int mapSingleIdx = 0;

        foreach (var mapSingle in MapManager.GetMap()) {

            GameObject tile = new GameObject();
            tile.name="Tile_Ground_"+mapSingleIdx;
            tile.transform.parent = GameHandler.instance.transform;
            tile.transform.position = new Vector3(10*mapSingle.x, 10*mapSingle.y);
            Tile_Ground tileGround = tile.AddComponent<Tile_Ground>();
            MapManager.MapSingle mapSingle2 = mapSingle;
            tileGrounds.Add(tileGround);

            tileGround.SetGetMapWidthHeight(mapSingle2.GetMapWidth, mapSingle2.GetMapHeight);

            tileGround.SetLandMap(mapSingle2.landMap);
            tileGround.SetRoadMap(mapSingle2.roadMap);
            tileGround.SetIslandId(mapSingle2.islandId);

            // Each iteration declares its own tileGround, so each callback touches only its own
            // renderer; sorting order -5 draws it above the edge quads at -6 in the same layer.
            tileGround.OnStartFunc = ()=>{
                tileGround.GetComponent<MeshRenderer>().sortingLayerName = "Background";
                tileGround.GetComponent<MeshRenderer>().sortingOrder = -5;
            };
            mapSingleIdx++;
        }
    }

    public static void RefreshTiles() {
     
        foreach (var tile in tileGrounds) {
            tile.Refresh();
        }
    }

    public static void Refresh() {
        foreach (var tile in tileGrounds) {
            UnityEngine.Object.Destroy(tile.gameObject);
        }
        tileGrounds.Clear();
        Init();
    }
}

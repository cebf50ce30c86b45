/*
 * Keeps one Fertility_Visual per map entry from MapManager.GetMap, each under GameHandler's
 * transform. The list index is used as the island id when fertility data is requested. Refresh
 * destroys the overlays and rebuilds them. Show fills every overlay only when the active island
 * has fertility for the goods type, and Hide hides them all.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

public static class Fertility_Visual_Manager {

    public static List<Fertility_Visual> list;

    public static void Init(){

        list = new List<Fertility_Visual>();

        int x = 0;
        foreach (MapManager.MapSingle m in MapManager.GetMap()) {

            GameObject go = new GameObject();
            go.name = "Fertility_Visual_" + x;
            go.transform.parent = GameHandler.instance.transform;
            // Each map coordinate is 10 units wide, so an entry at (2, 1) sits at (20, 10, 0).
            go.transform.position = new Vector3(10f * m.x, 10f * m.y);
            Fertility_Visual V = go.AddComponent<Fertility_Visual>();

            MapManager.MapSingle island = m;
            list.Add(V);
            V.SetGetMapWidthHeight(island.GetMapWidth, island.GetMapHeight);

            x++;
        }

    }

    public static void Refresh() {

        foreach (Fertility_Visual fertilityVisual in list) {
            UnityEngine.Object.Destroy(fertilityVisual.gameObject);
        }

        // Init would assign a new list in any case.
        list.Clear();

        Init();

    }

    public static void Show(GoodsType goodsType) {

        // The active island alone decides whether anything is shown, but once it passes, every
        // overlay is filled with its own island's map.
        if (MapManager.HasFertility(GameState.activeIslandId, goodsType)) {

            for (int x = 0; x < list.Count; x++) {

                // Uses list index x as the island id, which works because Init adds the overlays
                // in the order GetMap returns them.
                int[,] fertilityMap = MapManager.GetFertilityMap(x, goodsType);
                bool[,] landMap = MapManager.GetLandMap(x);

                list[x].Show(fertilityMap, landMap);

            }
        }

    }

    public static void Hide() {

        foreach (Fertility_Visual fertilityVisual in list) {
            fertilityVisual.Hide();
        }

    }

}

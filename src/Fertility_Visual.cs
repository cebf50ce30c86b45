/*
 * Draws a fertility overlay with one tile per map cell, taken from a 256x32 tileset that holds
 * five 32-pixel tiles. Fertility_Visual_Manager hands over the map width and height getters right
 * after adding the component, before Unity calls Start. Start builds the tile UVs, runs the base
 * setup, loads the material, sets every cell to tile 0 and hides the overlay. Show paints the
 * cells from a fertility map and a land map, then turns the renderer on.
 */
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

public class Fertility_Visual : Overlay_Base {

    public void SetGetMapWidthHeight(GetInt getMapWidth, GetInt getMapHeight) {
        GetMapWidth = getMapWidth;
        GetMapHeight = getMapHeight;
    }

    public override void ReInit() {
        Start();
    }

    protected override void Start() {
        // 256 / 32 leaves room for eight tiles, but only the first five are defined below.
        UVTextureSize = new Vector2(256, 32);
        List<UVVectors> list = new List<UVVectors>();
        // Corners are given in pixels as top-left, bottom-left, bottom-right, top-right. Tile 2,
        // for example, covers x 64..96 and y 0..32.
        list.Add(
            new UVVectors(
            new Vector2(0 * 32, 1 * 32), 
            new Vector2(0 * 32, 0 * 32),
            new Vector2(1 * 32, 0 * 32),
            new Vector2(1 * 32, 1 * 32)
        ));
        list.Add(
            new UVVectors(
            new Vector2(1 * 32, 1 * 32), 
            new Vector2(1 * 32, 0 * 32),
            new Vector2(2 * 32, 0 * 32),
            new Vector2(2 * 32, 1 * 32)
        ));
        list.Add(
            new UVVectors(
            new Vector2(2 * 32, 1 * 32), 
            new Vector2(2 * 32, 0 * 32),
            new Vector2(3 * 32, 0 * 32),
            new Vector2(3 * 32, 1 * 32)
        ));
        list.Add(
            new UVVectors(
            new Vector2(3 * 32, 1 * 32), 
            new Vector2(3 * 32, 0 * 32),
            new Vector2(4 * 32, 0 * 32),
            new Vector2(4 * 32, 1 * 32)
        ));
        list.Add(
            new UVVectors(
            new Vector2(4 * 32, 1 * 32), 
            new Vector2(4 * 32, 0 * 32),
            new Vector2(5 * 32, 0 * 32),
            new Vector2(5 * 32, 1 * 32)
        ));
        UVList = list.ToArray();

        // UVList and UVTextureSize are assigned before base.Start, so they are already set when it
        // runs.
        base.Start();

        SetMaterial(Resource_Loader.Load("Materials/TileSet/Fertility_Tileset") as Material);
        // Every cell starts on tile 0 and the overlay stays hidden until Show is called.
        ClearAll();
        Hide();

        if (LevelEditorHandler.IsEnabled()) LevelEditorHandler.RefreshFertility();
    }

    /// <summary>
    /// width and height here are the base class's fields, not the size of a map passed to Show.
    /// </summary>
    public void ClearAll() {
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
                SetUV(x, y, 0);
    }

    /// <summary>
    /// Water cells always get index 4. Other cells use their map value directly, so values must lie
    /// in 0..4, and landMap must be at least as large as map.
    /// </summary>
    public void Show(int[,] map, bool[,] landMap) {

        ClearAll();

        // The loops follow the size of the map passed in. A water cell (landMap false) gets tile
        // 4, and a land cell with value 2 gets tile 2.
        for (int x = 0; x < map.GetLength(0); x++)
            for (int y = 0; y < map.GetLength(1); y++)
                if (!landMap[x, y]) SetUV(x, y, 4);
                else SetUV(x, y, map[x, y]);

        // The renderer is only switched on when the object has one.
        if (GetComponent<Renderer>() != null)
            GetComponent<Renderer>().enabled = true;

    }

    public void Hide() {
        if (GetComponent<Renderer>() != null)
            GetComponent<Renderer>().enabled = false;
    }
	
}

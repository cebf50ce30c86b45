using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Floor of the inner-crafter view, one cell per recipe map slot, drawn with the prefab's material
/// from a 256x32 atlas of 32-pixel cells. Index 0 is a cell without a slot, 1 to 6 the slot types
/// InnerCrafter sets.
/// </summary>
public class Tile_InnerCrafter : Overlay_Base {

    public void SetGetMapWidthHeight(GetInt getMapWidth, GetInt getMapHeight) {
        GetMapWidth = getMapWidth;
        GetMapHeight = getMapHeight;
    }

    public void SetPos(int x, int y, int uvIndex) {
        SetUV(x, y, uvIndex);
    }

    /// <summary>
    /// Builds the floor at the size of the recipe that Show has just set.
    /// </summary>
    public override void ReInit() {
        UVTextureSize = new Vector2(256, 32);
        List<UVVectors> list = new List<UVVectors>();
        for (int i = 0; i < 7; i++) {
            list.Add(
                new UVVectors(
                new Vector2(i * 32, 32),
                new Vector2(i * 32, 0),
                new Vector2((i + 1) * 32, 0),
                new Vector2((i + 1) * 32, 32)
            ));
        }
        UVList = list.ToArray();

        base.Start();
    }

    /// <summary>
    /// The view is built by ReInit alone: Unity's Start comes after Show's ReInit in the frame
    /// the view is spawned, and would wipe the floor Show drew.
    /// </summary>
    protected override void Start() {
    }
}

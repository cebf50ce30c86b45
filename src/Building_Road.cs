/*
 * Road tiles on an island grid each choose one of fifteen connection shapes, based on which of
 * their four neighbours hold roads or are marked as input/output points, and map that shape to a
 * sprite. The constructor adds each road to a shared static list and to MapManager, so Init_Static
 * must run before any road is built. The list's order matters, because Demolish refuses to remove
 * the first four entries. Save writes x, y and islandId joined by "#ROAD#", and Load splits that
 * text and rebuilds the road through Building.Build.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using static Pathfinding;

public class Building_Road : Building
{
    /// <summary>
    /// Letters name the sides a road connects to: L is x-1, R is x+1, U is y+1 and D is y-1.
    /// </summary>
    public enum RoadSprite
    {
        LR,
        UD,
        LU,
        LD,
        RU,
        RD,
        LRU,
        LRD,
        LUD,
        RUD,
        LRUD,
        L, R, U, D
    }

    /// <summary>
    /// Roads are kept in creation order; Demolish depends on that order.
    /// </summary>
    public static List<Building_Road> instanceList;
    public RoadSprite roadSprite;

    public Building_Road(int x, int y, int islandId)
        : base(Type.Road, x, y, Layout.Down, islandId)
    {
        instanceList.Add(this);
        roadSprite = RoadSprite.LR;
        MapManager.AddRoad(x, y, islandId);
        // Passing false recomputes only this tile's shape; this call leaves the neighbouring
        // tiles' sprites as they were.
        RefreshSprite(false);

    }
    public static void Init_Static()
    {
        instanceList = new List<Building_Road>();
    }
    public static void RefreshAllSprites()
    {
        foreach (Building_Road road in instanceList)
            road.RefreshSprite(false);
    }

    /// <summary>
    /// Neighbours are refreshed with false, so the update spreads only one tile out and cannot
    /// recurse back. The casts assume every tile where HasRoadAt is true holds a Building_Road.
    /// </summary>
    public void RefreshSprite(bool refreshNeighbours)
    {
        bool l, r, u, d;
        d = u = r = l = false;

        if (MapManager.HasRoadAt(x - 1, y, islandId))
            l = true;
        if (MapManager.HasRoadAt(x + 1, y, islandId))
            r = true;
        if (MapManager.HasRoadAt(x, y + 1, islandId))
            u = true;
        if (MapManager.HasRoadAt(x, y - 1, islandId))
            d = true;

        // Neighbours are refreshed using only the road flags, before the input/output directions
        // below are added.
        if (refreshNeighbours)
        {
            if (l)
                ((Building_Road)MapManager.GetBuildingAt(x - 1, y, islandId)).RefreshSprite(false);
            if (r)
                ((Building_Road)MapManager.GetBuildingAt(x + 1, y, islandId)).RefreshSprite(false);
            if (u)
                ((Building_Road)MapManager.GetBuildingAt(x, y + 1, islandId)).RefreshSprite(false);
            if (d)
                ((Building_Road)MapManager.GetBuildingAt(x, y - 1, islandId)).RefreshSprite(false);
        }

        List<SpecialPosition> sp;
        // Input/output points add a connection on their side even where no road exists. For
        // example, a road to the left plus an Up output gives LU.
        if (MapManager.IsInputOrOutput(x, y, islandId, out sp))
        {
            foreach (SpecialPosition s in sp)
            {
                switch (s.dir)
                {
                    case SpecialPosition.Dir.Left:
                        l = true;
                        continue;
                    case SpecialPosition.Dir.Right:
                        r = true;
                        continue;
                    case SpecialPosition.Dir.Up:
                        u = true;
                        continue;
                    case SpecialPosition.Dir.Down:
                        d = true;
                        continue;
                }
            }
        }

        // Each combination with at least one side set matches exactly one of these checks. With no
        // side set, none match and roadSprite keeps its previous value, which is LR on the first
        // call from the constructor.
        if (l && !r && !u && !d)
            roadSprite = RoadSprite.L;
        if (!l && r && !u && !d)
            roadSprite = RoadSprite.R;
        if (!l && !r && u && !d)
            roadSprite = RoadSprite.U;
        if (!l && !r && !u && d)
            roadSprite = RoadSprite.D;

        if (l && r && u && d)
            roadSprite = RoadSprite.LRUD;

        if (l && r && !u && !d)
            roadSprite = RoadSprite.LR;
        if (!l && !r && u && d)
            roadSprite = RoadSprite.UD;

        if (l && !r && u && !d)
            roadSprite = RoadSprite.LU;
        if (l && !r && !u && d)
            roadSprite = RoadSprite.LD;
        if (!l && r && u && !d)
            roadSprite = RoadSprite.RU;
        if (!l && r && !u && d)
            roadSprite = RoadSprite.RD;

        if (l && r && u && !d)
            roadSprite = RoadSprite.LRU;
        if (l && r && !u && d)
            roadSprite = RoadSprite.LRD;
        if (l && !r && u && d)
            roadSprite = RoadSprite.LUD;
        if (!l && r && u && d)
            roadSprite = RoadSprite.RUD;
    }

    public Sprite GetSprite()
    {
        switch (roadSprite)
        {
            case RoadSprite.LR:
                return SpriteHolder.i.roadLR;
            case RoadSprite.UD:
                return SpriteHolder.i.roadUD;
            case RoadSprite.LU:
                return SpriteHolder.i.roadLU;
            case RoadSprite.LD:
                return SpriteHolder.i.roadLD;
            case RoadSprite.RU:
                return SpriteHolder.i.roadRU;
            case RoadSprite.RD:
                return SpriteHolder.i.roadRD;
            case RoadSprite.LRU:
                return SpriteHolder.i.roadLRU;
            case RoadSprite.LRD:
                return SpriteHolder.i.roadLRD;
            case RoadSprite.LUD:
                return SpriteHolder.i.roadLUD;
            case RoadSprite.RUD:
                return SpriteHolder.i.roadRUD;
            case RoadSprite.LRUD:
                return SpriteHolder.i.roadLRUD;
            case RoadSprite.L:
                return SpriteHolder.i.roadL;
            case RoadSprite.R:
                return SpriteHolder.i.roadR;
            case RoadSprite.U:
                return SpriteHolder.i.roadU;
            case RoadSprite.D:
                return SpriteHolder.i.roadD;
            // Reached only for values outside the enum, and falls back to the straight horizontal
            // sprite.
            default:
                return SpriteHolder.i.roadLR;
        }
    }

    protected override void Demolish()
    {
        // The four earliest-created roads can never be demolished. A road missing from the list is
        // refused too, because IndexOf returns -1.
        if (instanceList.IndexOf(this) < 4)
        {
            Tooltip_UI_Warning.ShowWarning("Cannot demolish Delivery Roads!", 1.5f);
            return;
        }
        // The base teardown runs first; the road is then dropped from the list and the map, and
        // only afterwards is the event broadcast.
        base.Demolish();
        instanceList.Remove(this);
        MapManager.RemRoad(x, y, islandId);

        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Road_Demolished);
    }

    /// <summary>
    /// A road occupies a single tile at its own origin.
    /// </summary>
    public static List<Pos> GetBuildPositions()
    {
        List<Pos> positions = new List<Pos>();
        positions.Add(new Pos(0, 0));
        return positions;
    }

    public override string Save()
    {
        // For example, x=3, y=5 and islandId=1 give "3#ROAD#5#ROAD#1".
        return this.x + "#ROAD#" + this.y + "#ROAD#" + this.islandId;
    }
    public static Building_Road Load(string save)
    {
        // An empty string returns null. Other malformed input throws from int.Parse or from the
        // array index.
        if (save == string.Empty)
            return null;

        string[] s = save.Split(new string[] { "#ROAD#" }, System.StringSplitOptions.None);
        int x = int.Parse(s[0]);
        int y = int.Parse(s[1]);
        int islandId = int.Parse(s[2]);
        // The result is cast to Building_Road, so Build must return a road for Type.Road.
        return ((Building_Road)Build(Building.Type.Road, x, y, Building.Layout.Down, false, null, true, true, Building_House.Type.Worker, islandId, false));
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A graph of PathNodes and the A* search over it. The static calls work on instance, the land
/// graph that new Pathfinding(true) sets; ships keep their own graph in GameState.ShipPathfinding.
/// </summary>
public class Pathfinding {

    public static Pathfinding instance;

    /// <summary>
    /// PathNode.Load links its nodes here; they resolve with the save's other references, once
    /// SaveLoad.Load has loaded everything.
    /// </summary>
    public static MyUtils.DelVoid LinkReferences {
        get { return SaveLoad.LinkReferences; }
        set { SaveLoad.LinkReferences = value; }
    }

    /// <summary>
    /// Integer grid coordinate; a tile's world position is ten times it.
    /// </summary>
    public struct Pos {
        public int x;
        public int y;

        public Pos(int x, int y) {
            this.x = x;
            this.y = y;
        }

        public static Pos operator +(Pos a, Pos b) {
            return new Pos(a.x + b.x, a.y + b.y);
        }

        public static Pos operator -(Pos a, Pos b) {
            return new Pos(a.x - b.x, a.y - b.y);
        }

        public static bool operator ==(Pos a, Pos b) {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Pos a, Pos b) {
            return !(a == b);
        }

        public override bool Equals(object obj) {
            return obj is Pos && this == (Pos)obj;
        }

        public override int GetHashCode() {
            return x * 7919 + y;
        }

        public Vector3 TimesTen() {
            return new Vector3(x * 10, y * 10);
        }

        /// <summary>
        /// "x,y", for example "2,5". It sits inside #-marked save fields, so it uses no #.
        /// </summary>
        public string Save() {
            return x + "," + y;
        }

        public static Pos Load(string save) {
            string[] split = MyUtils.SplitString(save, ",");
            return new Pos(int.Parse(split[0]), int.Parse(split[1]));
        }
    }

    /// <summary>
    /// A walkable position and its links to the left (con1), right (con2), up (con3) and down
    /// (con4); null where there is none.
    /// </summary>
    public class Node {
        public Pos pos;
        public Pos? con1;
        public Pos? con2;
        public Pos? con3;
        public Pos? con4;
    }

    private List<PathNode> nodeList = new List<PathNode>();
    private Dictionary<Pos, PathNode> nodeDictionary = new Dictionary<Pos, PathNode>();
    // Found routes by start and end nodes, null ones included; cleared whenever links change.
    private Dictionary<string, PathRoute> pathCache = new Dictionary<string, PathRoute>();

    public Pathfinding(bool setAsInstance) {
        if (setAsInstance) {
            instance = this;
        }
    }

    public static PathNode AddNode(int x, int y) {
        return instance.AddNode_Instance(x, y);
    }

    /// <summary>
    /// Returns the node already at (x,y), so units standing on it keep a node of the graph.
    /// </summary>
    public PathNode AddNode_Instance(int x, int y) {
        PathNode node;
        if (!nodeDictionary.TryGetValue(new Pos(x, y), out node)) {
            node = new PathNode(x, y);
            nodeDictionary[new Pos(x, y)] = node;
            nodeList.Add(node);
        }
        return node;
    }

    public static PathNode GetNodeAt(int x, int y) {
        PathNode node;
        instance.nodeDictionary.TryGetValue(new Pos(x, y), out node);
        return node;
    }

    /// <summary>
    /// x and y are world units; null when the graph has no nodes.
    /// </summary>
    public PathNode GetClosestNode(int x, int y) {
        Vector2 position = new Vector2(x, y);
        PathNode closest = null;
        float closestDistance = float.MaxValue;
        foreach (PathNode node in nodeList) {
            float distance = Vector2.Distance(node.vector, position);
            if (distance < closestDistance) {
                closest = node;
                closestDistance = distance;
            }
        }
        return closest;
    }

    public static void ClearCache() {
        instance.pathCache.Clear();
    }

    public static void ClearPathfinding() {
        instance.nodeList.Clear();
        instance.nodeDictionary.Clear();
        instance.pathCache.Clear();
    }

    public static int GetIndex(PathNode node) {
        return instance.nodeList.IndexOf(node);
    }

    public static PathNode GetPathNode(int index) {
        return instance.nodeList[index];
    }

    /// <summary>
    /// The shortest route from any of the from positions to any of the to positions; positions
    /// without a node are skipped. Null when there is no route.
    /// </summary>
    public static PathRoute GetPath(List<Pos> fromPositions, List<Pos> toPositions) {
        return instance.GetPath_Instance(GetNodesAt(fromPositions), GetNodesAt(toPositions));
    }

    private static List<PathNode> GetNodesAt(List<Pos> positions) {
        List<PathNode> nodes = new List<PathNode>();
        foreach (Pos pos in positions) {
            PathNode node = GetNodeAt(pos.x, pos.y);
            if (node != null) {
                nodes.Add(node);
            }
        }
        return nodes;
    }

    public PathRoute GetPath_Instance(List<PathNode> startNodes, List<PathNode> endNodes) {
        string key = GetCacheKey(startNodes) + ">" + GetCacheKey(endNodes);
        PathRoute pathRoute;
        if (!pathCache.TryGetValue(key, out pathRoute)) {
            pathRoute = FindPath(startNodes, endNodes);
            pathCache[key] = pathRoute;
        }
        return pathRoute;
    }

    private static string GetCacheKey(List<PathNode> nodes) {
        List<string> strings = new List<string>();
        foreach (PathNode node in nodes) {
            strings.Add(node.xPos + "," + node.yPos);
        }
        return string.Join(";", strings.ToArray());
    }

    /// <summary>
    /// A* from every start node at once. A link costs the distance between its nodes, and the
    /// estimate is the straight distance to the nearest end node, so the first end node taken
    /// from the open list ends the shortest route.
    /// </summary>
    private static PathRoute FindPath(List<PathNode> startNodes, List<PathNode> endNodes) {
        List<PathNode> openList = new List<PathNode>();
        // Every node the search marks, so the marks can be cleared for the next search.
        List<PathNode> touchedList = new List<PathNode>();

        if (endNodes.Count > 0) {
            foreach (PathNode startNode in startNodes) {
                if (startNode.isOnOpenList) continue;
                startNode.parent = null;
                startNode.gValue = 0;
                startNode.hValue = GetHValue(startNode, endNodes);
                startNode.CalculateFValue();
                startNode.isOnOpenList = true;
                openList.Add(startNode);
                touchedList.Add(startNode);
            }
        }

        PathNode finalNode = null;
        while (openList.Count > 0) {
            PathNode node = openList[0];
            foreach (PathNode openNode in openList) {
                if (openNode.fValue < node.fValue) {
                    node = openNode;
                }
            }

            if (endNodes.Contains(node)) {
                finalNode = node;
                break;
            }

            openList.Remove(node);
            node.isOnOpenList = false;
            node.isOnClosedList = true;

            foreach (PathNode connection in node.connections) {
                if (connection.isOnClosedList) continue;
                int gValue = node.gValue + Mathf.RoundToInt(node.GetDistance(connection));
                if (connection.isOnOpenList) {
                    if (gValue >= connection.gValue) continue;
                } else {
                    connection.hValue = GetHValue(connection, endNodes);
                    connection.isOnOpenList = true;
                    openList.Add(connection);
                    touchedList.Add(connection);
                }
                connection.parent = node;
                connection.gValue = gValue;
                connection.CalculateFValue();
            }
        }

        PathRoute pathRoute = null;
        if (finalNode != null) {
            List<PathNode> path = new List<PathNode>();
            for (PathNode node = finalNode; node != null; node = node.parent) {
                path.Insert(0, node);
            }
            pathRoute = new PathRoute(path, finalNode);
        }

        foreach (PathNode node in touchedList) {
            node.parent = null;
            node.isOnOpenList = false;
            node.isOnClosedList = false;
        }

        return pathRoute;
    }

    private static int GetHValue(PathNode node, List<PathNode> endNodes) {
        float hValue = float.MaxValue;
        foreach (PathNode endNode in endNodes) {
            hValue = Mathf.Min(hValue, node.GetDistance(endNode));
        }
        return (int)hValue;
    }
}

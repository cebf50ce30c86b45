/// <summary>
/// Represents a grid point in a graph of nodes joined by connection arrays, with search fields
/// (parent, open/closed flags, g/h/f values) and optional visual transforms. Connections are
/// normally kept two-way, and a node saves to a text line whose connection indices are linked
/// later, when Pathfinding.LinkReferences is raised.
/// </summary>
public class PathNode
{
    /// <summary>
    /// Shared counter: each constructor copies its current value into _id and then increments it,
    /// so nodes get 0, 1, 2 and so on in creation order.
    /// </summary>
    public static int id;
    private int _id;
    public int xPos;
    public int yPos;
    public UnityEngine.Vector3 vector;
    public PathNode parent;
    public PathNode[] connections;
    public bool isOnOpenList;
    public bool isOnClosedList;
    public int gValue;
    public int hValue;
    public int fValue;
    public UnityEngine.Transform visualTrans;
    public System.Collections.Generic.List<UnityEngine.Transform> visualConnections;

    public PathNode(int _xPos, int _yPos)
    {
        this._id = id++;
        this.xPos = _xPos;
        this.yPos = _yPos;
        // World position is the grid position times 10, with z left at 0; grid (3,4) becomes
        // (30,40,0).
        this.vector = new UnityEngine.Vector2((float)(this.xPos * 10), (float)(this.yPos * 10));
        this.connections = new PathNode[0];
    }

    public override string ToString()
    {
        return "x: " + xPos + ", y:" + yPos;
    }

    /// <summary>
    /// fValue is not updated when gValue or hValue change, so call this after setting them.
    /// </summary>
    public void CalculateFValue()
    {
        fValue = gValue + hValue;
    }

    public void AddConnection(PathNode node, bool viceVersa = true)
    {
        // Self-links are ignored.
        if (node == this)
        {
            return;
        }

        // Adds the reverse link first, passing false so the other node does not call back here.
        if (viceVersa)
        {
            node.AddConnection(this, false);
        }

        // A node already present is not added twice; otherwise the array grows by one slot per
        // call.
        foreach (PathNode connection in connections)
        {
            if (connection == node)
            {
                return;
            }
        }

        PathNode[] old = connections;
        connections = new PathNode[connections.Length + 1];

        for (int i = 0; i < old.Length; i++)
        {
            connections[i] = old[i];
        }

        connections[connections.Length - 1] = node;
    }

    public void DelConnection(PathNode node, bool viceVersa = true)
    {
        // Rebuilds the array without any occurrence of node; a node that is not present leaves the
        // contents unchanged.
        PathNode[] oldConnections = connections;

        System.Collections.Generic.List<PathNode> list = new System.Collections.Generic.List<PathNode>();

        for (int i = 0; i < oldConnections.Length; i++)
        {
            if (oldConnections[i] != node)
            {
                list.Add(oldConnections[i]);
            }
        }

        connections = list.ToArray();

        if (viceVersa)
        {
            node.DelConnection(this, false);
        }
    }

    public void DelAllConnections()
    {
        // foreach keeps the array it started with while DelConnection replaces connections, so
        // every original neighbour is visited and both directions are removed.
        foreach (PathNode connection in connections)
        {
            DelConnection(connection, true);
        }
    }

    public float GetDistance(PathNode other)
    {
        // Straight-line distance between the scaled positions, e.g. grid (0,0) to (3,4) gives 50.
        return UnityEngine.Vector2.Distance(vector, other.vector);
    }

    /// <summary>
    /// Parses the "x,y|i:j" text from Save; "2,5|0:3" creates node (2,5) at once.
    /// </summary>
    public static PathNode Load(string save)
    {
        string[] split = save.Split(new string[] { "|" }, System.StringSplitOptions.None);
        string[] position = split[0].Split(new string[] { "," }, System.StringSplitOptions.None);
        string[] connections = split[1].Split(new string[] { ":" }, System.StringSplitOptions.None);
        PathNode node = new PathNode(int.Parse(position[0]), int.Parse(position[1]));
        // Indices are resolved to nodes only when LinkReferences is raised, so a referenced node
        // can be loaded after this one.
        Pathfinding.LinkReferences += delegate
        {
            foreach (string connection in connections)
            {
                // A node with no connections saves as "x,y|", and splitting that yields one empty
                // entry, which is skipped here.
                if (connection != string.Empty)
                {
                    node.AddConnection(Pathfinding.GetPathNode(int.Parse(connection)));
                }
            }
        };
        return node;
    }

    public string Save()
    {
        System.Collections.Generic.List<string> strings = new System.Collections.Generic.List<string>();

        foreach (PathNode connection in connections)
        {
            strings.Add(string.Empty + Pathfinding.GetIndex(connection));
        }

        return xPos + "," + yPos + "|" + string.Join(":", strings.ToArray());
    }
}

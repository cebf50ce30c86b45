/*
 * Holds a node list and its final node, summing the distances between consecutive nodes once at
 * construction; later changes to path do not update it.
 */
using System.Collections.Generic;

public class PathRoute
{
    public List<PathNode> path;
    public PathNode finalPos;
    private float distance = 0;

    public PathRoute(List<PathNode> path, PathNode finalPos)
    {
        this.path = path;
        this.finalPos = finalPos;

        distance = 0;

        for (int i = 0; i < path.Count - 1; i++)
        {
            distance += path[i].GetDistance(path[i + 1]);
        }
    }

    public float GetDistance()
    {
        return distance;
    }
}

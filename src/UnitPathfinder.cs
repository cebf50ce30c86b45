using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walks its GameObject over its Pathfinding graph, one queued trip at a time, from node to node
/// at speed units per second. The z position is kept.
/// </summary>
public class UnitPathfinder : MonoBehaviour {

    public delegate void PathCallback(UnitMovementCallbackType callbackType, object obj);
    public delegate void OnMoveDel(Vector3 moveAmount);

    private class Trip {
        public PathNode targetNode;
        public PathCallback callback;
        public UnitMovementCallbackType callbackType;
        public Vector3 offset;
    }

    public OnMoveDel OnMoveFunc;

    private Pathfinding pathfinding;
    private PathNode currentNode;
    private float speed;

    private Queue<Trip> tripQueue = new Queue<Trip>();
    private Trip activeTrip;
    // Null until a route to the active trip's target is found.
    private List<PathNode> path;
    private int pathIndex;

    public bool isIdle {
        get { return activeTrip == null; }
    }

    /// <summary>
    /// The caller places the unit; startNode is the node it stands on.
    /// </summary>
    public void Setup(PathNode startNode, Pathfinding pathfinding) {
        this.currentNode = startNode;
        this.pathfinding = pathfinding;
    }

    public void SetSpeed(float speed) {
        this.speed = speed;
    }

    public void QueueSend(PathNode targetNode, PathCallback callback, UnitMovementCallbackType callbackType) {
        QueueSend(targetNode, callback, callbackType, Vector3.zero);
    }

    /// <summary>
    /// The trip ends offset away from targetNode; the next trip first walks back onto the node.
    /// </summary>
    public void QueueSend(PathNode targetNode, PathCallback callback, UnitMovementCallbackType callbackType, Vector3 offset) {
        tripQueue.Enqueue(new Trip() { targetNode = targetNode, callback = callback, callbackType = callbackType, offset = offset });
        if (activeTrip == null) {
            StartNextTrip();
        }
    }

    public UnitMovementCallbackType GetActiveUnitMovementCallbackType() {
        if (activeTrip == null) {
            return UnitMovementCallbackType.None;
        }
        return activeTrip.callbackType;
    }

    public PathNode GetCurrentNode() {
        return currentNode;
    }

    private void StartNextTrip() {
        activeTrip = tripQueue.Count > 0 ? tripQueue.Dequeue() : null;
        path = null;
        pathIndex = 0;
    }

    private void Update() {
        if (activeTrip == null) return;

        if (path == null) {
            // Without a route the unit waits where it is and asks again next frame.
            PathRoute pathRoute = pathfinding.GetPath_Instance(new List<PathNode>() { currentNode }, new List<PathNode>() { activeTrip.targetNode });
            if (pathRoute == null) return;
            path = pathRoute.path;
        }

        Vector3 startPosition = transform.position;
        Vector3 position = startPosition;
        float moveLeft = speed * Time.deltaTime;
        bool arrived = false;

        while (moveLeft > 0f) {
            Vector3 target = path[pathIndex].vector;
            if (pathIndex == path.Count - 1) {
                target += activeTrip.offset;
            }
            target.z = position.z;

            float distance = Vector3.Distance(position, target);
            if (distance > moveLeft) {
                position += (target - position).normalized * moveLeft;
                break;
            }
            position = target;
            moveLeft -= distance;
            currentNode = path[pathIndex];
            pathIndex++;
            if (pathIndex == path.Count) {
                arrived = true;
                break;
            }
        }

        transform.position = position;
        if (OnMoveFunc != null && position != startPosition) OnMoveFunc(position - startPosition);

        if (arrived) {
            Trip trip = activeTrip;
            StartNextTrip();
            trip.callback(trip.callbackType, trip.targetNode);
        }
    }
}

/*
 * Base for units that follow paths on the shared land grid. On construction each unit joins a
 * static list and registers its event callback. Subclasses attach a UnitPathfinder through
 * InitPathfinder. Init_Static must run before any unit is built, and DestroySelf undoes both
 * registrations.
 */
using myNameSpace;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Unit {

	public static List<Unit> instanceList;

	public UnitPathfinder unitPathfinder;

	public Unit() {
		instanceList.Add(this);
		Event_Speaker.Add_Listener(Event_Callback, "Unit");
	}

	public static void Init_Static() {
		instanceList = new List<Unit>();
	}

	protected void InitPathfinder(Transform transform, PathNode startNode) {
		unitPathfinder = transform.gameObject.AddComponent<UnitPathfinder>();
		unitPathfinder.Setup(
			Pathfinding.GetNodeAt(startNode.xPos, startNode.yPos),
			Pathfinding.instance
		);
	}

	protected void SetSpeed(float speed) {
		unitPathfinder.SetSpeed(speed);
	}

	public virtual void Event_Callback(Event_Trigger trigger, object obj) {}

	public UnitMovementCallbackType GetActiveUnitMovementCallbackType() {
		return unitPathfinder.GetActiveUnitMovementCallbackType();
	}

	public PathNode GetCurrentNode() {
		return unitPathfinder.GetCurrentNode();
	}

	/// <summary>
	/// Reports "Idle" or the callback type of the movement in progress.
	/// </summary>
	public string GetState() {
		if (unitPathfinder.isIdle) {
			return "Idle";
		}
		return "" + unitPathfinder.GetActiveUnitMovementCallbackType();
	}

	public bool IsIdle() {
		// Also counts as idle before InitPathfinder has run.
		return unitPathfinder == null || unitPathfinder.isIdle;
	}

	public void DestroySelf() {
		instanceList.Remove(this);
		Event_Speaker.Remove_Listener(Event_Callback, "Unit");
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walking worker of a WorkerRoute. It grabs goods at the route's from building until it carries
/// its tier's load, walks them to the to building, drops them and walks back. While it can't grab
/// or drop it waits in WorkerRoute's worker queue, which retries it every Time_Tick.
/// </summary>
public class UnitWorkerRoute : Unit {

	public static List<UnitWorkerRoute> instanceList;

	private Transform transform;
	private SpriteRenderer spriteRenderer;
	private Sprite[] sprites; // Left, Right, Up, Down

	private WorkerRoute workerRoute;
	private WorkerRoute.Tier tier;
	private WorkerRoute.State routeState;
	private GoodsGroup carrying;
	private int carryMax;
	private bool destroyOnIdle;
	// The node a loaded worker stood on. A new worker starts on the route's from node.
	private Pathfinding.Pos? startPos;

	private MyUtils.DelVoid waitingFunc;

	public UnitWorkerRoute(WorkerRoute workerRoute, WorkerRoute.Tier tier) {
		this.workerRoute = workerRoute;
		this.tier = tier;
		// Walking "back" onto the from node makes a new worker start by grabbing.
		routeState = WorkerRoute.State.Back;
		carrying = new GoodsGroup();
		Setup();
		TryStart();
	}

	private UnitWorkerRoute(string save) {
		string[] content = save.Split(new string[] { "#UNITWORKERROUTE#" }, System.StringSplitOptions.None);
		tier = MyUtils.GetEnumFromString<WorkerRoute.Tier>(content[0]);
		routeState = MyUtils.GetEnumFromString<WorkerRoute.State>(content[1]);
		carrying = GoodsGroup.Load(content[2]);
		destroyOnIdle = content[3] == "1";
		if (content[5] != string.Empty) {
			startPos = Pathfinding.Pos.Load(content[5]);
		}
		Setup();
		// WorkerRoute is loaded after this section, so the route is resolved once all is loaded.
		SaveLoad.LinkReferences += delegate() {
			if (content[4] != "-1") {
				workerRoute = WorkerRoute.instanceList[int.Parse(content[4])];
			}
		};
		// Loaded routes get their paths only after loading, so the walk resumes on a later tick.
		Wait(TryStart);
	}

	public static void Init_Static() {
		instanceList = new List<UnitWorkerRoute>();
	}

	private void Setup() {
		instanceList.Add(this);
		switch (tier) {
			default:
			case WorkerRoute.Tier.Worker:
				carryMax = 1;
				sprites = new Sprite[] { SpriteHolder.i.workerL, SpriteHolder.i.workerR, SpriteHolder.i.workerU, SpriteHolder.i.workerD };
				break;
			case WorkerRoute.Tier.Cart:
				carryMax = 2;
				sprites = new Sprite[] { SpriteHolder.i.workerCartL, SpriteHolder.i.workerCartR, SpriteHolder.i.workerCartU, SpriteHolder.i.workerCartD };
				break;
			case WorkerRoute.Tier.Mule:
				carryMax = 3;
				sprites = new Sprite[] { SpriteHolder.i.workerMuleL, SpriteHolder.i.workerMuleR, SpriteHolder.i.workerMuleU, SpriteHolder.i.workerMuleD };
				break;
		}
		transform = Object.Instantiate(Resource_Loader.Load("pfUnitWorkerRoute", null));
		spriteRenderer = transform.GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = sprites[3];
		RefreshCarryingVisual();
		// Hidden until it stands on a node.
		transform.gameObject.SetActive(false);
	}

	/// <summary>
	/// Waits until the route has a path, places the worker and sends it on in its route state.
	/// </summary>
	private void TryStart() {
		waitingFunc = null;
		if (workerRoute == null || destroyOnIdle) {
			DestroySelf();
			return;
		}
		if (!workerRoute.HasPath()) {
			Wait(TryStart);
			return;
		}
		PathNode startNode = workerRoute.GetFromNode();
		if (startPos != null && Pathfinding.GetNodeAt(startPos.Value.x, startPos.Value.y) != null) {
			startNode = Pathfinding.GetNodeAt(startPos.Value.x, startPos.Value.y);
		}
		transform.position = startNode.vector;
		transform.gameObject.SetActive(true);
		InitPathfinder(transform, startNode);
		unitPathfinder.OnMoveFunc = OnMoveFunc;
		SetSpeed(40f);
		Send(routeState);
	}

	private void Send(WorkerRoute.State state) {
		routeState = state;
		if (state == WorkerRoute.State.Going) {
			unitPathfinder.QueueSend(workerRoute.GetToNode(), PathCallback, UnitMovementCallbackType.WorkerRoute_To, workerRoute.GetToFinalPos());
		} else {
			unitPathfinder.QueueSend(workerRoute.GetFromNode(), PathCallback, UnitMovementCallbackType.WorkerRoute_From, workerRoute.GetFromFinalPos());
		}
	}

	private void PathCallback(UnitMovementCallbackType callbackType, object obj) {
		switch (callbackType) {
			case UnitMovementCallbackType.WorkerRoute_To: ArrivedTo(); break;
			case UnitMovementCallbackType.WorkerRoute_From: ArrivedFrom(); break;
		}
	}

	/// <summary>
	/// One grab a call, as the building's grab timer allows. It leaves when full, or with a partial
	/// load once nothing more can be grabbed though the timer is ready.
	/// </summary>
	private void ArrivedFrom() {
		waitingFunc = null;
		if (destroyOnIdle) {
			DestroySelf();
			return;
		}
		Goods grabbedGoods;
		if (workerRoute.TryGrabGoods(out grabbedGoods, carrying, true, this)) {
			// The route hands out its own goodsList entry, so the worker carries a copy.
			carrying.AddGoodsMerge(grabbedGoods.Clone());
			RefreshCarryingVisual();
		}
		int carryingAmt = carrying.GetListSingleUnits().Length;
		if (carryingAmt >= carryMax || (carryingAmt > 0 && workerRoute.from.CanGrabGoodsTimer())) {
			workerRoute.from.WorkerQueueRem(this, Building.QueueType.Grab);
			Send(WorkerRoute.State.Going);
		} else {
			workerRoute.from.WorkerQueueAdd(this, Building.QueueType.Grab);
			Wait(ArrivedFrom);
		}
	}

	/// <summary>
	/// One drop a call, as the building's drop timer and space allow. It walks back once empty.
	/// </summary>
	private void ArrivedTo() {
		waitingFunc = null;
		if (destroyOnIdle) {
			DestroySelf();
			return;
		}
		if (carrying.Length > 0) {
			Goods goods = new Goods(carrying[0].type, 1);
			if (workerRoute.TryDeliverGoods(goods, true, this, false)) {
				carrying.Remove(goods);
				RefreshCarryingVisual();
			}
		}
		if (carrying.Length > 0) {
			workerRoute.to.WorkerQueueAdd(this, Building.QueueType.Drop);
			Wait(ArrivedTo);
		} else {
			Send(WorkerRoute.State.Back);
		}
	}

	private void Wait(MyUtils.DelVoid func) {
		waitingFunc = func;
		WorkerRoute.QueueWorkerWaiting(this);
	}

	/// <summary>
	/// Retries the pending start, grab or drop. True once the worker no longer waits.
	/// </summary>
	public bool TriggerWaitingFunc() {
		if (waitingFunc != null) {
			waitingFunc();
		}
		return waitingFunc == null;
	}

	public bool IsRouteState(WorkerRoute.State state) {
		return routeState == state;
	}

	/// <summary>
	/// Every worker either walks or waits in the worker queue, so it is destroyed at the next
	/// building it reaches, or on the next tick if it waits at one.
	/// </summary>
	public void SetDestroyOnIdle() {
		destroyOnIdle = true;
	}

	private void OnMoveFunc(Vector3 moveAmount) {
		// Horizontal movement wins over vertical; moves under 0.1 keep the sprite.
		if (moveAmount.x > .1f) {
			spriteRenderer.sprite = sprites[1];
		} else if (moveAmount.x < -.1f) {
			spriteRenderer.sprite = sprites[0];
		} else if (moveAmount.y > .1f) {
			spriteRenderer.sprite = sprites[2];
		} else if (moveAmount.y < -.1f) {
			spriteRenderer.sprite = sprites[3];
		}
	}

	private void RefreshCarryingVisual() {
		Transform goodsSprite = transform.Find("Sprite");
		goodsSprite.GetComponent<SpriteRenderer>().enabled = carrying.Length > 0;
		if (carrying.Length > 0) {
			goodsSprite.GetComponent<SpriteRenderer>().sprite = carrying[0].GetSprite();
			goodsSprite.localScale = carrying[0].type.spriteScaleNormalized * 13;
		}
	}

	/// <summary>
	/// Hands what it still carries to the route's destination, then removes the worker.
	/// </summary>
	private void DestroySelf() {
		if (workerRoute != null) {
			foreach (Goods goods in carrying.GetList()) {
				workerRoute.ForceDeliverGoods(goods);
			}
		}
		instanceList.Remove(this);
		Building.UnitWorkerRouteDestroyed(this);
		Object.Destroy(transform.gameObject);
		base.DestroySelf();
	}

	public static string SaveAll() {
		return MyUtils.Save_List<UnitWorkerRoute>(instanceList, (UnitWorkerRoute single) => { return single.Save(); }, "#UNITWORKERROUTEALL#");
	}
	public static void LoadAll(string save) {
		// The loading constructor adds each worker to instanceList, in save order.
		MyUtils.Load_List<UnitWorkerRoute>(save, (string str) => { return new UnitWorkerRoute(str); }, "#UNITWORKERROUTEALL#");
	}
	private string Save() {
		// The order of these fields must match the indices read by the loading constructor.
		string[] content = new string[] {
			"" + tier,
			"" + routeState,
			carrying.Save(),
			destroyOnIdle ? "1" : "0",
			"" + MyUtils.Save_Index<WorkerRoute>(WorkerRoute.instanceList, workerRoute),
			unitPathfinder == null ? string.Empty : new Pathfinding.Pos(GetCurrentNode().xPos, GetCurrentNode().yPos).Save()
		};
		return string.Join("#UNITWORKERROUTE#", content);
	}
}

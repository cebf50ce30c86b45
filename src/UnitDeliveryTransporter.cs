/*
 * Porter that carries single units of goods from the delivery building's linked storage to the
 * delivery building for the active contract. The constructor finds a path between the two
 * buildings' special positions, spawns the sprite at the storage end and tries a pickup at once.
 * Arrivals come through PathCallback into ArrivedStorage or ArrivedDelivery. When either step
 * cannot go on, it stores itself in waitingFunc and is retried on each Time_Tick.
 */
using myNameSpace;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UnitDeliveryTransporter : Unit {

	public static List<UnitDeliveryTransporter> instanceList;

    public Transform transform;
	private SpriteRenderer spriteRenderer;

	private const int TIME_TO_GO_AND_BACK = 165;

	private Building_Delivery delivery;
	private Building_Storage storage;
	private PathNode fromNode;
	private PathNode toNode;
	private Goods grabbedGoods;
	private Contract grabbedContract;

	/// <summary>
	/// Retry action run on each Time_Tick while the porter is stuck. It is null while the porter is
	/// moving.
	/// </summary>
	private MyUtils.DelVoid waitingFunc;

	public UnitDeliveryTransporter() {
		instanceList.Add(this);
		delivery = Building_Delivery.instance;
		storage = delivery.linkedStorage;

        // Get Pathfinding
        List<Pathfinding.Pos> fromPosList = storage.GetSpecialPositions_Output();
        List<Pathfinding.Pos> toPosList = delivery.GetSpecialPositions_Input();
        PathRoute pathRoute = Pathfinding.GetPath(fromPosList, toPosList);
        // fromNode is the path's first node and toNode its end, so the porter walks between the
        // same two nodes both ways.
        fromNode = pathRoute.path[0]; // Start on the first node accepted
        toNode = pathRoute.finalPos;

        transform = Object.Instantiate(Resource_Loader.Load("pfUnitDelivery", null));
		spriteRenderer = transform.GetComponent<SpriteRenderer>();
		InitPathfinder();
		ArrivedStorage();
	}

	public static void Init_Static() {
		instanceList = new List<UnitDeliveryTransporter>();
	}

	/// <summary>
	/// Tiers 0, 3 and unknown tiers use 40, tier 1 uses 32 and tier 2 uses 31. The speed is applied
	/// to every existing porter.
	/// </summary>
	public static void SetSpeedAll() {
		float speed = 40f;
		switch (Building_Delivery.instance.tier) {
			default: case 0: speed = 40f; break;
			case 1: speed = 32f; break;
			case 2: speed = 31f; break;
			case 3: speed = 40f; break;
		}
		foreach (UnitDeliveryTransporter single in instanceList) {
			single.SetSpeed(speed);
		}
	}

	private void InitPathfinder() { // Start pathfinder
        transform.position = fromNode.vector;
        InitPathfinder(transform, fromNode);
        unitPathfinder.OnMoveFunc = OnMoveFunc;
		SetSpeed(40f);
    }

    private void OnMoveFunc(Vector3 moveAmount) {
        // Horizontal movement is checked first, with a 0.1 threshold. Movement under 0.1 on both
        // axes keeps the current sprite.
        if (moveAmount.x > .1f) {
            SetAnim(Anim.Right);
        } else {
            if (moveAmount.x < -.1f) {
                SetAnim(Anim.Left);
            } else {
                if (moveAmount.y > .1f) {
                    SetAnim(Anim.Up);
                } else {
                    if (moveAmount.y < -.1f) {
                        SetAnim(Anim.Down);
                    } else {
                        return;
                    }
                }
            }
        }
    }

	private enum Anim {
		Left,
		Right,
		Up,
		Down
	}
	private Anim currentAnim;
	private void SetAnim(Anim anim) {
		// currentAnim starts as Left, so a first move to the left sets no sprite.
		if (anim == currentAnim) return;
		currentAnim = anim;
		
		switch (anim) {
			default:
			case Anim.Left:
				spriteRenderer.sprite = SpriteHolder.i.deliveryTransporterL;
				break;
			case Anim.Right:
				spriteRenderer.sprite = SpriteHolder.i.deliveryTransporterR;
				break;
			case Anim.Up:
				spriteRenderer.sprite = SpriteHolder.i.workerU;
				break;
			case Anim.Down:
				spriteRenderer.sprite = SpriteHolder.i.workerD;
				break;
		}
	}

	private void Hide() {
		transform.GetComponent<SpriteRenderer>().enabled = false;
	}

	private void Show() {
		transform.GetComponent<SpriteRenderer>().enabled = true;
	}

	private void ArrivedStorage() {
		waitingFunc = null;

		// Try grab goods
		if (Clock.GetHour() * 60 + Clock.GetMinute() <= 1275 && Contract.CanMoveGoods()) {
			Contract contract = Contract.GetActiveContract();
			if (contract != null) {
				Goods goods = contract.GetGoodsNeeded();
				// Takes exactly one unit of the type the contract still needs. On success it
				// records demand, shows the carried goods, walks to the delivery with a +10 x
				// offset and tells the contract goods are incoming.
				if (storage.TryGrabGoods(new Goods(goods.type, 1))) {
					GameState.GlobalDemand(goods.type, 1);
					grabbedGoods = new Goods(goods.type, 1);
					transform.Find("Sprite").GetComponent<SpriteRenderer>().enabled = true;
					transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = grabbedGoods.GetSprite();
					transform.Find("Sprite").localScale = grabbedGoods.type.spriteScaleNormalized * 13;
					unitPathfinder.QueueSend(toNode, PathCallback, UnitMovementCallbackType.DeliveryTransporter_ToDelivery, new Vector3(10, 0));
					contract.IncomingGoods(grabbedGoods);
					this.grabbedContract = contract;
					return; // SENT
				} else {
					// Grab goods failed
					contract.AddIdleTick();
				}
			}
		}
		// Idle
		waitingFunc = ArrivedStorage;
	}

	private void ArrivedDelivery() {
		waitingFunc = null;
		// Try drop goods
		if (delivery.TryAddGoodsTimer(grabbedGoods)) {
			Event_Speaker.Broadcast(Event_Trigger.Delivery_StorageChanged);
			grabbedContract.AddGoodsMoney(grabbedGoods);
			grabbedContract.AddContractorHappiness();
			grabbedGoods = null;
			transform.Find("Sprite").GetComponent<SpriteRenderer>().enabled = false;

			unitPathfinder.QueueSend(fromNode, PathCallback, UnitMovementCallbackType.DeliveryTransporter_ToStorage, new Vector3(-10, 0));
			// SENT
		} else {
			// Waiting until the Delivery storage has space
			waitingFunc = ArrivedDelivery;			
		}
	}

	public override void Event_Callback(Event_Trigger trigger, object obj) {
		switch (trigger) {
			case Event_Trigger.Time_Tick:
				if (waitingFunc != null) waitingFunc();
				break;
		}
	}

	#region UnitPathfinder FunctionCalls
	/*
	*  This function is called when the unit arrives to it's destination
	*/
	private void PathCallback(UnitMovementCallbackType callbackType, object obj) {
        switch (callbackType) {
            case UnitMovementCallbackType.DeliveryTransporter_ToDelivery: ArrivedDelivery(); break;
            case UnitMovementCallbackType.DeliveryTransporter_ToStorage: ArrivedStorage(); break;
        }
    }
	#endregion

	/// <summary>
	/// Removes the porter from this class's list and destroys its GameObject, then the base call
	/// removes the Unit registration.
	/// </summary>
	public void DestroySelf() {
		instanceList.Remove(this);
		Object.Destroy(transform.gameObject);
		base.DestroySelf();
	}

}

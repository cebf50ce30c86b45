/*
 * Moves goods between two buildings using worker units: it keeps paths in both directions, picks
 * the goods to carry in a round-robin over its goods list, counts the worker cost of its tier, and
 * handles upgrades and save/load. Every live route sits in the static instanceList and the waiting
 * units sit in workerQueue. Init must run before any route is built, because both constructors add
 * to instanceList. Loading has two steps: the string constructor reads the plain fields, and a
 * SaveLoad.LinkReferences delegate turns the building and worker indexes into objects later.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using myNameSpace;

public class WorkerRoute {

	/// <summary>
	/// Each route is added here by its constructor and removed only by DestroySelf; it is null
	/// until Init runs.
	/// </summary>
	public static List<WorkerRoute> instanceList;

	public enum State {
		Going = 0,
		Back = 1,
	}
	public enum Type {
		Normal = 0,
		Limited = 1,
	}
	public enum Tier {
		Worker = 0,
		Cart = 1,
		Mule = 2,
	}
	/// <summary>
	/// Units whose waiting function is retried on every Time_Tick until it returns true.
	/// </summary>
	private static List<UnitWorkerRoute> workerQueue;

	public Building from;
	public Building to;
	public List<Goods> goodsList;
	//For Limited routes: Keep track of original goodsListTotal
	public List<Goods> goodsListTotal;
	public Type type;
	public Tier tier;
	/// <summary>
	/// Where the next grab attempt starts in goodsList; each step wraps it with modulo
	/// goodsList.Count.
	/// </summary>
	private int goodsIndex;
	
	public List<UnitWorkerRoute> workerList = new List<UnitWorkerRoute>();
	
	//PATHFINDING
	private PathNode fromNode;
	private PathNode toNode;
	//The precise positions of from and to. Should not need this precision when going between the 'nodes' but just in case.
	private Vector3 fromFinalPos;
	private Vector3 toFinalPos;
	//Different routes depending on Back or Going direction
	private PathRoute pathRouteGoing;
	private PathRoute pathRouteBack;

	private bool skipUnavailable;		//If this route should skip over goods it can't Grab, otherwise idle 
	private bool skipUndeliverable;		//If this route should skip over goods it can't Deliver, otherwise idle 

	/// <summary>
	/// Cached total cost: the single-worker cost of the current tier times workerList.Count,
	/// rebuilt by UpdateCost.
	/// </summary>
	private Structs.WorkerTypesInt costWorkers;

	/// <summary>
	/// Counts Time_Tick_5 checks in a row without a path; a HasPath check resets it to zero.
	/// </summary>
	private int hasNoPathCounter;
	private ErrorMessages.Single noPathErrorMessage;
	public WorkerRoute(Building from, Building to, List<Goods> goodsList, Type type, bool skipUnavailable, bool skipUndeliverable, Tier tier) {
		instanceList.Add(this);
		this.from = from;
		this.to = to;
		this.type = type;
		this.skipUnavailable = skipUnavailable;
		this.skipUndeliverable = skipUndeliverable;
		this.tier = tier;
		costWorkers = new Structs.WorkerTypesInt();
		// Normal sets the amount of each caller-owned Goods to 1. Limited keeps the caller's list
		// as the totals and builds new one-unit entries; e.g. [Wood 10, Stone 3] keeps those
		// totals, and goodsList becomes [Wood 1, Stone 1].
		switch(type) {
			case Type.Normal:
				//Normal goodsLists will only have 1 item per goods
				foreach(Goods goods in goodsList) {
					goods.amt = 1;
				}
				break;
			case Type.Limited:
				goodsListTotal = goodsList;
				//Actual goodsList will have 1 of each, but the Total List has set amount
				goodsList = new List<Goods>();
				foreach(Goods goods in goodsListTotal) {
					goodsList.Add(new Goods(goods.type, 1));
				}
				break;
		}
		this.goodsList = goodsList;
		// Computes the paths and the from/to nodes and final positions before the first worker is
		// created below.
		RefreshBestRoute();
		
		Event_Speaker.Add_Listener(Event_Callback, "WorkerRoute");
		Event_Speaker.Broadcast(Event_Trigger.WorkerRoute_Added);

		// Adds a worker only when it can be afforded, so a new route can exist with zero workers.
		AddWorker();

		if(this.to is Building_Lab) {
			((Building_Lab)this.to).SetWorkerRoute(this);
		}
		Scenario_Event.Trigger(Scenario_Event.TriggerType.Route_Setup, this);
		Assistant.Trigger(Assistant.TriggerType.Route_Setup, this);
		// The count includes this route, so the check passes once 20 or more routes exist.
		if(instanceList.Count >= 20) {
			Steamworks_Stats.TryAchievement("setup30WorkerRoutesOneScenario");
		}
	}
	public WorkerRoute(string save) {
		instanceList.Add(this);

		// Fields 0 to 10 follow the order written by Save.
		string[] content = save.Split(new string[]{"#WORKERROUTE#"}, System.StringSplitOptions.None);
		type = MyUtils.GetEnumFromString<Type>(content[0]);
		tier = MyUtils.GetEnumFromString<Tier>(content[1]);
		goodsIndex = int.Parse(content[2]);
		skipUnavailable = bool.Parse(content[3]);
		skipUndeliverable = bool.Parse(content[4]);
		costWorkers = Structs.WorkerTypesInt.Load(content[5]);
		goodsList = MyUtils.Load_List<Goods>(content[6], (string str) => { return Goods.Load(str); }, "#GOODSLIST#");
		goodsListTotal = MyUtils.Load_List<Goods>(content[7], (string str) => { return Goods.Load(str); }, "#GOODSLIST#");
		//Backwards compatibility, since it could save Waste Disposal goods list
		while(goodsList.Count > 5) {
			goodsList.RemoveAt(4);
		}
		while(goodsListTotal.Count > 5) {
			goodsListTotal.RemoveAt(4);
		}
		// Keeps the index inside the trimmed range of at most five entries.
		if(goodsIndex > 4) {
			goodsIndex = 0;
		}
		Event_Speaker.Add_Listener(Event_Callback, "WorkerRoute");
		
		// Indexes into UnitWorkerRoute.instanceList, resolved later in LinkReferences.
		List<int> workerListIndexes = MyUtils.Load_List<int>(content[10], (string str) => { return int.Parse(str); }, "#WORKERLIST#");

		// Deferred because the buildings and worker units named by index may not be loaded yet;
		// the closure captures content and workerListIndexes.
		SaveLoad.LinkReferences += delegate() {
			if(content[8] != "-1") {
				from = Building.instanceList[int.Parse(content[8])];
				to = Building.instanceList[int.Parse(content[9])];

				foreach(int index in workerListIndexes) {
					workerList.Add(UnitWorkerRoute.instanceList[index]);
				}
				if(this.to is Building_Lab) {
					((Building_Lab)this.to).SetWorkerRoute(this);
				}
			}
		};
	}
	public static void Init() {
		instanceList = new List<WorkerRoute>();
		workerQueue = new List<UnitWorkerRoute>();
		Event_Speaker.Add_Listener(Event_Callback_Static, "WorkerRoute_Handler");
	}
	/// <summary>
	/// Each tick retries every queued unit and drops those whose waiting function reports it is
	/// done.
	/// </summary>
	private static void Event_Callback_Static(Event_Trigger trigger, object obj) {
		switch(trigger) {
			case Event_Trigger.Time_Tick:
				for(int i = 0; i < workerQueue.Count; i++) {
					UnitWorkerRoute unit = workerQueue[i];
					if(unit.TriggerWaitingFunc()) {
						workerQueue.RemoveAt(i);
						// RemoveAt shifts the next unit into slot i, so the counter steps back so
						// that unit is not skipped.
						i--;
					}
				}
				break;
		}
	}

	public static void QueueWorkerWaiting(UnitWorkerRoute unit) {
		// A unit queued twice stays in the list only once.
		if(workerQueue.IndexOf(unit) == -1) {
			workerQueue.Add(unit);
		}
	}
	
	/// <summary>
	/// Routes that deliver to the building come first, then routes that take from it; a route whose
	/// from and to are both this building appears in both parts.
	/// </summary>
	public static List<WorkerRoute> GetWorkerRoutesContainingSortInputOutput(Building building) {
		List<WorkerRoute> inputList = new List<WorkerRoute>();
		List<WorkerRoute> outputList = new List<WorkerRoute>();
		foreach(WorkerRoute workerRoute in instanceList) {
			if(workerRoute.from == building) {
				outputList.Add(workerRoute);
			}
			if(workerRoute.to == building) {
				inputList.Add(workerRoute);
			}
		}
		inputList.AddRange(outputList);
		return inputList;
	}
	public static List<WorkerRoute> GetWorkerRoutesContaining(Building building) {
		List<WorkerRoute> list = new List<WorkerRoute>();
		foreach(WorkerRoute workerRoute in instanceList) {
			if(workerRoute.from == building || workerRoute.to == building) {
				list.Add(workerRoute);
			}
		}
		return list;
	}
	public static void DestroyWorkerRoutesContaining(Building building) {
		// Iterates over a new list, so DestroySelf removing routes from instanceList does not
		// break the loop.
		foreach(WorkerRoute workerRoute in GetWorkerRoutesContaining(building)) {
			workerRoute.DestroySelf();
		}
	}

	public static Structs.WorkerTypesInt GetAllWorkersUsed() {
		Structs.WorkerTypesInt totalCost = new Structs.WorkerTypesInt();
		foreach(WorkerRoute workerRoute in instanceList) {
			totalCost += workerRoute.GetWorkerCost();
		}
		return totalCost;
	}
	
	//NEW GOODSLIST
	public void SetGoodsList(List<Goods> newGoodsList) {
		this.goodsList = newGoodsList;
		this.goodsIndex = 0;
		Event_Speaker.Broadcast(Event_Trigger.WorkerRoute_ChangedGoods);
	}
	
	public void Event_Callback(Event_Trigger trigger, System.Object obj) {
		switch(trigger) {
			case Event_Trigger.Time_Tick_5:
				if(HasPath()) {
					hasNoPathCounter = 0;
					if(noPathErrorMessage != null) {
						ErrorMessages.RemoveMessage(noPathErrorMessage);
						noPathErrorMessage = null;
					}
				} else {
					hasNoPathCounter++;
					// Checking for exactly 5 posts the message once per no-path run; it is removed
					// when a path comes back.
					if(hasNoPathCounter == 5) {
						noPathErrorMessage = ErrorMessages.AddMessage("Route " + from.Name + " > " + to.Name + " has no path!", from.GetAirshipPosition());
					}
				}
				break;
			case Event_Trigger.Pathfinding_Refresh:
				RefreshBestRoute();
				break;

			case Event_Trigger.Building_Demolished:
				// Any demolished building that is an end of this route destroys the route.
				Building building = (Building)obj;
				if(building == from || building == to) {
					DestroySelf();
				}
				break;
		}
	}
	
	/// <summary>
	/// e.g. Mule tier with 2 workers: the cost becomes workerCount 6 and engineerCount 2.
	/// </summary>
	private void UpdateCost() {
		Structs.WorkerTypesInt singleWorkerCost = GetSingleWorkerCost();
		costWorkers = new Structs.WorkerTypesInt();
		foreach(UnitWorkerRoute worker in this.workerList) {
			costWorkers += singleWorkerCost;
		}
	}
	//SINGLE WORKER COST
	public Structs.WorkerTypesInt GetSingleWorkerCost() {
		return GetSingleWorkerCost(tier);
	}
	/// <summary>
	/// Worker costs 1 worker, Cart costs 2, and Mule costs 3 workers plus 1 engineer.
	/// </summary>
	public static Structs.WorkerTypesInt GetSingleWorkerCost(Tier tier) {
		Structs.WorkerTypesInt costWorkers = new Structs.WorkerTypesInt();
		switch(tier) {
			case Tier.Worker:
				costWorkers.workerCount = 1;
				break;
			case Tier.Cart:
				costWorkers.workerCount = 2;
				break;
			case Tier.Mule:
				costWorkers.workerCount = 3;
				costWorkers.engineerCount = 1;
				break;
		}
		return costWorkers;
	}
// PROPERTIES

	public Structs.WorkerTypesInt GetWorkerCost() {
		return this.costWorkers;
	}
	public Structs.Cost GetUpgradeCost() {
		// Mule matches no case, so it returns this zero cost.
		Structs.Cost cost = new Structs.Cost(0, new Structs.WorkerTypesInt(), new Goods[0]);
		switch(this.tier) {
			case Tier.Worker:
				cost = Scenario_Info.costs.workerRoute.upgradeCost1;
				break;
			case Tier.Cart:
				cost = Scenario_Info.costs.workerRoute.upgradeCost2;
				break;
		}
		return cost;
	}
	public Tier GetTier() {
		return this.tier;
	}
	
	//UPGRADING
	public bool CanUpgradeIgnoreCosts() {
		// The research tier to check is the tier's position (0, 1, 2); Mule never upgrades,
		// whatever research allows.
		int researchTier = 0;
		switch(this.tier) {
			case Tier.Worker:
				researchTier = 0;
				break;
			case Tier.Cart:
				researchTier = 1;
				break;
			case Tier.Mule:
				researchTier = 2;
				break;
		}
		return Research.CanUpgrade(researchTier) && this.tier != Tier.Mule;
	}
	public bool CanUpgrade() {
		int researchTier = 0;
		switch(this.tier) {
			case Tier.Worker:
				researchTier = 0;
				break;
			case Tier.Cart:
				researchTier = 1;
				break;
			case Tier.Mule:
				researchTier = 2;
				break;
		}
		// Same checks as CanUpgradeIgnoreCosts, plus whether the upgrade cost for the current tier
		// can be afforded.
		return Research.CanUpgrade(researchTier) && this.tier != Tier.Mule && GameState.CanAffordCost(GetUpgradeCost());
	}
	public Tier GetNextTier() {
		Tier newTier;
		// Cart leads to Mule; every other value falls to default and gives Cart.
		switch(this.tier) {
			default:
			case Tier.Worker:
				newTier = Tier.Cart;
				break;
			case Tier.Cart:
				newTier = Tier.Mule;
				break;
		}
		return newTier;
	}
	public bool CanAffordNextUpgrade() {
		// Checks the cost of one worker at the next tier, not the upgrade cost.
		return GameState.CanAffordCost((Structs.Cost)GetSingleWorkerCost(GetNextTier()));
	}
	public bool TryUpgrade() {
		// Spends the cost first; Upgrade then drops all current workers, and AddWorker puts back
		// one worker at the new tier if it can be afforded.
		if(CanUpgrade()) {
			GameState.SpendCost(GetUpgradeCost(), Money_Event.WorkerRoute_Upgrade);
			Upgrade();
			AddWorker();
			return true;
		}
		return false;
	}
	public void Upgrade() {
		switch(this.tier) {
			case Tier.Worker:
				this.tier = Tier.Cart;
				if(!Assistant.IsEnabled()) {
					Steamworks_Stats.TryAchievement("upgradeWorkerRouteTier2");
				}
				break;
			case Tier.Cart:
				this.tier = Tier.Mule;
				if(!Assistant.IsEnabled()) {
					Steamworks_Stats.TryAchievement("upgradeWorkerRouteTier3");
				}
				break;
		}
		// Old workers are marked to be destroyed once idle and leave the list, so UpdateCost
		// resets the cost to zero before any new-tier worker is added.
		foreach(UnitWorkerRoute worker in workerList) {
			worker.SetDestroyOnIdle();
		}
		workerList.Clear();
		UpdateCost();
		Event_Speaker.Broadcast(Event_Trigger.WorkerRoute_Upgraded, this);
		Scenario_Event.Trigger(Scenario_Event.TriggerType.Route_Upgrade, this);
		Assistant.Trigger(Assistant.TriggerType.Route_Upgrade, this);
	}
	
	public Sprite GetWorkerIcon() {
		switch(tier) {
			default:
			case Tier.Worker:
				return SpriteHolder.i.workerIcon;
			case Tier.Cart:
				return SpriteHolder.i.engineerIcon;
			case Tier.Mule:
				return SpriteHolder.i.expertIcon;
		}
	}
	public int GetTierInt() {
		int tierInt = 0;
		switch(tier) {
			case Tier.Worker:
				tierInt = 0;
				break;
			case Tier.Cart:
				tierInt = 1;
				break;
			case Tier.Mule:
				tierInt = 2;
				break;
		}
		return tierInt;
	}
	public int GetWorkerCount() {
		return workerList.Count;
	}

	//PATHFINDING
	public bool HasPath() {
		// A route counts as connected only when both the going path and the way back exist.
		return pathRouteGoing != null && pathRouteBack != null;
	}
	private void RefreshBestRoute() {
		// Paths run from the source's output positions to the target's input positions, and back
		// again.
		List<Pathfinding.Pos> fromPositions = from.GetSpecialPositions_Output();
		List<Pathfinding.Pos> toPositions = to.GetSpecialPositions_Input();

		pathRouteGoing = Pathfinding.GetPath(fromPositions, toPositions);
		pathRouteBack = Pathfinding.GetPath(toPositions, fromPositions);
		// When no going path is found, the nodes and final positions keep their earlier values.
		if(pathRouteGoing != null) {
			// The first node of the going path is where the worker starts; its finalPos is the
			// drop-off node.
			fromNode = pathRouteGoing.path[0];
			toNode = pathRouteGoing.finalPos;
			fromFinalPos = from.GetSpecialPositions_Output_FinalPos(new Pathfinding.Pos(fromNode.xPos, fromNode.yPos));
			toFinalPos = to.GetSpecialPositions_Input_FinalPos(new Pathfinding.Pos(toNode.xPos, toNode.yPos));
		}
	}
	
	//CARRYING
	public bool TryGrabGoods(out Goods grabbedGoods, GoodsGroup carrying, bool addTimer, UnitWorkerRoute unitWorkerRoute) {
		//We make a full loop of goodsList, starting with our goodsIndex; stopping at skip condition
		for(int i = 0; i < goodsList.Count; i++) {
			Goods singleGoods = goodsList[goodsIndex];

			// Adds the same-type goods already carried to a copy, so the target is asked about the
			// total; e.g. carrying Wood 2 while trying Wood 1 asks whether Wood 3 fits.
			Goods goodsCopy = singleGoods.Clone();
			for(int j = 0; j < carrying.Length; j++) {
				if(carrying[j].type == goodsCopy.type) {
					goodsCopy.amt += carrying[j].amt;
				}
			}

			if(to.CanAddGoods(goodsCopy)) {
				bool success = false;
				// On a timed grab, a worker joins the source's grab queue if the source can't
				// serve it now; a successful grab takes it off again.
				if(addTimer) {
					if(!from.CanGrabGoodsTimer()) {
						from.WorkerQueueAdd(unitWorkerRoute, Building.QueueType.Grab);
					}
					success = from.TryGrabGoodsTimer(singleGoods);
				} else {
					success = from.TryGrabGoods(singleGoods);
				}
				if(success) {
					from.WorkerQueueRem(unitWorkerRoute, Building.QueueType.Grab);
					grabbedGoods = singleGoods;
					// Limited routes take the grabbed amount off the total; a type used up leaves
					// goodsList.
					if(type == Type.Limited) {
						foreach(Goods goods in goodsListTotal) {
							if(goods.type == grabbedGoods.type) {
								goods.amt -= grabbedGoods.amt;
								if(goods.amt <= 0) {
									//This goods destination is done, remove from goodsList
									for(int g = 0; g < goodsList.Count; g++) {
										if(goodsList[g].type == goods.type) {
											goodsList.RemoveAt(g);
											// Stepping back makes the +1 below land on the entry
											// after the removed one; e.g. [A,B,C] at index 1 with
											// B used up becomes [A,C] at 0, then 1, which is C.
											this.goodsIndex--;
											break;
										}
									}
								}
							}
						}
						//Check if entire Route is done
						bool routeIsFinished = true;
						foreach(Goods goods in goodsListTotal) {
							if(goods.amt > 0) {
								routeIsFinished = false;
								break;
							}
						}
						// The route destroys itself, but the grab still counts and true is
						// returned.
						if(routeIsFinished) {
							DestroySelf();
						}
					}
					//GrabbedGoods successful, increment goodsIndex
					if(goodsList.Count > 0) {
						this.goodsIndex = (this.goodsIndex + 1) % goodsList.Count;
					}
					return true;
				} else {
					//Goods can't be grabbed: Should Skip to next goods, or totally fail?
					if(skipUnavailable) {
						// Moves on to the next goods and lets the loop try it; without skipping,
						// the worker gets nothing this call.
						this.goodsIndex = (this.goodsIndex+1) % goodsList.Count;
					} else {
						grabbedGoods = null;
						return false;
					}
				}
			} else {
				//Goods can't be Delivered: Should Skip to next goods, or totally fail?
				if(skipUndeliverable) {
					this.goodsIndex = (this.goodsIndex+1) % goodsList.Count;
				} else {
					grabbedGoods = null;
					return false;
				}
			}
		}
		// Each entry was tried once and none could be both grabbed and delivered.
		grabbedGoods = null;
		return false;
	}

	public void ForceDeliverGoods(Goods grabbedGoods) {
		DeliverGoods(grabbedGoods);
	}
	public void DeliverGoods(Goods grabbedGoods) {
		this.to.AddGoods(grabbedGoods);
	}
	public bool TryDeliverGoods(Goods grabbedGoods, bool addTimer, UnitWorkerRoute unitWorkerRoute, bool forceDelivery) {
		// Forced delivery adds the goods directly, with no timer or capacity check, and still
		// takes the worker off the drop queue.
		if(forceDelivery) {
			to.AddGoods(grabbedGoods);
			to.WorkerQueueRem(unitWorkerRoute, Building.QueueType.Drop);
			return true;
		}
		bool success = false;
		if(addTimer) {
			// Same queue handling as a timed grab, but on the target's drop queue.
			if(!to.CanDropGoodsTimer()) {
				to.WorkerQueueAdd(unitWorkerRoute, Building.QueueType.Drop);
			}
			success = to.TryAddGoodsTimer(grabbedGoods);
		} else {
			success = to.TryAddGoods(grabbedGoods);
		}
		if(success) {
			to.WorkerQueueRem(unitWorkerRoute, Building.QueueType.Drop);
			return true;
		} else {
			return false;
		}
	}
	
	public Vector3 GetFromFinalPos() {
		return fromFinalPos;
	}
	public Vector3 GetToFinalPos() {
		return toFinalPos;
	}
	public PathNode GetFromNode() {
		return fromNode;
	}
	public PathNode GetToNode() {
		return toNode;
	}
	
	//WORKER CONTROL
	public void AddWorker(int amount) {
		for(int i = 0; i < amount; i++) {
			AddWorker();
		}
	}
	public void AddWorker() {
		// The single-worker cost is converted to a general cost for the affordability check; a
		// failure only shows a warning.
		if(GameState.CanAffordCost((Structs.Cost)GetSingleWorkerCost())) {
			//Add a worker
			workerList.Add(new UnitWorkerRoute(this, tier));
			UpdateCost();
			Event_Speaker.Broadcast(Event_Trigger.WorkerRoute_ChangedWorkers);
		} else {
			Tooltip_UI_Warning.ShowWarning("Not enough Workers!", 1.5f);
		}
	}
	/// <summary>
	/// Picks which worker to remove: an idle one first, then one on its way Back, otherwise a
	/// random one (Unity's int Random.Range excludes its upper bound).
	/// </summary>
	public void DelWorker(bool destroyOnZeroWorkers) {
		if(workerList.Count > 0) {
			UnitWorkerRoute unitWorkerRemove = null;
			//Try to remove an idle
			foreach(UnitWorkerRoute unit in workerList) {
				if(unit.IsIdle()) {
					unitWorkerRemove = unit;
					break;
				}
			}
			//If no idle, try to remove the one that is going Back and still works
			if(unitWorkerRemove == null) {
				foreach(UnitWorkerRoute unit in workerList) {
					if(unit.IsRouteState(State.Back)) {
						unitWorkerRemove = unit;
						break;
					}
				}
			}
			//If no idle nor Back-goers, just remove a random one
			if(unitWorkerRemove == null) {
				unitWorkerRemove = workerList[Random.Range(0, workerList.Count)];
			}
			
			if(unitWorkerRemove != null) {
				workerList.Remove(unitWorkerRemove);
				unitWorkerRemove.SetDestroyOnIdle();
			}
			// Removing the last worker destroys the route.
			if(workerList.Count == 0) {
				DestroySelf();
			}
			UpdateCost();
			Event_Speaker.Broadcast(Event_Trigger.WorkerRoute_ChangedWorkers);			
		}
	}
	
	/// <summary>
	/// Suggests goods for a new route from the two building types. It returns null when no rule
	/// applies, and sets doManual when both ends are Storage or Port.
	/// </summary>
	public static List<Goods> GetAutoFillGoods(Building from, Building to, out bool doManual) {
		List<Goods> goodsListFrom = null;
		List<Goods> goodsListTo = null;
		List<Goods> goodsListNew = null;

		doManual = false;
		switch(to.type) {
			case Building.Type.Storage:
			case Building.Type.Port:
				switch(from.type) {
					case Building.Type.Storage:
					case Building.Type.Port:
						//No goodsList associated, Auto-setup would have all Goods, player has to do that manually
						doManual = true;
						break;
					case Building.Type.Crafter:		//Input all outputs of 'from'
						goodsListTo = to.GetInputGoodsUnique();
						goodsListFrom = from.GetOutputGoodsUnique();
						break;
				}
				break;
			case Building.Type.Crafter:				//Input all inputs of 'to'
			case Building.Type.Marketplace:
			case Building.Type.Construction:
			case Building.Type.Lab:
				goodsListTo = to.GetInputGoodsUnique();
				switch(from.type) {
					case Building.Type.Storage:
					// With a Storage or Port as source, the source list is the target's own
					// inputs, so the intersection below equals those inputs.
					case Building.Type.Port:		//Intersection of both normal lists
						goodsListFrom = goodsListTo;
						break;
					case Building.Type.Crafter:
						goodsListFrom = from.GetOutputGoods();
						break;
				}
				break;
			case Building.Type.WasteDisposal:
				goodsListNew = new List<Goods>();
				switch(from.type) {
					case Building.Type.Storage:
					case Building.Type.Port:		//Simply Waste
						goodsListNew.Add(new Goods(GoodsType.Waste, 1));
						break;
					case Building.Type.Crafter:     //Intersection Waste
						// Only the first Waste entry of the crafter's outputs is taken.
						List<Goods> fromList = from.GetOutputGoods();
						foreach(Goods goods in fromList) {
							if(goods.type == GoodsType.Waste) {
								goodsListNew.Add(goods);
								break;
							}
						}
						break;
				}
				break;
		}
		// The intersection keeps the target's entries, in the target's order.
		if(goodsListFrom != null && goodsListTo != null) {
			//If both new to and from are not null, we use their intersect as new goodsList
			goodsListNew = new List<Goods>();
			foreach(Goods goods1 in goodsListTo) {
				foreach(Goods goods2 in goodsListFrom) {
					if(goods1.type == goods2.type) {
						goodsListNew.Add(goods1);
						break;
					}
				}
			}
		}
		return goodsListNew;
	}
// MANAGE SELF
	private void DestroySelf() {
		if(noPathErrorMessage != null) {
			ErrorMessages.RemoveMessage(noPathErrorMessage);
			noPathErrorMessage = null;
		}
		foreach(UnitWorkerRoute unit in workerList) {
			unit.SetDestroyOnIdle();
		}
		instanceList.Remove(this);
		Event_Speaker.Remove_Listener(Event_Callback, "WorkerRoute");
		Event_Speaker.Broadcast(Event_Trigger.WorkerRoute_Removed, this);
	}

// SAVING/LOADING
	public static string SaveAll() {
		// Each route is saved with Save and joined with its own separator.
		return MyUtils.Save_List<WorkerRoute>(instanceList, (WorkerRoute single) => { return single.Save(); }, "#WORKERROUTEALL#");
	}
	public static void LoadAll(string save) {
		// The return value is not kept, because each loaded route adds itself to instanceList.
		MyUtils.Load_List<WorkerRoute>(save, (string str) => { return WorkerRoute.Load(str); }, "#WORKERROUTEALL#");
	}
	public string Save() {
		// The order here must match the indexes read by the string constructor.
		string[] content = new string[] {
			"" + type,
			"" + tier,
			"" + goodsIndex,
			"" + skipUnavailable,
			"" + skipUndeliverable,
			this.costWorkers.Save(),
			MyUtils.Save_List<Goods>(goodsList, (Goods goods) => { return goods.Save(); }, "#GOODSLIST#"),
			MyUtils.Save_List<Goods>(goodsListTotal, (Goods goods) => { return goods.Save(); }, "#GOODSLIST#"),
			"" + MyUtils.Save_Index<Building>(Building.instanceList, from),
			"" + MyUtils.Save_Index<Building>(Building.instanceList, to),
			MyUtils.Save_List<UnitWorkerRoute>(workerList, (UnitWorkerRoute unit) => { return "" + MyUtils.Save_Index<UnitWorkerRoute>(UnitWorkerRoute.instanceList, unit); }, "#WORKERLIST#")
		};
		return string.Join("#WORKERROUTE#", content);
	}
	public static WorkerRoute Load(string save) {
		if(save == string.Empty) {
			return null;
		}
		string[] content = save.Split(new string[]{"#WORKERROUTE#"}, System.StringSplitOptions.None);
		//Bugfix for older saves
		if(content[8] == "-1" || content[9] == "-1") {
			Debug.Log("%%%% BUGGED SAVE WORKER ROUTE " + content[8] + "; " + content[9]);
			return null;
		} else {
			return new WorkerRoute(save);
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

using myNameSpace;

/// <summary>
/// The Construction Center Building makes it so newly built Buildings will need to be constructed
/// Starts at 2 max Airships, each upgrade to tier 2 and 3 will add a new Airship
/// </summary>
public class Building_Construction : Building {
	public static Building_Construction instance;
	public static List<AirshipConstruction> airshipList;
	public static List<Building_Construction> instanceList;

	/// <summary>
	/// Must run before any constructor call, because the constructor adds to both lists and they
	/// stay null until this runs.
	/// </summary>
	public static void Init_Static() {
		airshipList = new List<AirshipConstruction>();
		instanceList = new List<Building_Construction>();
	}
	
	private List<Building> constructionQueue = new List<Building>();

	/// <summary>
	/// Basic constructor
	/// </summary>
	/// <param name="x">X position in the world</param>
	/// <param name="y">Y position in the world</param>
	/// <param name="islandId">Id of the Island the building is on</param>
	public Building_Construction(int x, int y, int islandId) : base(Type.Construction, x, y, Layout.Down, islandId) {
		// Each new construction center overwrites this, and AddToConstructionQueue always queues
		// on the one held here.
		instance = this;
		Name = string.Empty+type;
		instanceList.Add(this);
		deliverTimerDelay = 5;
		specialPositions.Add(new SpecialPosition(new Pathfinding.Pos(x - 1, y + 2), SpecialPosition.Dir.Right, SpecialPosition.Type.Input));
		specialPositions.Add(new SpecialPosition(new Pathfinding.Pos(x + 2, y + 4), SpecialPosition.Dir.Down, SpecialPosition.Type.Input));
		specialPositions.Add(new SpecialPosition(new Pathfinding.Pos(x + 4, y + 1), SpecialPosition.Dir.Left, SpecialPosition.Type.Input));
		specialPositions.Add(new SpecialPosition(new Pathfinding.Pos(x + 1, y - 1), SpecialPosition.Dir.Up, SpecialPosition.Type.Input));
		RepositionSpecialPositions();
		for (int i = 0; i < Scenario_Info.sMapBuildings.constructionGoods.Length; i++) {
			AddGoods(Scenario_Info.sMapBuildings.constructionGoods[i]);
		}
		SetupMaxGoods();

		// Spawns 2 Airships
		airshipPosition.y += 2f;
		airshipList.Add(AirshipConstruction.Spawn());
		airshipList.Add(AirshipConstruction.Spawn());
	}

	/// <summary>
	/// Adds a new building to the construction queue, is called by the Building constructor
	/// </summary>
	/// <param name="building"></param>
	public static void AddToConstructionQueue(Building building) {
		// Throws NullReferenceException if no construction center has been created yet.
		instance.constructionQueue.Add(building);
	}

	/// <summary>
	/// Sets the construction center tier, is called by the Load() function
	/// </summary>
	private void SetUpgradeTier(int tier) {
		this.tier = tier;
		// Adds one airship per tier, on top of the two from the constructor. Example: tier 2 gives
		// 4 airships.
		for (int i = 0; i < tier; i++) {
			airshipList.Add(AirshipConstruction.Spawn());
		}
		SetupDeliveryTimers();
		SetupMaxGoods();
	}

	/// <summary>
	/// Setup up timers, on each upgrade it goes faster
	/// </summary>
	private void SetupDeliveryTimers() {
		// Tier 0 keeps the 5 from the constructor, and any tier outside 1-3 leaves the delay
		// unchanged.
		switch (tier) {
		case 1: deliverTimerDelay = 4; break;
		case 2: deliverTimerDelay = 3; break;
		case 3: deliverTimerDelay = 1; break;
		}
	}
	
	/// <summary>
	/// Returns the width of the Building in tiles
	/// </summary>
	public override int GetWidth() {
		return 4;
	}

	/// <summary>
	/// Returns the height of the Building in tiles
	/// </summary>
	public override int GetHeight() {
		return 4;
	}

	/// <summary>
	/// Upgrades the building and all of its container values (storage)
	/// In this case, gives it a new Airship
	/// </summary>
	public override void Upgrade() {
		base.Upgrade();
		airshipList.Add(AirshipConstruction.Spawn());
		SetupDeliveryTimers();
		SetupMaxGoods();
	}

	/// <summary>
	/// Returns MaxGoods based on the building tier
	/// </summary>
	public override int GetMaxGoods() {
		// Example: tier 0 gives 20 and tier 2 gives 40.
		return 20 + tier*10;
	}

	/// <summary>
	/// Setups the Max Goods for Input, based on its tier aswell
	/// </summary>
	private void SetupMaxGoods() {
		// Every construction goods type gets the same cap, so this runs again after each tier
		// change.
		foreach (GoodsType goodsType in Goods.GetAllConstructionTypes()) {
			dicGoodsMax[goodsType] = GetMaxGoods();
		}
	}

	/// <summary>
	/// Returns the list of all possible Input Goods
	/// </summary>
	public override List<Goods> GetInputGoods() {
		List<Goods> goodsList = new List<Goods>();
		foreach (GoodsType goodsType in Goods.GetAllConstructionTypes()) {
			goodsList.Add(new Goods(goodsType, 1));
		}
		return goodsList;
	}

	/// <summary>
	/// Returns the list of all possible Output Goods
	/// </summary>
	public override List<Goods> GetOutputGoods() {
		List<Goods> goodsList = new List<Goods>();
		return goodsList;
	}

	/// <summary>
	/// Returns the list of all Unique Goods
	/// </summary>
	public override List<Goods> GetInputGoodsUnique() {
		return GetInputGoods();
	}
	
	/// <summary>
	/// Returns the list of all Unique Goods
	/// </summary>
	public override List<Goods> GetOutputGoodsUnique() {
		return GetOutputGoods();
	}

	/// <summary>
	/// Returns true if the Building allows manual output (editting Output Storage)
	/// </summary>
	public override bool CanHaveManualOutput() {
		return false;
	}

	/// <summary>
	/// Returns true if the Building allows manual input (editting Input Storage)
	/// </summary>
	public override bool CanHaveManualInput() {
		return true;
	}

	/// <summary>
	/// Adds goods to the Input Storage
	/// </summary>
	/// <param name="goodsType">GoodsType to add</param>
	/// <param name="amt">Amount to add</param>
	public override void AddGoods(GoodsType goodsType, int amt = 1) {
		base.AddGoods(goodsType, amt);
		Event_Speaker.Broadcast(Event_Trigger.Construction_StorageChanged);
	}

	/// <summary>
	/// Grabs goods from Input Storage
	/// </summary>
	/// <param name="type">GoodsType of the Goods to Grab</param>
	/// <param name="amt">Amount to grab</param>
	/// <returns></returns>
	public override Goods GrabGoods(GoodsType type, int amt = 1) {
		Goods goods = base.GrabGoods(type, amt);
		Event_Speaker.Broadcast(Event_Trigger.Construction_StorageChanged);
		return goods;
	}
	
	/// <summary>
	/// Event_Callback, checks for Events
	/// </summary>
	public override void Event_Callback(Event_Trigger trigger, object obj) {
		base.Event_Callback(trigger, obj);
		switch (trigger) {
		case Event_Trigger.Something_Built: break; // nothing
		case Event_Trigger.Building_Demolished:
			Building building = (Building)obj;
			// Removes only the first matching entry.
			for (int i = 0; i < constructionQueue.Count; i++) {
				if (constructionQueue[i] == building) {
					constructionQueue.RemoveAt(i);
					break;
				}
			}
			
			// Building under construction was demolished, cancel Travel of airships going there
			foreach (AirshipConstruction airshipConstruction in airshipList) {
				// Only busy airships are checked against the demolished building.
				if (!airshipConstruction.IsIdle() && airshipConstruction.IsGoingTo(building)) {
					airshipConstruction.CancelSendTo();
				}
			}
			break;
		case Event_Trigger.Time_Tick:
			// Each queued building goes to the first airship that CanBeSent, and buildings that
			// are not sent stay queued for a later tick.
			for (int i = 0; i < constructionQueue.Count; i++) {
				foreach (AirshipConstruction airshipConstruction in airshipList) {
					if (airshipConstruction.CanBeSent()) {
						airshipConstruction.SendTo(constructionQueue[i]);
						constructionQueue.RemoveAt(i);
						break;
					}
				}
			}
			break;
		case Event_Trigger.ResearchCompleted:
			Research.Single single = (Research.Single)obj;
			switch (single.Name) {
			// Each of these research completions upgrades once, and each upgrade spawns one
			// airship.
			case "sTier2":
			case "sTier3":
			case "sTier4": Upgrade(); break;
			}
			break;
		}
	}

	/// <summary>
	/// Is called on an AirshipConstruction.FinishedConstructing()
	/// Checks if there is another building in the quque and immediatelly sends the airship there
	/// </summary>
	/// <param name="airship">FinishedConstructing airship</param>
	public void AirshipConstruction_FinishedConstructing(AirshipConstruction airship) {
		// The oldest queued building is served first. An empty queue leaves the airship where it
		// is.
		if (constructionQueue.Count > 0) {
			airship.SendTo(constructionQueue[0]);
			constructionQueue.RemoveAt(0);
		}
	}

	/// <summary>
	/// Returns false, this building can't be demolished
	/// </summary>
	protected override bool CanDemolish() {
		return false;
	}

	/// <summary>
	/// The Building positions needed for building area detection
	/// </summary>
	public static List<Pathfinding.Pos> GetBuildPositions() {
		return Building.GetPositionsFromParams(new int[] {
			0, 0, 1, 0, 2, 0, 3, 0,
			0, 1, 1, 1, 2, 1, 3, 1,
			0, 2, 1, 2, 2, 2, 3, 2,
			0, 3, 1, 3, 2, 3, 3, 3,
		});
	}

	/// <summary>
	/// Returns the saved string of the Building, used to Save the game
	/// </summary>
	public override string Save() {
		// Load reads these fields by index, so the order x, y, tier, goods must stay the same. The
		// separator must not appear in any field.
		string[] arr = {
			""+x,
			""+y,
			""+tier,
			Save_Dictionary(),
		};
		return string.Join("#CONSTRUCTION#", arr);
	}

	/// <summary>
	/// Builds the Building based on a save string
	/// </summary>
	public static Building_Construction Load(string save) {
		if (save == string.Empty) return null;
		string[] arr = save.Split(new string[]{"#CONSTRUCTION#"}, System.StringSplitOptions.None);
		
		int x = int.Parse(arr[0]);
		int y = int.Parse(arr[1]);
		
		Building_Construction construction = (Building_Construction)Building.Build(Type.Construction, x, y, Layout.Down, false, null, true, true);
		// The tier is set before the goods are restored, so the tier-based caps are already in
		// place.
		construction.SetUpgradeTier(int.Parse(arr[2]));
		construction.Load_Dictionary(arr[3]);
		return construction;
	}
}

using UnityEngine;
using System;
using System.Collections.Generic;

using myNameSpace;
using Random = UnityEngine.Random;

/// <summary>
/// Building that moves Goods around it's Delivery Storage
/// The Delivery Storage is a regular storage that uses units to move goods around
/// </summary>
public class Building_Delivery : Building {

	public static List<Building_Delivery> instanceList;
	public static Building_Delivery instance;

	public static void Init_Static() {
		instanceList = new List<Building_Delivery>();
	}
	
	// ================== INSTANCE CODE ==================
	
	public Building_Storage linkedStorage;

	/// <summary>
	/// Basic constructor
	/// </summary>
	/// <param name="x">X position in the world</param>
	/// <param name="y">Y position in the world</param>
	/// <param name="islandId">Id of the Island the building is on</param>
	public Building_Delivery(int x, int y, int islandId) : base(Type.Delivery, x, y, Layout.Down, islandId) {
		instanceList.Add(this);
		// Each new delivery building overwrites this.
		instance = this;
		Name = string.Empty+type;
		deliverTimerDelay = 9;
		specialPositions.Add(new SpecialPosition(new Pathfinding.Pos(x - 1, y + 1), SpecialPosition.Dir.Right, SpecialPosition.Type.Input));
		RepositionSpecialPositions();
		// At least one Building_Storage must already exist, or this throws
		// ArgumentOutOfRangeException. The starting goods go into that storage, not into this
		// building.
		linkedStorage = Building_Storage.instanceList[0];
		for (int i = 0; i < Scenario_Info.sMapBuildings.deliveryStorageGoods.Length; i++) {
			linkedStorage.AddGoods(Scenario_Info.sMapBuildings.deliveryStorageGoods[i]);
		}

		// Two transporters at the start; the created objects are not kept here.
		new UnitDeliveryTransporter();
		new UnitDeliveryTransporter();
		UnitDeliveryTransporter.SetSpeedAll();
		SetupMaxGoods();
	}

	/// <summary>
	/// Sets the building level and adds new Delivery Transporters
	/// </summary>
	/// <param name="tier"></param>
	private void SetUpgradeTier(int tier) {
		this.tier = tier;
		// Adds tier+1 transporters when tier is 1 or more. Example: loading tier 2 gives 2 + 3 =
		// 5.
		if (tier >= 1) {
			new UnitDeliveryTransporter();
		}
		for (int i = 0; i < tier; i++) {
			new UnitDeliveryTransporter();
		}
		SetupDeliveryTimers();
		UnitDeliveryTransporter.SetSpeedAll();
	}

	/// <summary>
	/// Setup up timers, on each upgrade it goes faster
	/// </summary>
	private void SetupDeliveryTimers() {
		// Tier 0 keeps the 9 from the constructor.
		switch (tier) {
		case 1: deliverTimerDelay = 5; break;
		case 2: deliverTimerDelay = 3; break;
		case 3: deliverTimerDelay = 2; break;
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
	/// Blocks adding goods
	/// </summary>
	public override void AddGoods(GoodsType goodsType, int amt = 1) {
		// Can't add goods, always 0!
	}

	/// <summary>
	/// Returns the cost of the upgrade
	/// </summary>
	public override Structs.Cost GetUpgradeCost() {
		switch (tier) {
		// Tiers outside 0-2 return the first upgrade cost.
		default:
		case 0: return Scenario_Info.costs.delivery.upgradeCost1;
		case 1: return Scenario_Info.costs.delivery.upgradeCost2;
		case 2: return Scenario_Info.costs.delivery.upgradeCost3;
		}
	}

	/// <summary>
	/// Upgrades the Building
	/// </summary>
	public override void Upgrade() {
		base.Upgrade();
		// Adds the transporters between the previous tier and the tier base.Upgrade leaves.
		new UnitDeliveryTransporter();
		if (tier == 1) new UnitDeliveryTransporter();
		SetupDeliveryTimers();
		UnitDeliveryTransporter.SetSpeedAll();
		// Tiers count from 0, so tier 2 is the third tier.
		if (tier == 2) Steamworks_Stats.TryAchievement("upgradeDeliveryTier3");
	}
	
	/// <summary>
	/// Setups the Max Goods for Input
	/// </summary>
	private void SetupMaxGoods() {
		foreach (GoodsType goodsType in GoodsType.GetAll()) {
			// Every goods type gets a cap of 999.
			dicGoodsMax[goodsType] = 999;
		}
	}

	/// <summary>
	/// Returns false, the building has no output
	/// </summary>
	public override bool CanHaveManualOutput() {
		return false;
	}

	/// <summary>
	/// Returns false, the building has no Input
	/// </summary>
	public override bool CanHaveManualInput() {
		return false;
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
		// Only position and tier are saved; this building holds no goods.
		string[] arr = {
			""+x,
			""+y,
			""+tier
		};
		return string.Join("#DELIVERY#", arr);
	}
	
	/// <summary>
	/// Builds the Building based on a save string
	/// </summary>
	public static Building_Delivery Load(string save) {
		// Pathfinding is refreshed even when the save is empty.
		MapManager.RefreshPathfinding();
		if (save == string.Empty) return null;
		string[] arr = save.Split(new string[]{"#DELIVERY#"}, System.StringSplitOptions.None);
		
		int x = int.Parse(arr[0]);
		int y = int.Parse(arr[1]);
		
		Building_Delivery delivery = (Building_Delivery)Building.Build(Type.Delivery, x, y, Layout.Down, false, null, true, true);
		delivery.SetUpgradeTier(int.Parse(arr[2]));
		return delivery;
	}

}

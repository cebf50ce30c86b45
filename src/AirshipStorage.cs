/*
 * Runs a cargo airship that shuttles goods between two buildings, one unit per loading tick. Spawn
 * and Load create the prefab, add this component and wire its click handler. The route Setup
 * stores the endpoints and the goods split into single units; Update then flies the ship, and
 * NextState cycles NewRoute→Grabbing→Going→Dropping→Back→Grabbing. Grabbing and dropping run in
 * Event_Callback on each Time_Tick_LoadingUnloading event, and demolishing either endpoint clears
 * the route. Every instance sits in the static instanceList, which Init_Static must create before
 * any spawn or load, and Save and Load use it to write and rebuild all ships.
 */
using UnityEngine;
using System.Collections.Generic;
using myNameSpace;

public class AirshipStorage : MonoBehaviour {


	/// <summary>
	/// Registry of all ships; Setup and Load_Instance append to it, and each ship's default Name
	/// takes its count at that moment.
	/// </summary>
	public static List<AirshipStorage> instanceList;


	public string Name;
	
	Building from;
	Building to;

	GoodsGroup goodsGroup;
	/// <summary>
	/// The route's goods group split into single units; TryGrabGoods cycles through it with
	/// grabIndex.
	/// </summary>
	Goods[] goodsSingle;

	GoodsGroup carrying;
	int carryingAmt;
	/// <summary>
	/// Current hold limit, kept between 1 and storageMaxTotal by AddStorageMax and DelStorageMax.
	/// </summary>
	int storageMax;

	State state;

	int grabIndex;
	int dropIndex;

	bool skipUnavailable;
	bool skipUndeliverable;
	bool waitUntilFull;

	public int tier;
	int tierMax = 2;

	float speed = 30f;
	int storageMaxTotal = 20;

	/// <summary>
	/// grabIndex at the start of the current grab tick; TryGrabGoods stops skipping once the index
	/// wraps back to it.
	/// </summary>
	int firstGrabIndex;
	/// <summary>
	/// Counts grab ticks that got nothing; at 50 the ship switches to the mini visual.
	/// </summary>
	int idleCounter;

	SpriteRenderer shadowSprite;
	SpriteRenderer airshipSprite;

	Vector3 toDir;
	Vector3 fromDir;
	Vector3 toPos;
	Vector3 fromPos;

	public bool isMini;

	enum State {Idle, Going, Back, Grabbing, Dropping, NewRoute};

	static Color white = new Color(1f, 1f, 1f, 1f);
	static Color trans = new Color(1f, 1f, 1f, 0.3f);


	public static void Init_Static () {
		instanceList = new List<AirshipStorage> ();
	}

	public static AirshipStorage Spawn (Vector3 pos) {

		Transform airshipTransform = Instantiate (Resource_Loader.Load ("pfAirshipStorage", null));
		AirshipStorage airshipStorage = airshipTransform.gameObject.AddComponent<AirshipStorage> ();
		airshipStorage.Setup (pos);

		// Clicks are ignored while the pointer is over UI or build mode is busy.
		airshipTransform.GetComponent<Button_Sprite> ().ClickFunc = () => {

			if (UICanvas.IsPointerOverGameObject ()) return;

			if (!GameHandler.IsBuildModeIdle()) return;

			Window_AirshipStorage.Show (airshipStorage);
		};

		return airshipStorage;
	}



	void Setup (Vector3 pos) {

		instanceList.Add (this);

		Name = "Airship Storage " + instanceList.Count;

		from = null;
		to = null;
		goodsGroup = null;
		goodsSingle = null;

		storageMax = storageMaxTotal;

		state = State.Idle;

		// Ship and both route endpoints share z = -3, so Update's distance checks can reach zero.
		pos.z = -3f;
		transform.position = pos;

		grabIndex = 0;
		dropIndex = 0;

		carrying = new GoodsGroup ();
		carryingAmt = 0;


		airshipSprite = transform.Find ("Airship").GetComponent<SpriteRenderer>();

		Event_Speaker.Add_Listener (Event_Callback, "AirshipStorage");
	}

	/// <summary>
	/// grabIndex is kept if it still fits the new goods list, otherwise reset. The NewRoute state
	/// flies the ship from wherever it is to the source building.
	/// </summary>
	public void Setup (Building from, Building to, GoodsGroup goodsGroup, bool skipUnavailable, bool skipUndeliverable) {
		
		this.from = from;
		this.to = to;
		this.goodsGroup = goodsGroup;
		this.skipUnavailable = skipUnavailable;
		this.skipUndeliverable = skipUndeliverable;
		goodsSingle = goodsGroup.GetListSingleUnits ();

		if (grabIndex >= goodsSingle.Length) grabIndex = 0;

		toPos = to.GetAirshipPosition ();
		toPos.z = -3f;
		fromPos = from.GetAirshipPosition ();
		fromPos.z = -3f;

		toDir = (toPos - fromPos).normalized;
		fromDir = (fromPos - toPos).normalized;

		state = State.NewRoute;

		SetVisualFull ();
	}

	public Vector3 GetCenterWorldPosition () {
		return transform.position;
	}

	/// <summary>
	/// Only tiers 1 and 2 change anything. storageMax is raised only if it sat at the previous full
	/// cap (20→30, 30→50), so a limit the player lowered is kept.
	/// </summary>
	void SetUpgradeTier (int tier) {
		this.tier = tier;

		switch (tier) {
		case 1:
			Steamworks_Stats.TryAchievement ("upgradeAirshipTier2");

			speed = 38f;
			storageMaxTotal = 30;

			if (storageMax == 20) storageMax = 30;
			
			transform.Find ("Airship").GetComponent<SpriteRenderer>().sprite = SpriteHolder.i.airshipStorage_Tier3;
			break;
		case 2:
			speed = 45f;
			storageMaxTotal = 50;

			if (storageMax == 30) storageMax = 50;

			transform.Find ("Airship").GetComponent<SpriteRenderer>().sprite = SpriteHolder.i.airshipStorage_Tier4;
			break;
		}
	}

	public bool IsIdle () {
		return state == State.Idle;
	}

	private void SetVisualMini () {
		if (!isMini) {
			isMini = true;

			transform.Find("Airship").localPosition = new Vector2 (-21.5f, -20f);
			transform.Find("Airship").localScale = new Vector3 (0.7f, 0.7f);
			GetComponent<BoxCollider2D> ().center = new Vector3 (-20.8f, -17.8f);

			airshipSprite.color = white;

		}
	}

	private void TryResetMini () {
		if (isMini) {
			isMini = false;

			transform.Find("Airship").localPosition = new Vector2 (0f, 9.36f);
			transform.Find("Airship").localScale = new Vector3 (1f, 1f);
			GetComponent<BoxCollider2D> ().center = new Vector3 (0f, 9f);
		}
	}

	private void SetVisualFull () {
		TryResetMini ();

		airshipSprite.color = white;
	}

	private void SetVisualTrans () {
		TryResetMini ();

		airshipSprite.color = trans;
	}
	
	public bool HasRoute () {
		return from != null;
	}

	public Structs.RouteInfo GetRouteInfo () {
		return new Structs.RouteInfo (from, to, goodsGroup);
	}

	public string GetTierString () {
		return "" + (tier + 1);
	}

	/// <summary>
	/// Tier 0 gives upgradeCost1 and tier 1 gives upgradeCost2; any other tier falls back to
	/// upgradeCost1, though CanUpgrade already rejects tier 2.
	/// </summary>
	public Structs.Cost GetUpgradeCost () {
		switch (tier) {
		case 0: return Scenario_Info.costs.airship.upgradeCost1;
		case 1: return Scenario_Info.costs.airship.upgradeCost2;
		}

		return Scenario_Info.costs.airship.upgradeCost1;
	}

	public bool CanUpgradeIgnoreCosts () {
		return Research.CanUpgrade (tier) && tier < tierMax;
	}

	public bool CanUpgrade () {
		return Research.CanUpgrade (tier) && tier < tierMax && GameState.CanAffordCost (GetUpgradeCost ());
	}

	public bool TryUpgrade () {
		if (CanUpgrade ()) {
			GameState.SpendCost (GetUpgradeCost (), Money_Event.AirshipStorage_Upgraded);
			Upgrade ();

			return true;
		}

		return false;
	}

	public void Upgrade () {
		SetUpgradeTier (tier + 1);

		Event_Speaker.Broadcast (Event_Trigger.AirshipStorage_Upgraded, this);
	}


	void DestroyRoute () {
		from = null;
		to = null;
		goodsGroup = null;
		goodsSingle = null;

		state = State.Idle;
		SetVisualTrans ();
	}

	/// <summary>
	/// Handles route teardown on demolition and the per-tick loading and unloading work for the
	/// Grabbing and Dropping states.
	/// </summary>
	void Event_Callback (Event_Trigger trigger, object obj) {
		switch (trigger) {
			case Event_Trigger.Building_Demolished:
				Building building = (Building)obj;
				if (building == from || building == to) {
					DestroyRoute ();
				}

				break;
			case Event_Trigger.Time_Tick_LoadingUnloading:
				switch (state) {
				case State.Grabbing:
					// Recorded so a skipping TryGrabGoods can stop after one full pass over the
					// goods list.
					firstGrabIndex = grabIndex;

					Goods grabbedGoods;
					if (TryGrabGoods (out grabbedGoods)) {
						idleCounter = 0;
						SetVisualTrans ();

						carrying.AddGoods (grabbedGoods);
						carryingAmt++;
						// The ship leaves once it reaches its own limit or the destination's
						// maximum goods.
						if (carryingAmt >= storageMax || carryingAmt >= to.GetMaxGoods ()) {
							NextState ();
						}

						Event_Speaker.Broadcast (Event_Trigger.AirshipStorage_GrabGoods, this);
					} else {
						// If a grab fails, the ship departs with a partial load unless
						// waitUntilFull is set. An empty ship keeps waiting and counts idle ticks
						// instead.
						if (carryingAmt > 0 && !waitUntilFull) {
							NextState ();
						} else {
							idleCounter++;
							if (idleCounter >= 50) {
								SetVisualMini ();
							}
						}
					}

					
					break;
				case State.Dropping:
					// Drops at most one unit per tick: the first carried goods the destination
					// accepts is removed, then the loop breaks.
					Goods[] goodsArr = carrying.GetList();
					bool foundDrop = false;

					for (int i = 0; i < goodsArr.Length; i++) {
						if (to.TryAddGoods (goodsArr[i])) {
							carrying.Remove (goodsArr [i]);
							carryingAmt--;

							foundDrop = true;

							if (carryingAmt <= 0) {
								NextState ();
							}

							Event_Speaker.Broadcast (Event_Trigger.AirshipStorage_DropGoods, this);

							break;
						}
					}

					// If nothing was accepted, a full hold keeps waiting at the destination. A
					// partial hold returns to the source with its leftovers; for example, 5 of 20
					// goods refused flies back carrying 5, and those count against the next grab.
					if (!foundDrop) {
						if (carryingAmt >= storageMax || carryingAmt >= to.GetMaxGoods ()) {

						} else {
							NextState ();
						}
					}

					break;



				}


				break;
		}
	}

	public int GetStorageMax () {
		return storageMax;
	}

	public int GetStorageMaxTotal () {
		return storageMaxTotal;
	}

	public void AddStorageMax (int amt = 1) {
		storageMax += amt;

		// A total of exactly 6 is set back to 5. So one step up from 5 leaves it at 5, and 4 + 2
		// also lands on 5.
		if (storageMax == 6) storageMax = 5;

		if (storageMax > storageMaxTotal) {
			storageMax = storageMaxTotal;
		}

		CheckIfStorageMaxed ();
	}

	public void DelStorageMax (int amt = 1) {
		storageMax -= amt;
		if (storageMax <= 0) storageMax = 1;

		CheckIfStorageMaxed ();
	}

	/// <summary>
	/// Lowering the limit while grabbing sends the ship off at once if its hold already meets the
	/// new limit.
	/// </summary>
	void CheckIfStorageMaxed () {
		if (state == State.Grabbing && carryingAmt >= storageMax) {
			NextState ();
		}
	}

	public int GetCarryingAmount (GoodsType goodsType) {
		if (carrying == null) return 0;

		return carrying.GetAmount (goodsType);
	}

	/// <summary>
	/// Checks that the destination could take this unit plus all goods of that type already
	/// carried, then tries to take one unit from the source. On success, grabIndex advances
	/// round-robin. On failure with the matching skip flag, it advances and recurses until it is
	/// back at firstGrabIndex. For example, with 3 goods all unavailable and a start of 1, it tries
	/// 1, 2 and 0, then returns false.
	/// </summary>
	public bool TryGrabGoods (out Goods grabbedGoods) {
		Goods goods = goodsSingle [grabIndex];
		Goods goodsCloneAmount = goods.Clone ();
		goodsCloneAmount.amt += carrying.GetAmount (goods.type);
		if (to.CanAddGoods (goodsCloneAmount)) {
			if (from.TryGrabGoods (goods)) {
				grabbedGoods = goods.Clone ();

				if (goodsSingle.Length > 0) {
					grabIndex = (grabIndex + 1) % goodsSingle.Length;
				}

				return true;
			} else {
				grabbedGoods = null;

				if (skipUnavailable) {
					grabIndex = (grabIndex + 1) % goodsSingle.Length;

					if (firstGrabIndex == grabIndex) {
						return false;
					} else {
						return TryGrabGoods (out grabbedGoods);
					}
					//skip this and try next one
				} else {
					return false;
				}
			}
		} else {
			grabbedGoods = null;

			if (skipUndeliverable) {
				grabIndex = (grabIndex + 1) % goodsSingle.Length;

				if (firstGrabIndex == grabIndex) {
					return false;
				} else {
					return TryGrabGoods (out grabbedGoods);
				}


				//skip this and try next one
			} else {
				return false;
			}


		}
	}

	

	/// <summary>
	/// Moves the ship each frame along its current leg; Idle, Grabbing and Dropping do not move it.
	/// </summary>
	void Update () {
		
		switch (state) {
		
		case State.Idle:

			break;
		
		case State.Going:

			float distance = Vector3.Distance (transform.position, toPos);

			transform.position += toDir * speed * Time.deltaTime;

			float distanceAfter = Vector3.Distance (transform.position, toPos);
			// Arrival means being within 0.1 or having stepped past the target (distance grew),
			// then snapping to it. For example, a 0.6 step from 0.4 away ends 0.2 past the target,
			// so the ship snaps.
			if (distanceAfter < 0.1f || distanceAfter > distance) {
				transform.position = toPos;

				NextState ();
			}

			break;
		
		case State.Back:

			distance = Vector3.Distance (transform.position, fromPos);

			transform.position += fromDir * speed * Time.deltaTime;

			distanceAfter = Vector3.Distance (transform.position, fromPos);
			if (distanceAfter < 0.1f || distanceAfter > distance) {
				transform.position = fromPos;

				NextState ();
			}

			break;
		
		case State.NewRoute:

			distance = Vector3.Distance (transform.position, fromPos);

			// The direction is recomputed every frame because this leg starts at the ship's old
			// position, not at a route endpoint.
			Vector3 newDir = (fromPos - transform.position).normalized;

			transform.position += newDir * speed * Time.deltaTime;

			distanceAfter = Vector3.Distance (transform.position, fromPos);
			if (distanceAfter < 0.1f || distanceAfter > distance) {
				transform.position = fromPos;

				NextState ();
			}

			break;

		}
		
	}

	/// <summary>
	/// The sprite is opaque while flying and translucent while loading. Idle has no transition.
	/// </summary>
	void NextState () {

		switch (state) {
		case State.Going:
			SetVisualTrans ();

			state = State.Dropping;
			dropIndex = 0;
			break;
		case State.Back:
		case State.NewRoute:
			SetVisualTrans ();

			idleCounter = 0;
			state = State.Grabbing;
			break;
		case State.Grabbing:
			SetVisualFull ();
			state = State.Going;
			break;

		case State.Dropping:
			SetVisualFull ();
			state = State.Back;
			break;
		}
	}


	public static string SaveAll () {
		return MyUtils.Save_List (instanceList, (AirshipStorage single) => {
			return single.Save ();
		}, "#AIRSHIPSTORAGEALL#");
	}

	public static void LoadAll (string save) {
		MyUtils.Load_List (save, (string str) => {
			return Load (str);
		}, "#AIRSHIPSTORAGEALL#");

	}

	/// <summary>
	/// The field order must match the indices Load_Instance reads; a null group is saved as an
	/// empty string.
	/// </summary>
	public string Save () {

		string[] strArr = new string[] {
			goodsGroup == null ? "" : goodsGroup.Save (),
			carrying == null ? "" : carrying.Save (),
			"" + state,
			"" + carryingAmt,

			"" + storageMaxTotal,
			"" + storageMax,

			"" + grabIndex,
			"" + dropIndex,

			skipUnavailable ? "1" : "0",
			skipUndeliverable ? "1" : "0",
			waitUntilFull ? "1" : "0",
			"" + tier,
			"" + firstGrabIndex,

			"" + MyUtils.Save_Index (Building.instanceList, from),
			"" + MyUtils.Save_Index (Building.instanceList, to),

			MyUtils.Save_Vector3 (transform.position)

		};

		return string.Join ("#AIRSHIPSTORAGE#", strArr);
	}

	public static AirshipStorage Load (string save) {
		// An empty entry yields no ship.
		if (save == "") return null;

		Transform airshipTransform = Instantiate (Resource_Loader.Load ("pfAirshipStorage", null));
		AirshipStorage airshipStorage = airshipTransform.gameObject.AddComponent<AirshipStorage> ();
		airshipStorage.Load_Instance (save);

		airshipTransform.GetComponent<Button_Sprite> ().ClickFunc = () => {
			if (UICanvas.IsPointerOverGameObject ()) return;

			if (!GameHandler.IsBuildModeIdle()) return;

			Window_AirshipStorage.Show (airshipStorage);
		};

		return airshipStorage;
	}

	/// <summary>
	/// Restores the fields by position, registers the ship and defers building lookups until
	/// SaveLoad.LinkReferences fires.
	/// </summary>
	void Load_Instance (string save) {
		instanceList.Add (this);

		string[] strArr = save.Split(new string[]{"#AIRSHIPSTORAGE#"}, System.StringSplitOptions.None);

		Name = "Airship Storage " + instanceList.Count;

		goodsGroup = GoodsGroup.Load (strArr [0]);
		carrying = GoodsGroup.Load (strArr [1]);

		state = MyUtils.GetEnumFromString<State> (strArr [2]);
		carryingAmt = int.Parse (strArr [3]);
		storageMaxTotal = int.Parse (strArr [4]);
		storageMax = int.Parse (strArr [5]);

		grabIndex = int.Parse (strArr [6]);
		dropIndex = int.Parse (strArr [7]);

		skipUnavailable = strArr [8] == "1";
		skipUndeliverable = strArr [9] == "1";
		waitUntilFull = strArr [10] == "1";

		// SetUpgradeTier recomputes speed, storageMaxTotal and the sprite from the tier, replacing
		// the parsed total.
		SetUpgradeTier (int.Parse (strArr [11]));
		firstGrabIndex = int.Parse (strArr [12]);

	
		transform.position = MyUtils.Load_Vector3 (strArr [15]);

		airshipSprite = transform.Find ("Airship").GetComponent<SpriteRenderer>();

		// Only the loading states restore the translucent look.
		switch (state) {
		case State.Grabbing:
		case State.Dropping:
			SetVisualTrans ();
			break;
		}

		Event_Speaker.Add_Listener (Event_Callback, "AirshipStorage");

		// Resolves the building indices captured in strArr. Then it rebuilds goodsSingle,
		// positions and directions from the buildings, since those are not saved.
		SaveLoad.LinkReferences += () => {

			if (strArr[13] != "-1" && strArr[14] != "-1") {
				from = Building.instanceList [int.Parse (strArr [13])];
				to = Building.instanceList [int.Parse (strArr [14])];

				goodsSingle = goodsGroup.GetListSingleUnits ();

				toPos = to.GetAirshipPosition ();
				toPos.z = -3f;
				fromPos = from.GetAirshipPosition ();
				fromPos.z = -3f;

				toDir = (toPos - fromPos).normalized;
				fromDir = (fromPos - toPos).normalized;
			} else {

				// An index of "-1" for either endpoint means the route is cleared and the ship
				// left idle and translucent.
				Debug.Log ("Airship bugged! " + strArr [13] + " " + strArr [14]);
				DestroyRoute ();
			}



		};
	}
}

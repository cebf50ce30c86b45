using UnityEngine;

/// <summary>
/// Airship of a Building_Main crafter slot. It flies from the slot to a storage or port, takes one
/// input Goods there, flies back and hands it to the slot, then is destroyed.
/// </summary>
public class AirshipMain : MonoBehaviour {

	private static Transform pfAirshipMain;

	private enum State { Going, Back }

	private State state;
	private Building sendBuilding;
	private Goods goods;
	private int slotIndex;
	private bool hasGoods;
	private Vector3 homePos;

	public static void Init_Static() {
		pfAirshipMain = Resource_Loader.Load("pfAirshipMain", null);
	}

	public static AirshipMain Spawn(Building sendBuilding, Goods goods, int slotIndex) {
		Transform airshipTransform = Instantiate(pfAirshipMain);
		AirshipMain airshipMain = airshipTransform.gameObject.AddComponent<AirshipMain>();
		airshipMain.sendBuilding = sendBuilding;
		airshipMain.goods = goods;
		airshipMain.slotIndex = slotIndex;
		airshipMain.homePos = Building_Main.instance.GetInnerCrafterPosition(slotIndex);
		airshipMain.homePos.z = -3f;
		airshipTransform.position = airshipMain.homePos;
		airshipMain.state = State.Going;
		return airshipMain;
	}

	/// <summary>
	/// Turns back at once. Goods already on board still come back, and the slot, no longer used,
	/// drops them.
	/// </summary>
	public void GoBackCancelBlueprint() {
		state = State.Back;
	}

	private void Update() {
		switch (state) {
			case State.Going:
				if (AirshipConstruction.FlyTo(transform, sendBuilding.GetAirshipPosition())) {
					// A building demolished meanwhile hands out nothing.
					hasGoods = !sendBuilding.isDemolished && sendBuilding.TryGrabGoods(goods);
					state = State.Back;
				}
				break;
			case State.Back:
				if (AirshipConstruction.FlyTo(transform, homePos)) {
					if (hasGoods) {
						Building_Main.instance.AirshipReturned(slotIndex, this, goods);
					} else {
						Building_Main.instance.AirshipReturnedEmptyHanded(slotIndex, this, goods);
					}
					Destroy(gameObject);
				}
				break;
		}
	}
}

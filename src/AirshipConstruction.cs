using UnityEngine;

/// <summary>
/// Construction airship of Building_Construction. The building's goods were spent when it was
/// placed, so the airship carries no storage: it flies to the queued building, builds it there,
/// and then flies home unless Building_Construction sends it straight on to the next one.
/// </summary>
public class AirshipConstruction : MonoBehaviour {

	private static Transform pfAirshipConstruction;

	private const float SPEED = 40f;
	private const float CONSTRUCTION_TIME = 2f;

	private enum State { Idle, Going, Constructing, Back }

	private State state;
	private Building building;
	private Vector3 homePos;
	private float constructionTimer;

	public static void Init_Static() {
		pfAirshipConstruction = Resource_Loader.Load("pfAirshipConstruction", null);
	}

	/// <summary>
	/// Docks at Building_Construction.instance's airship position.
	/// </summary>
	public static AirshipConstruction Spawn() {
		Transform airshipTransform = Instantiate(pfAirshipConstruction);
		AirshipConstruction airshipConstruction = airshipTransform.gameObject.AddComponent<AirshipConstruction>();
		airshipConstruction.homePos = Building_Construction.instance.GetAirshipPosition();
		airshipConstruction.homePos.z = -3f;
		airshipTransform.position = airshipConstruction.homePos;
		airshipConstruction.state = State.Idle;
		return airshipConstruction;
	}

	public bool IsIdle() {
		return state == State.Idle;
	}

	/// <summary>
	/// A returning airship can be sent too.
	/// </summary>
	public bool CanBeSent() {
		return state == State.Idle || state == State.Back;
	}

	public bool IsGoingTo(Building building) {
		return this.building == building;
	}

	public void SendTo(Building building) {
		this.building = building;
		state = State.Going;
	}

	public void CancelSendTo() {
		building = null;
		state = State.Back;
	}

	private void Update() {
		switch (state) {
			case State.Going:
				if (FlyTo(transform, building.GetAirshipPosition())) {
					constructionTimer = CONSTRUCTION_TIME;
					state = State.Constructing;
				}
				break;
			case State.Constructing:
				constructionTimer -= Time.deltaTime;
				if (constructionTimer <= 0f) {
					FinishConstructing();
				}
				break;
			case State.Back:
				if (FlyTo(transform, homePos)) {
					state = State.Idle;
				}
				break;
		}
	}

	/// <summary>
	/// Moves the airship toward pos at SPEED and returns true once there; AirshipMain flies the same way.
	/// </summary>
	public static bool FlyTo(Transform transform, Vector3 pos) {
		pos.z = -3f;
		float step = SPEED * Time.deltaTime;
		if (Vector3.Distance(transform.position, pos) <= step) {
			transform.position = pos;
			return true;
		}
		transform.position += (pos - transform.position).normalized * step;
		return false;
	}

	private void FinishConstructing() {
		Building constructed = building;
		building = null;
		// Heads home unless the callback below sends it to the next queued building.
		state = State.Back;
		constructed.UnderConstructionComplete();
		Building_Construction.instance.AirshipConstruction_FinishedConstructing(this);
	}
}

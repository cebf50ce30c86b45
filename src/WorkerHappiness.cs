using UnityEngine;

/// <summary>
/// Worker happiness, shown to the player as reputation, from 0 to 100. It changes once a day, on
/// the maintenance tick.
/// </summary>
public static class WorkerHappiness {

	public static int happiness;

	// Below this, labs and research crafters are put to sleep and cannot be woken.
	private const int LAB_CRAFTERS_THRESHOLD = 50;
	// Below this, researcher houses collapse (GameState demolishes one every third day).
	private const int RESEARCHER_HOUSE_THRESHOLD = 40;

	public static void Init() {
		happiness = 100;
	}

	/// <summary>
	/// Each starving house costs 2 points a day, unpaid workers up to 10 (all workers unpaid).
	/// With everyone fed and paid it recovers 1 point a day. The contractors' effect is added on
	/// top.
	/// </summary>
	public static void TickHappiness(int starvingCount, int angryWorkers, int workerCount, int contractorHappinessEffect) {
		int change = contractorHappinessEffect;
		if (starvingCount > 0) {
			change -= starvingCount * 2;
		}
		if (angryWorkers > 0) {
			change -= Mathf.CeilToInt(10f * angryWorkers / workerCount);
		}
		if (starvingCount == 0 && angryWorkers == 0) {
			change += 1;
		}
		happiness = Mathf.Min(100, Mathf.Max(0, happiness + change));

		if (happiness < LAB_CRAFTERS_THRESHOLD) {
			GameState.PauseLabAndCrafters();
		}
		if (happiness < RESEARCHER_HOUSE_THRESHOLD) {
			GameState.DemolishResearcherHouse();
		}
	}

	public static bool CanEnableLabCrafters() {
		return happiness >= LAB_CRAFTERS_THRESHOLD;
	}

	public static string Save() {
		return string.Empty + happiness;
	}

	public static void Load(string save) {
		happiness = int.Parse(save);
	}
}

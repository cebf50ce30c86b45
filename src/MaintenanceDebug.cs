using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug panel of GameState.CalcMaintenance: per worker kind, the upkeep charged (used workers in
/// full, idle ones at 30 percent), that of the used workers and that of all of them.
/// </summary>
public class MaintenanceDebug : MonoBehaviour {

    private static MaintenanceDebug instance;

    private void Awake() {
        instance = this;
    }

    public static void Setup(Structs.WorkerTypesInt addDiff, Structs.WorkerTypesInt used, Structs.WorkerTypesInt maintenance) {
        instance.SetRow("Workers", addDiff.workerCount, used.workerCount, maintenance.workerCount);
        instance.SetRow("Researchers", addDiff.researcherCount, used.researcherCount, maintenance.researcherCount);
        instance.SetRow("Engineers", addDiff.engineerCount, used.engineerCount, maintenance.engineerCount);
        instance.SetRow("Experts", addDiff.expertCount, used.expertCount, maintenance.expertCount);
    }

    private void SetRow(string name, int charged, int used, int full) {
        transform.Find(name).GetComponent<Text>().text = name + ": " + charged + " (used " + used + ", all " + full + ")";
    }
}

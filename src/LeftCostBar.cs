using UnityEngine;

/// <summary>
/// The cost of colonising the island under the mouse, each part red while it is missing (see
/// CostBar.SetCost). One object in the canvas's "LeftBar" panel; it starts hidden.
/// </summary>
public class LeftCostBar : MonoBehaviour {

    private static LeftCostBar instance;

    private void Awake() {
        instance = this;
        gameObject.SetActive(false);
    }

    public static void Show(Structs.Cost cost) {
        instance.gameObject.SetActive(true);
        CostBar.SetCost(instance.transform, cost);
    }

    public static void Hide() {
        instance.gameObject.SetActive(false);
    }
}

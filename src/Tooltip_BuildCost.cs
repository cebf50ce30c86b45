using UnityEngine;

/// <summary>
/// Build-button tooltip: the building's name over its build cost. One shared object on the game
/// canvas.
/// </summary>
public class Tooltip_BuildCost : MonoBehaviour {

    private static Tooltip_BuildCost instance;

    private void Awake() {
        instance = this;
        gameObject.SetActive(false);
    }

    private void Update() {
        Tooltip_UI.FollowMouse(transform, Vector3.zero);
    }

    public static void AddTip(Transform target, string title, Structs.Cost cost) {
        Tooltip_UI.AddHover(target, () => {
            Tooltip_UI.Show(instance.transform, Tooltip_UI.JoinLines(title, Tooltip_Cost.GetCostString(cost)), Vector3.zero);
        }, () => instance.gameObject.SetActive(false));
    }
}

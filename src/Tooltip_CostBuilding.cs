using UnityEngine;

/// <summary>
/// Cost tooltip that follows the mouse while a building or route is being placed. One shared
/// object on the game canvas.
/// </summary>
public class Tooltip_CostBuilding : MonoBehaviour {

    private static Tooltip_CostBuilding instance;

    private Vector3 offset;

    private void Awake() {
        instance = this;
        gameObject.SetActive(false);
    }

    private void Update() {
        Tooltip_UI.FollowMouse(transform, offset);
    }

    public static void ShowTip(Structs.Cost cost) {
        ShowTip(cost, null, null, Vector3.zero);
    }

    /// <summary>
    /// offset moves the tooltip from the mouse, in canvas units.
    /// </summary>
    public static void ShowTip(Structs.Cost cost, Goods[] inputs, Goods[] outputs, Vector3 offset) {
        instance.offset = offset;
        Tooltip_UI.Show(instance.transform, Tooltip_UI.JoinLines(Tooltip_Cost.GetCostString(cost), Tooltip_RecipeCost.GetRecipeString(inputs, outputs)), offset);
    }

    public static void HideTip() {
        instance.gameObject.SetActive(false);
    }
}

using UnityEngine;

/// <summary>
/// Crafter build-button tooltip: the recipe's name, its inputs and outputs, and the build cost.
/// One shared object on the game canvas.
/// </summary>
public class Tooltip_RecipeCost : MonoBehaviour {

    private static Tooltip_RecipeCost instance;

    private void Awake() {
        instance = this;
        gameObject.SetActive(false);
    }

    private void Update() {
        Tooltip_UI.FollowMouse(transform, Vector3.zero);
    }

    /// <summary>
    /// inputs is null for harvesters, which gather their outputs.
    /// </summary>
    public static void AddTip(Transform target, string title, Structs.Cost cost, Goods[] inputs, Goods[] outputs) {
        Tooltip_UI.AddHover(target, () => {
            Tooltip_UI.Show(instance.transform, Tooltip_UI.JoinLines(title, GetRecipeString(inputs, outputs), Tooltip_Cost.GetCostString(cost)), Vector3.zero);
        }, () => instance.gameObject.SetActive(false));
    }

    /// <summary>
    /// "Inputs: ..." and "Outputs: ..." lines; a null list gives no line.
    /// </summary>
    public static string GetRecipeString(Goods[] inputs, Goods[] outputs) {
        return Tooltip_UI.JoinLines(GetGoodsLine("Inputs: ", inputs), GetGoodsLine("Outputs: ", outputs));
    }

    private static string GetGoodsLine(string label, Goods[] goodsList) {
        if (goodsList == null) return null;
        return label + string.Join(", ", goodsList);
    }
}

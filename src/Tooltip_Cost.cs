using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cost tooltip: gold, workers, tokens and goods, one a line, under an optional title. One shared
/// object on the game canvas.
/// </summary>
public class Tooltip_Cost : MonoBehaviour {

    private static Tooltip_Cost instance;

    private Vector3 offset;

    private void Awake() {
        instance = this;
        gameObject.SetActive(false);
    }

    private void Update() {
        Tooltip_UI.FollowMouse(transform, offset);
    }

    /// <summary>
    /// The cost is the one passed now; windows add their tips again when they refresh. flag is
    /// passed false by every caller and does nothing.
    /// </summary>
    public static void AddTip(Transform target, Structs.Cost cost, Vector3 offset = default(Vector3), bool flag = false, string title = null) {
        Tooltip_UI.AddHover(target, () => ShowTip(cost, offset, title), HideTip);
    }

    public static void ShowTip(Structs.Cost cost) {
        ShowTip(cost, Vector3.zero, null);
    }

    private static void ShowTip(Structs.Cost cost, Vector3 offset, string title) {
        instance.offset = offset;
        Tooltip_UI.Show(instance.transform, Tooltip_UI.JoinLines(title, GetCostString(cost)), offset);
    }

    public static void HideTip() {
        instance.gameObject.SetActive(false);
    }

    /// <summary>
    /// The non-zero parts of a cost, one a line, e.g. "Gold: 50\nWorkers: 2\nWood x5".
    /// </summary>
    public static string GetCostString(Structs.Cost cost) {
        // Token 1 to 5 are the Green, Blue, Yellow, Red and Black token recipes.
        int[] tokens = { cost.tokenCost.token1, cost.tokenCost.token2, cost.tokenCost.token3, cost.tokenCost.token4, cost.tokenCost.token5 };
        string[] tokenNames = { "Green", "Blue", "Yellow", "Red", "Black" };
        List<string> lines = new List<string>();
        if (cost.gold != 0) lines.Add("Gold: " + cost.gold);
        if (cost.workers.workerCount != 0) lines.Add("Workers: " + cost.workers.workerCount);
        if (cost.workers.researcherCount != 0) lines.Add("Researchers: " + cost.workers.researcherCount);
        if (cost.workers.engineerCount != 0) lines.Add("Engineers: " + cost.workers.engineerCount);
        if (cost.workers.expertCount != 0) lines.Add("Experts: " + cost.workers.expertCount);
        for (int i = 0; i < tokens.Length; i++) {
            if (tokens[i] != 0) lines.Add(tokenNames[i] + " Token x" + tokens[i]);
        }
        foreach (Goods goods in cost.goodsList) {
            lines.Add("" + goods);
        }
        return string.Join("\n", lines.ToArray());
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// House build-button tooltip: the house's name, the goods its workers need and the build cost.
/// One shared object on the game canvas.
/// </summary>
public class Tooltip_Worker : MonoBehaviour {

    private static Tooltip_Worker instance;

    private void Awake() {
        instance = this;
        gameObject.SetActive(false);
    }

    private void Update() {
        Tooltip_UI.FollowMouse(transform, Vector3.zero);
    }

    public static void AddTip(Transform target, string title, List<GoodsType> needs, Structs.Cost cost) {
        string needsLine = needs.Count > 0 ? "Needs: " + string.Join(", ", needs.ConvertAll(goodsType => goodsType.NameReadable)) : null;
        Tooltip_UI.AddHover(target, () => {
            Tooltip_UI.Show(instance.transform, Tooltip_UI.JoinLines(title, needsLine, Tooltip_Cost.GetCostString(cost)), Vector3.zero);
        }, () => instance.gameObject.SetActive(false));
    }
}

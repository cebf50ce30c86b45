/*
 * Opens the construction goods window on the row builder shared with Editor_BuildingGoods, passing
 * the scenario's construction goods group and the construction goods types. Awake wires the close
 * button and starts the window hidden.
 */
using UnityEngine;

/// <summary>
/// Edits the construction building's starting goods, Scenario_Info.sMapBuildings.constructionGoods.
/// </summary>
public class Editor_ConstructionGoods : MonoBehaviour {

    private static Editor_ConstructionGoods instance;

    public Transform pfEditor_ConstructionGoods_Item;

    private void Awake() {
        instance = this;
        transform.Find("CloseBtn").GetComponent<Button_UI>().ClickFunc = () => gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    public static void Show() {
        Editor_BuildingGoods.ShowGoods(instance.transform, instance.pfEditor_ConstructionGoods_Item, Scenario_Info.sMapBuildings.constructionGoods, GoodsType.GetAllConstructionTypes());
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Edits in place the starting goods of a storage, port or the delivery storage.
/// </summary>
public class Editor_BuildingGoods : MonoBehaviour {

    private static Editor_BuildingGoods instance;

    public Transform pfEditor_BuildingGoods_Item;

    private void Awake() {
        instance = this;
        transform.Find("CloseBtn").GetComponent<Button_UI>().ClickFunc = () => gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    public static void Show(GoodsGroup goods) {
        ShowGoods(instance.transform, instance.pfEditor_BuildingGoods_Item, goods, GoodsType.GetAllGoodTypes_Storage());
    }

    /// <summary>
    /// Shows one row per goods type with the amount in the group and step buttons that change it.
    /// Editor_ConstructionGoods shows its window through this too.
    /// </summary>
    public static void ShowGoods(Transform window, Transform pfItem, GoodsGroup goods, GoodsType[] goodsTypes) {
        window.gameObject.SetActive(true);
        Transform container = Editor_ScenarioMap.ClearRows(window);
        for (int i = 0; i < goodsTypes.Length; i++) {
            GoodsType goodsType = goodsTypes[i];
            // Three columns 160 px apart, rows 30 px down.
            Transform item = Editor_ScenarioMap.NewRow(pfItem, container, new Vector3(160 * (i % 3), -30 * (i / 3)), "" + goods.GetAmount(goodsType), Goods.GetSprite(goodsType));
            Tooltip_UI.AddTip(item.Find("Sprite"), goodsType.NameReadable);
            Text count = item.Find("Text").GetComponent<Text>();
            Editor_ScenarioMap.SetStepBtns(item, step => {
                if (step > 0) {
                    goods.AddGoodsMerge(new Goods(goodsType, step));
                } else {
                    // Dropped from the group at zero.
                    goods.Remove(goodsType, -step);
                }
                count.text = "" + goods.GetAmount(goodsType);
            });
        }
        Window_Handler.SendToTop(window);
    }
}

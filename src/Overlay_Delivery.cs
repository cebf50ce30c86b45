using UnityEngine;

/// <summary>
/// Payment popups over the delivery building.
/// </summary>
public static class Overlay_Delivery {

    /// <summary>
    /// The goods' icon and "+gold" rise from the delivery building and vanish (see MoneyPopup).
    /// </summary>
    public static void AddGoodsPopup(GoodsType goodsType, int gold) {
        Transform popup = Object.Instantiate(GameHandler.instance.pfDelivery_Goods, Building_Delivery.instance.GetCenterWorldPosition(), Quaternion.identity);
        Overlay_Goods.SetItem(popup, goodsType, "+" + gold);
        MoneyPopup.Rise(popup, 10f);
    }
}

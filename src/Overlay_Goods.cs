using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// Base of the overlays on the storage, port and construction sprites: one goods item per goods
/// type the building holds, in rows from its top-left corner, and a "Timer" bar scaled to its
/// loading cooldown. Each subclass redraws its live overlays on every tick.
/// </summary>
public abstract class Overlay_Goods : MonoBehaviour {

    protected Building building;
    private Transform pfGoods;
    private List<Transform> items = new List<Transform>();

    protected void Setup(Building building, Transform pfGoods) {
        this.building = building;
        this.pfGoods = pfGoods;
        Refresh();
    }

    /// <summary>
    /// Storages and ports share one cooldown for grabbing and dropping.
    /// </summary>
    protected virtual float GetTimerPercent() {
        return building.GetTotalGrabDropTimerPercent();
    }

    private void Refresh() {
        // Items are 6 units apart, as many a row as fit across the building.
        int columns = Mathf.Max(1, building.GetWidth() * 10 / 6);
        int i = 0;
        foreach (Goods goods in building.GetInputGoodsUnique()) {
            int count = building.GetStorageCount(goods.type);
            if (count <= 0) continue;
            if (i == items.Count) {
                Transform item = Instantiate(pfGoods);
                item.SetParent(transform, false);
                item.localPosition = new Vector3(-building.GetWidth() * 5 + 3 + 6 * (i % columns), building.GetHeight() * 5 - 3 - 6 * (i / columns));
                items.Add(item);
            }
            items[i].gameObject.SetActive(true);
            SetItem(items[i], goods.type, "" + count);
            i++;
        }
        for (; i < items.Count; i++) { items[i].gameObject.SetActive(false); }
        transform.Find("Timer").localScale = new Vector3(GetTimerPercent(), 1, 1);
    }

    /// <summary>
    /// The live overlays of one kind, redrawn by one listener on every tick. Called from the
    /// subclasses' Init_Static, after the listeners are reset. Overlays whose sprite the map redraw
    /// destroyed are dropped.
    /// </summary>
    protected static List<T> NewInstanceList<T>(string name) where T : Overlay_Goods {
        List<T> list = new List<T>();
        Event_Speaker.Add_Listener((trigger, obj) => {
            if (trigger != Event_Trigger.Time_Tick) return;
            list.RemoveAll(overlay => overlay == null);
            foreach (T overlay in list) { overlay.Refresh(); }
        }, name);
        return list;
    }

    /// <summary>
    /// Fills a world goods item (a pf*_Goods clone): the goods sprite in "Sprite" and the text in
    /// the bitmap label "Text".
    /// </summary>
    public static void SetItem(Transform item, GoodsType goodsType, string text) {
        item.Find("Sprite").GetComponent<SpriteRenderer>().sprite = goodsType.sprite;
        item.Find("Sprite").localScale = goodsType.spriteScaleNormalized * 10f;
        GetLabel(item.Find("Text")).SetText(text);
    }

    /// <summary>
    /// The world label on textTrans, in the game's bitmap font above the buildings.
    /// </summary>
    public static BitmapFontLabel GetLabel(Transform textTrans) {
        BitmapFontLabel label = textTrans.GetComponent<BitmapFontLabel>();
        label.SetFont(Dont_Destroy_Creator.bitmapFont_20000);
        label.SortingLayer = "Buildings";
        label.SortingOrder = 10;
        return label;
    }
}

/*
 * Represents an amount of one goods type, and groups of such amounts with merging, removal and
 * string save and load. Goods pairs a GoodsType with an amount. GoodsGroup holds an array of Goods
 * and replaces that array on every add or whole-entry removal, while amount changes are made in
 * place on the Goods objects it holds. Save strings use fixed separators by default. The
 * _Separator variants let a caller choose them, so goods can be embedded in another format.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Goods {
    public GoodsType type;
    /// <summary>
    /// Not range-checked: it can be zero or negative, and GoodsGroup.RemoveKeepZero can take it
    /// there.
    /// </summary>
    public int amt;

    public Goods(GoodsType type, int amt = 1) {
        this.type = type;
        this.amt = amt;
    }

    public override string ToString() {
        return type + " x" + amt;
    }
    public Goods Clone() {
        return new Goods(type, amt);
    }

    public Goods GetGoodsZeroAmt() {
        return new Goods(type, 0);
    }

    public Sprite GetSprite() {
        return type.sprite;
    }

    public static Sprite GetSprite(GoodsType type) {
        return type.sprite;
    }

    public static GoodsType[] GetAllGoodTypes_Storage() {
        return GoodsType.GetAllGoodTypes_Storage();
    }
    public static GoodsType[] GetAllGoodTypes() {
        return GoodsType.goodsList.ToArray();
    }
    public static GoodsType[] GetAllConstructionTypes() {
        return GoodsType.GetAllConstructionTypes();
    }


    public static string Save_Static(Goods goods) {
        return goods.Save();
    }
    /// <summary>
    /// The format is the type's own save text, the separator, then the amount. Load splits on the
    /// same separator and reads the type from index 0 and the amount from index 1.
    /// </summary>
    public string Save() {
        string[] data = {
            string.Empty + type.Save(),
            string.Empty + amt,
        };
        return string.Join("#GOODS#", data);
    }
    public static Goods Load(string save) {
        // An empty string loads as null, not as a zero amount.
        if (save == string.Empty) {
            return null;
        }
        string[] data = save.Split(new string[] { "#GOODS#" }, StringSplitOptions.None);

        return new Goods(GoodsType.Load(data[0]),
            int.Parse(data[1]));
    }


    /// <summary>
    /// Same layout as Save with a caller-chosen separator. That separator must not occur in the
    /// type's save text, or Load_Separator will split in the wrong place.
    /// </summary>
    public string Save_Separator(string separator) {
        string[] data = {
            string.Empty + type.Save(),
            string.Empty + amt,
        };
        return string.Join(separator, data);
    }
    public static Goods Load_Separator(string save, string separator) {
        if (save == string.Empty) {
            return null;
        }
        string[] data = save.Split(new string[] { separator }, StringSplitOptions.None);

        return new Goods(GoodsType.Load(data[0]),
            int.Parse(data[1]));
    }
}

/// <summary>
/// Entries are not kept unique per type: AddGoods always appends, so several entries may share a
/// type, while AddGoodsMerge folds into the first match.
/// </summary>
public class GoodsGroup {

    Goods[] list;

    public GoodsGroup(List<Goods> goodsList) {
        list = goodsList.ToArray();
    }
    public GoodsGroup() {
        list = new Goods[] { };
    }
    /// <summary>
    /// The params array is stored as given, not copied, so it stays shared with the caller until
    /// the next add or removal replaces it.
    /// </summary>
    public GoodsGroup(params Goods[] list) {
        this.list = list;
    }

    public Goods this[int index] {
        get {
            return list[index];
        }
    }
    public int Length {
        get {
            return list.Length;
        }
    }

    public bool ContainsGoodsType(GoodsType goodsType) {
        foreach (Goods goods in list) {
            if (goods.type == goodsType) {
                return true;
            }
        }
        return false;
    }
    public GoodsGroup GetGoodsZeroAmt() {
        List<Goods> newGoodsList = new List<Goods>();
        foreach (Goods goods in list) {
            newGoodsList.Add(new Goods(goods.type, 0));
        }
        return new GoodsGroup(newGoodsList.ToArray());
    }
    public void AddGoodsMerge(List<GoodsType> goodsList) {
        foreach (GoodsType goodsType in goodsList) {
            AddGoodsMerge(new Goods(goodsType, 1));
        }
    }
    public void AddGoodsMerge(List<Goods> goodsList) {
        foreach (Goods goods in goodsList) {
            AddGoodsMerge(goods);
        }
    }
    /// <summary>
    /// Adds to the first entry of the same type, so merging A x2 into a group holding A x3 gives A
    /// x5. Otherwise the Goods object itself is appended, not a copy, so later changes to it show
    /// in the group.
    /// </summary>
    public void AddGoodsMerge(Goods goods) {
        if (ContainsGoodsType(goods.type)) {
            // Found same goodsType, add to amount
            foreach (Goods goodsFound in list) {
                if (goodsFound.type == goods.type) {
                    goodsFound.amt += goods.amt;
                    break;
                }
            }
        } else {
            AddGoods(goods);
        }
    }
    public void AddGoods(Goods goods) {
        Goods[] old_list = list;
        // Grows by one slot each time, copying every existing entry into the new array.
        list = new Goods[list.Length + 1];
        for (int i = 0; i < old_list.Length; i++) {
            list[i] = old_list[i];
        }
        list[old_list.Length] = goods;
    }
    public void RemGoods(Goods goods) {
        Debug.Log("DEPRECATED");
        // An entry that is the same object is removed outright. Otherwise an amount of 1 is
        // subtracted from the first entry of that type, and any other amount only logs.
        if (Array.IndexOf(list, goods) != -1) {
            Goods[] old_list = list;
            list = new Goods[list.Length - 1];
            int j = 0;
            for (int i = 0; i < old_list.Length; i++) {
                if (old_list[i] == goods) {
                    continue;
                }
                list[j] = old_list[i];
                j++;
            }
        } else {
            if (goods.amt == 1) {
                foreach (Goods item in list) {
                    if (item.type == goods.type) {
                        item.amt -= goods.amt;
                        break;
                    }
                }
            } else {
                Debug.Log("BUG");
            }
        }
    }

    public Goods GetGoodsIndex(int index) {
        return list[index];
    }

    /// <summary>
    /// Returns the internal array itself, so edits to its Goods change the group.
    /// </summary>
    public Goods[] GetList() {
        return list;
    }
    /// <summary>
    /// Expands to one-unit entries: A x3 and B x1 become A, A, A, B. Entries with a zero or
    /// negative amount add nothing.
    /// </summary>
    public Goods[] GetListSingleUnits() {
        List<Goods> list = new List<Goods>();
        foreach (Goods goods in this.list) {
            // Single amt
            for (int i = 0; i < goods.amt; i++) {
                list.Add(new Goods(goods.type, 1));
            }
        }
        return list.ToArray();
    }

    public GoodsGroup Clone() {
        List<Goods> goodsList = new List<Goods>();
        foreach (Goods goods in list) {
            goodsList.Add(new Goods(goods.type, goods.amt));
        }
        return new GoodsGroup(goodsList.ToArray());
    }
    public void RemoveAll(GoodsType goodsType) {
        List<Goods> goodsList = new List<Goods>(list);
        for (int i = 0; i < goodsList.Count; i++) {
            Goods goods = goodsList[i];
            if (goods.type == goodsType) {
                goodsList.Remove(goods);
                // Steps back so the entry that shifted into slot i after the removal is checked
                // too.
                i--;
            }
        }
        list = goodsList.ToArray();
    }
    public void Remove(Goods goods) {
        Remove(goods.type, goods.amt);
    }
    /// <summary>
    /// Only the first entry of the type is reduced, and if it drops to 0 or below it is removed: A
    /// x5 minus 7 gives -2, so the entry goes. A type not present is ignored.
    /// </summary>
    public void Remove(GoodsType goodsType, int amt) {
        foreach (Goods goods in list) {
            if (goods.type == goodsType) {
                goods.amt -= amt;
                if (goods.amt <= 0) {
                    List<Goods> newGoodsList = new List<Goods>(list);
                    newGoodsList.Remove(goods);
                    list = newGoodsList.ToArray();
                }
                break;
            }
        }
    }
    public void RemoveKeepZero(Goods goods) {
        RemoveKeepZero(goods.type, goods.amt);
    }
    /// <summary>
    /// Like Remove, but the entry stays even at zero or below.
    /// </summary>
    public void RemoveKeepZero(GoodsType goodsType, int amt) {
        foreach (Goods goods in list) {
            if (goods.type == goodsType) {
                goods.amt -= amt;
                break;
            }
        }
    }
    /// <summary>
    /// Sums every entry of the type, since AddGoods can leave several.
    /// </summary>
    public int GetAmount(GoodsType goodsType) {
        int amt = 0;
        foreach (Goods goods in list) {
            if (goods.type == goodsType) {
                amt += goods.amt;
            }
        }
        return amt;
    }

    /// <summary>
    /// Order does not matter: lengths must match, and each entry here needs a matching type and
    /// amount somewhere in other. So {A x2, B x1} equals {B x1, A x2}.
    /// </summary>
    public bool Equals(GoodsGroup other) {
        if (Length != other.Length) return false;
        for (int i = 0; i < Length; i++) {
            Goods goods = this[i];
            bool found = false;
            for (int j = 0; j < other.Length; j++) {
                if (other[j].type == goods.type && other[j].amt == goods.amt) {
                    found = true;
                }
            }
            if (!found) return false;
        }

        return true;
    }

    public string Save() {
        return MyUtils.Save_Array(list, (Goods goods) => { return goods.Save(); }, "#GOODSGROUPLIST#");
    }
    /// <summary>
    /// An empty save yields an empty group. Otherwise each element is parsed through Goods.Load.
    /// </summary>
    public static GoodsGroup Load(string save) {
        if (save == string.Empty) {
            return new GoodsGroup();
        }
        return new GoodsGroup(MyUtils.Load_Array(save, (string str) => { return Goods.Load(str); }, "#GOODSGROUPLIST#"));
    }

    /// <summary>
    /// separator goes between goods and separator2 between type and amount within each.
    /// Load_Separator must receive them in the same order.
    /// </summary>
    public string Save_Separator(string separator, string separator2) {
        return MyUtils.Save_Array(list, (Goods goods) => { return goods.Save_Separator(separator2); }, separator);
    }
    public static GoodsGroup Load_Separator(string save, string separator, string separator2) {
        if (save == string.Empty) {
            return new GoodsGroup();
        }
        return new GoodsGroup(MyUtils.Load_Array(save, (string str) => { return Goods.Load_Separator(str, separator2); }, separator));
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A kind of goods, defined by the scenario (Scenario_Info.goodsTypes). Built-in types are named
/// "dName" (dWood), types made in the editor "uName_id". Saves hold only the Name, and Load finds
/// the type again by it, so every goods type a save names must exist in the scenario.
/// </summary>
public class GoodsType {

    public static List<GoodsType> goodsList;
    public static GoodsType[] constructionTypes;
    public static List<GoodsType> workerNeeds;
    public static GoodsType[] allNeedsTypes;

    public static GoodsType Waste;
    public static GoodsType main_AirshipStorage;
    public static GoodsType main_ShipTrading;
    public static GoodsType main_UpgradeToken1;
    public static GoodsType main_UpgradeToken2;
    public static GoodsType main_UpgradeToken3;
    public static GoodsType main_UpgradeToken4;
    public static GoodsType main_UpgradeToken5;

    public string Name;
    public string NameReadable;
    private string spriteName;
    /// <summary>
    /// The one letter that marks this type in the island fertility maps; empty if it has none.
    /// </summary>
    public string fertilityString;
    public bool isHarvestable;
    private bool isConstruction;
    private bool isBlueprint;

    public Sprite sprite;
    public Vector3 spriteScale;
    public Vector3 spriteScaleNormalized;

    /// <summary>
    /// Fields, joined with "#GOODSTYPE#": Name, NameReadable, sprite name, fertility letter,
    /// construction goods ("1"/"0"), blueprint ("1"/"0"). Scenario_SaveGoodsTypes writes the same.
    /// </summary>
    private GoodsType(string save) {
        string[] infoSplit = MyUtils.SplitString(save, "#GOODSTYPE#");
        Name = infoSplit[0];
        NameReadable = infoSplit[1];
        spriteName = infoSplit[2];
        fertilityString = infoSplit[3];
        isConstruction = infoSplit[4] == "1";
        isBlueprint = infoSplit[5] == "1";
        isHarvestable = fertilityString != string.Empty;

        // The scenario's own sprites are loaded before this runs (Scenario_Info.Init).
        sprite = SpriteHolder.GetSprite(spriteName);
        // Imported sprites come in any size: normalized fits the sprite into one world unit, and
        // spriteScale into one 10-unit tile.
        float size = Mathf.Max(sprite.bounds.size.x, sprite.bounds.size.y);
        spriteScaleNormalized = size > 0f ? Vector3.one / size : Vector3.one;
        spriteScale = spriteScaleNormalized * 10f;
    }

    public static void Init() {
        goodsList = MyUtils.Load_List(Scenario_Info.goodsTypes, str => new GoodsType(str), "#GOODSTYPEALL#");
        // In scenario order, which TopLeftBar relies on: wood, iron ingot, building module, power tools.
        constructionTypes = goodsList.FindAll(goodsType => goodsType.isConstruction).ToArray();

        Waste = Get("dWaste");
        main_AirshipStorage = Get("dmain_AirshipStorage");
        main_ShipTrading = Get("dmain_ShipTrading");
        main_UpgradeToken1 = Get("dmain_UpgradeToken1");
        main_UpgradeToken2 = Get("dmain_UpgradeToken2");
        main_UpgradeToken3 = Get("dmain_UpgradeToken3");
        main_UpgradeToken4 = Get("dmain_UpgradeToken4");
        main_UpgradeToken5 = Get("dmain_UpgradeToken5");
    }

    /// <summary>
    /// Runs once Scenario_Info.sWorkers is loaded. workerNeeds are the worker houses' needs, which
    /// a new marketplace starts with; allNeedsTypes are every house type's needs, once each.
    /// </summary>
    public static void Init_WorkerNeeds() {
        workerNeeds = Scenario_Info.sWorkers.GetWorkerNeedsTypes(Building_House.Type.Worker);
        List<GoodsType> needs = new List<GoodsType>();
        foreach (Building_House.Type houseType in new[] { Building_House.Type.Worker, Building_House.Type.Researcher, Building_House.Type.Engineer, Building_House.Type.Expert }) {
            foreach (GoodsType goodsType in Scenario_Info.sWorkers.GetWorkerNeedsTypes(houseType)) {
                if (!needs.Contains(goodsType)) needs.Add(goodsType);
            }
        }
        allNeedsTypes = needs.ToArray();
    }

    public static string Scenario_SaveGoodsTypes() {
        return MyUtils.Save_List(goodsList, delegate (GoodsType goodsType) {
            string[] infoSplit = {
                goodsType.Name,
                goodsType.NameReadable,
                goodsType.spriteName,
                goodsType.fertilityString,
                goodsType.isConstruction ? "1" : "0",
                goodsType.isBlueprint ? "1" : "0",
            };
            return string.Join("#GOODSTYPE#", infoSplit);
        }, "#GOODSTYPEALL#");
    }

    /// <summary>
    /// Returns null for an unknown name. A name without the "d" prefix (older saves and the
    /// editor's fertility buttons say "Wood") finds the built-in type.
    /// </summary>
    public static GoodsType Get(string name) {
        GoodsType found = goodsList.Find(goodsType => goodsType.Name == name);
        if (found == null) found = goodsList.Find(goodsType => goodsType.Name == "d" + name);
        return found;
    }

    public static GoodsType[] GetAll() {
        return goodsList.ToArray();
    }

    /// <summary>
    /// Everything but Main's crafts (airship, ship, upgrade tokens), which are never stored.
    /// </summary>
    public static GoodsType[] GetAllGoodTypes_Storage() {
        GoodsType[] mainTypes = { main_AirshipStorage, main_ShipTrading, main_UpgradeToken1, main_UpgradeToken2, main_UpgradeToken3, main_UpgradeToken4, main_UpgradeToken5 };
        return goodsList.FindAll(goodsType => System.Array.IndexOf(mainTypes, goodsType) == -1).ToArray();
    }

    public static GoodsType[] GetAllConstructionTypes() {
        return constructionTypes;
    }

    public static GoodsType[] GetFertilityTypes() {
        return goodsList.FindAll(goodsType => goodsType.isHarvestable).ToArray();
    }

    public static GoodsType GetGoodsTypeWithFertilityString(string fertilityString) {
        return goodsList.Find(goodsType => goodsType.fertilityString == fertilityString);
    }

    public static bool IsBlueprint(GoodsType goodsType) {
        return goodsType.isBlueprint;
    }

    public override string ToString() {
        return NameReadable;
    }

    public string Save() {
        return Name;
    }

    public static string Save_Static(GoodsType goodsType) {
        return goodsType.Save();
    }

    public static GoodsType Load(string save) {
        return Get(save);
    }
}

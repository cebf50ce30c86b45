using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// The cost of what is being built, each part red while it cannot be paid. One object on the game
/// canvas; it starts hidden and redraws on every tick while shown.
/// </summary>
public class CostBar : MonoBehaviour {

    private static CostBar instance;

    private Structs.Cost cost;

    private void Awake() {
        instance = this;
        Event_Speaker.Add_Listener(Event_Callback, "CostBar");
        gameObject.SetActive(false);
    }

    public void Event_Callback(Event_Trigger trigger, object obj) {
        if (trigger == Event_Trigger.Time_Tick && gameObject.activeSelf) { SetCost(transform, cost); }
    }

    public static void Show(Structs.Cost cost) {
        instance.cost = cost;
        instance.gameObject.SetActive(true);
        SetCost(instance.transform, cost);
    }

    public static void Hide() {
        instance.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills a cost panel whose children Gold, Workers, Researchers, Engineers, Experts, Token1 to
    /// Token5, and Goods1 on for the construction goods types each have a "Text". Only the parts
    /// the cost needs are shown. Goods are paid from the construction building.
    /// </summary>
    public static void SetCost(Transform bar, Structs.Cost cost) {
        Structs.WorkerTypesInt need = cost.workers, have = GameState.GetWorkersAvailable();
        Structs.TokenCost tokens = cost.tokenCost;
        string[] names = { "Gold", "Workers", "Researchers", "Engineers", "Experts", "Token1", "Token2", "Token3", "Token4", "Token5" };
        int[] amounts = { cost.gold, need.workerCount, need.researcherCount, need.engineerCount, need.expertCount,
            tokens.token1, tokens.token2, tokens.token3, tokens.token4, tokens.token5 };
        int[] available = { Money.GetAmount(), have.workerCount, have.researcherCount, have.engineerCount, have.expertCount,
            Building_Main.token1, Building_Main.token2, Building_Main.token3, Building_Main.token4, Building_Main.token5 };
        for (int i = 0; i < names.Length; i++) {
            SetPart(bar.Find(names[i]), amounts[i], available[i]);
        }
        for (int i = 0; i < GoodsType.constructionTypes.Length; i++) {
            GoodsType goodsType = GoodsType.constructionTypes[i];
            Transform part = bar.Find("Goods" + (i + 1));
            part.Find("Sprite").GetComponent<Image>().sprite = goodsType.sprite;
            SetPart(part, cost.GetGoodsAmount(goodsType), Building_Construction.instance.GetStorageCount(goodsType));
        }
    }

    private static void SetPart(Transform part, int amount, int available) {
        part.gameObject.SetActive(amount != 0);
        Text text = part.Find("Text").GetComponent<Text>();
        text.text = "" + amount;
        text.color = available >= amount ? new Color(1f, 1f, 1f) : new Color(1f, .25f, .25f);
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Grants the scenario's supply drop, upgrade tokens 1 to 5, and shows what arrived. Each token
/// gives its base amount plus its extra amount for every day played so far.
/// </summary>
public class Window_SupplyDrop : MonoBehaviour {

    private static Window_SupplyDrop instance;

    private void Awake() {
        instance = this;
        transform.Find("CloseBtn").GetComponent<Button_UI>().ClickFunc = () => {
            transform.Find("CloseBtn").GetComponent<Button_UI>().Manual_OnPointerExit();
            gameObject.SetActive(false);
        };
        gameObject.SetActive(false);
    }

    public static void Show() {
        instance.Show_Instance();
    }
    private void Show_Instance() {
        Scenario_Info.S_MapInfo sMapInfo = Scenario_Info.sMapInfo;
        int[] baseAmounts = { sMapInfo.supplyDropBase1, sMapInfo.supplyDropBase2, sMapInfo.supplyDropBase3, sMapInfo.supplyDropBase4, sMapInfo.supplyDropBase5 };
        int[] extraDayAmounts = { sMapInfo.supplyDropExtraDay1, sMapInfo.supplyDropExtraDay2, sMapInfo.supplyDropExtraDay3, sMapInfo.supplyDropExtraDay4, sMapInfo.supplyDropExtraDay5 };
        GoodsType[] tokenTypes = { GoodsType.main_UpgradeToken1, GoodsType.main_UpgradeToken2, GoodsType.main_UpgradeToken3, GoodsType.main_UpgradeToken4, GoodsType.main_UpgradeToken5 };

        gameObject.SetActive(true);
        UICanvas.Center(transform);
        Window_Handler.SendToTop(transform);
        for (int i = 0; i < 5; i++) {
            int amount = baseAmounts[i] + extraDayAmounts[i] * Clock.date;
            // Token ids run 1 to 5; a token with nothing to give keeps its row hidden.
            Transform row = transform.Find("Token" + (i + 1));
            row.gameObject.SetActive(amount > 0);
            if (amount > 0) {
                Building_Main.AddToken(i + 1, amount);
                row.Find("Sprite").GetComponent<Image>().sprite = Goods.GetSprite(tokenTypes[i]);
                row.Find("Text").GetComponent<Text>().text = "+" + amount;
            }
        }
    }
}

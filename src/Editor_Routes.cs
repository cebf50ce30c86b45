/*
 * Lists the scenario's default routes as rows reading from > to. Each row has a button for each
 * carried goods type that removes that type. While the route can take more, the row also has an
 * add button whose picker offers only storage goods the route does not carry yet, so a route never
 * lists a type twice. Every change rebuilds the whole list through Show_Instance. The new route
 * button hides the window and switches the editor mouse mode instead of adding a row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenario's default routes (Scenario_Info.sRoutes) and the goods each carries.
/// </summary>
public class Editor_Routes : MonoBehaviour {

    private static Editor_Routes instance;

    public Transform pfEditor_Routes_Item;

    private void Awake() {
        instance = this;
        transform.Find("CloseBtn").GetComponent<Button_UI>().ClickFunc = Hide;
        transform.Find("NewRouteBtn").GetComponent<Button_UI>().ClickFunc = () => {
            // The window would cover the buildings to click. GameHandler shows it again once the
            // route is added.
            Hide();
            GameHandler.SetEditorMouseMode(GameHandler.EditorMouseMode.NewRoute_From);
        };
        Hide();
    }

    public static void Show() {
        instance.Show_Instance();
    }

    private static void Hide() {
        instance.gameObject.SetActive(false);
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
        Transform container = Editor_ScenarioMap.ClearRows(transform);
        List<Scenario_Info.S_Routes.Single> routeList = Scenario_Info.sRoutes.routeList;
        for (int i = 0; i < routeList.Count; i++) {
            Scenario_Info.S_Routes.Single route = routeList[i];
            Transform row = Editor_ScenarioMap.NewRow(pfEditor_Routes_Item, container, new Vector3(0, -25 * i), route.GetFromString() + " > " + route.GetToString());
            // Goods1Btn to Goods5Btn show the goods carried; clicking one removes it.
            for (int j = 0; j < route.goodsList.Count; j++) {
                GoodsType goodsType = route.goodsList[j];
                // The list is rebuilt after a removal, so the remaining goods shift down into the
                // lower-numbered buttons, and any button left over stays hidden by NewRow.
                Editor_ScenarioMap.SetBtn(row, "Goods" + (j + 1) + "Btn", () => { route.RemGoods(goodsType); Show_Instance(); });
                row.Find("Goods" + (j + 1) + "Btn").GetComponent<Image>().sprite = Goods.GetSprite(goodsType);
            }
            if (route.CanAddGoods()) {
                Editor_ScenarioMap.SetBtn(row, "AddBtn", () => Editor_ScenarioMap.PickGoods(Array.FindAll(Goods.GetAllGoodTypes_Storage(), goodsType => !route.goodsList.Contains(goodsType)), goodsType => {
                    route.AddGoods(goodsType);
                    Show_Instance();
                }));
            }
        }
        // The container is 25 px tall per route, matching the row offsets, so the scroll area
        // covers every row. For example, 3 routes give 75.
        container.GetComponent<RectTransform>().sizeDelta = new Vector2(485, 25 * routeList.Count);
        Window_Handler.SendToTop(transform);
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build menu at the mouse, opened by a right click with no build mode active. It lists the build
/// buttons UIButtonsLeft shows at that moment, so locked choices stay out, and clicking one runs
/// that button's SetBuildMode. The rotate buttons set the layout of the next placement.
/// </summary>
public class Window_MouseBuildMenu : MonoBehaviour {

    private static Window_MouseBuildMenu instance;

    public Transform pfWindow_MouseBuildMenu_Item;

    private void Awake() {
        instance = this;
        SetupRotateButton("RotateDownBtn", Building.Layout.Down);
        SetupRotateButton("RotateLeftBtn", Building.Layout.Left);
        SetupRotateButton("RotateUpBtn", Building.Layout.Up);
        SetupRotateButton("RotateRightBtn", Building.Layout.Right);
        gameObject.SetActive(false);
    }

    private void SetupRotateButton(string buttonName, Building.Layout layout) {
        transform.Find(buttonName).GetComponent<Button_UI>().ClickFunc = () => {
            GameHandler.SetRotation(layout);
        };
    }

    public static void Toggle() {
        if (instance.gameObject.activeSelf) {
            Hide();
        } else {
            instance.Show_Instance();
        }
    }

    public static void Hide() {
        instance.gameObject.SetActive(false);
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
        Transform container = transform.Find("Container");
        foreach (Transform child in container) {
            Destroy(child.gameObject);
        }
        int index = 0;
        // SideDown's other buttons open submenus; only WasteDisposal there is a build choice.
        Transform wasteDisposal = UIButtonsLeft.trans.Find("SideDown").Find("WasteDisposal");
        if (wasteDisposal.gameObject.activeSelf) {
            AddItem(container, index++, wasteDisposal);
        }
        foreach (string sub in new string[] { "SideLeft", "SubHousing", "SubHarvesters", "SubCrafters", "SubResearch" }) {
            foreach (Transform button in UIButtonsLeft.trans.Find(sub)) {
                if (button.name != "BG" && button.gameObject.activeSelf) {
                    AddItem(container, index++, button);
                }
            }
        }
        container.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 25 * index);
        UICanvas.CenterOnMouse(transform);
        Window_Handler.SendToTop(transform);
    }

    private void AddItem(Transform container, int index, Transform button) {
        Transform item = Instantiate(pfWindow_MouseBuildMenu_Item);
        item.SetParent(container, false);
        item.localPosition = new Vector3(0, index * -25f);
        // Harvester and crafter buttons are named after their recipe.
        string name = button.name;
        if (button.parent.name == "SubHarvesters" || button.parent.name == "SubCrafters") {
            Crafting.Recipe recipe = Crafting.GetRecipe(name);
            name = recipe.NameReadable;
            item.Find("Sprite").GetComponent<Image>().sprite = SpriteHolder.GetSprite(recipe.spriteName);
        }
        item.Find("Name").GetComponent<Text>().text = name;
        MyUtils.DelVoid buildFunc = button.GetComponent<Button_UI>().ClickFunc;
        item.Find("Button").GetComponent<Button_UI>().ClickFunc = () => {
            Hide();
            buildFunc();
        };
    }
}

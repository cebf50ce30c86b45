/*
 * Binds the level editor toolbar to LevelEditorHandler. The bindings cover fertility amount, land
 * mode, resource type, brush size and saving the level. When the editor is disabled the GameObject
 * is deactivated, but the rest of Awake still runs, so every handler is assigned either way. Each
 * click forwards a fixed value to a static LevelEditorHandler call; this class keeps no state of
 * its own beyond the static instance. LevelEditorHandler.instance must exist before this Awake, or
 * the first line throws.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIEditorButtons : MonoBehaviour
{
    private static UIEditorButtons instance;

    private void Awake()
    {
        // Deactivating inside Awake does not stop the remaining statements of Awake from running.
        if (!LevelEditorHandler.instance.editorEnabled)
        {
            gameObject.SetActive(false);
        }

        instance = this;

        // The amount passed equals the number in the button name, from 0 to 3.
        transform.Find("Fertility_0").GetComponent<Button_UI>().ClickFunc = delegate () {
            LevelEditorHandler.SetFertilityAmount(0);
        };
        transform.Find("Fertility_1").GetComponent<Button_UI>().ClickFunc = delegate () {
            LevelEditorHandler.SetFertilityAmount(1);
        };
        transform.Find("Fertility_2").GetComponent<Button_UI>().ClickFunc = delegate () {
            LevelEditorHandler.SetFertilityAmount(2);
        };
        transform.Find("Fertility_3").GetComponent<Button_UI>().ClickFunc = delegate () {
            LevelEditorHandler.SetFertilityAmount(3);
        };

        transform.Find("Land_0").GetComponent<Button_UI>().ClickFunc = delegate () {
            // Land_0 and Land_1 switch the editor mode rather than setting a value.
            LevelEditorHandler.SetMode(LevelEditorHandler.Mode.Land_0);
        };
        transform.Find("Land_1").GetComponent<Button_UI>().ClickFunc = delegate () {
            LevelEditorHandler.SetMode(LevelEditorHandler.Mode.Land_1);
        };
        transform.Find("Wood").GetComponent<Button_UI>().ClickFunc = delegate () {
            // Each resource button looks up the GoodsType whose name is the same string as the
            // button's child name.
            LevelEditorHandler.SetFertilityType(GoodsType.Get("Wood"));
        };
        transform.Find("IronOre").GetComponent<Button_UI>().ClickFunc = delegate () {
            LevelEditorHandler.SetFertilityType(GoodsType.Get("IronOre"));
        };
        transform.Find("Coal").GetComponent<Button_UI>().ClickFunc = delegate () {
            LevelEditorHandler.SetFertilityType(GoodsType.Get("Coal"));
        };
        transform.Find("Cattle").GetComponent<Button_UI>().ClickFunc = delegate () {
            LevelEditorHandler.SetFertilityType(GoodsType.Get("Cattle"));
        };
        transform.Find("Stone").GetComponent<Button_UI>().ClickFunc = delegate () {
            LevelEditorHandler.SetFertilityType(GoodsType.Get("Stone"));
        };
        transform.Find("Vegetables").GetComponent<Button_UI>().ClickFunc = delegate () {
            LevelEditorHandler.SetFertilityType(GoodsType.Get("Vegetables"));
        };
        transform.Find("Wheat").GetComponent<Button_UI>().ClickFunc = delegate () {
            LevelEditorHandler.SetFertilityType(GoodsType.Get("Wheat"));
        };
        transform.Find("Apples").GetComponent<Button_UI>().ClickFunc = delegate () {
            LevelEditorHandler.SetFertilityType(GoodsType.Get("Apples"));
        };
        transform.Find("Copper").GetComponent<Button_UI>().ClickFunc = delegate () {
            LevelEditorHandler.SetFertilityType(GoodsType.Get("Copper"));
        };
        transform.Find("Sand").GetComponent<Button_UI>().ClickFunc = delegate () {
            LevelEditorHandler.SetFertilityType(GoodsType.Get("Sand"));
        };
        transform.Find("Oil").GetComponent<Button_UI>().ClickFunc = delegate () {
            LevelEditorHandler.SetFertilityType(GoodsType.Get("Oil"));
        };

        // The brush size is one less than the number in the name: Brush_1 passes 0 and Brush_3
        // passes 2.
        transform.Find("Brush_1").GetComponent<Button_UI>().ClickFunc = delegate () {
            LevelEditorHandler.SetBrushSize(0);
        };
        transform.Find("Brush_2").GetComponent<Button_UI>().ClickFunc = delegate () {
            LevelEditorHandler.SetBrushSize(1);
        };
        transform.Find("Brush_3").GetComponent<Button_UI>().ClickFunc = delegate () {
            LevelEditorHandler.SetBrushSize(2);
        };

        // Saving goes through MapManager, not LevelEditorHandler.
        transform.Find("SaveBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
            MapManager.SaveLevel();
        };
    }
}

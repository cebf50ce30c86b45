/*
 * Drives the left-hand build menu. It holds side tool buttons, tab buttons that open one of four
 * stacked sub-panels, and harvester and crafter buttons generated from the recipe list. Awake only
 * stores the instance. Real setup waits for static Init, which wires the fixed buttons through the
 * SetupButton overloads and regenerates recipe buttons. Buttons gated by a scenario event stay
 * hidden until that event fires. RefreshActiveButtons reads the current build mode, opens the
 * matching sub-panel and moves a shared "Selected" highlight onto the active button. SetSub is the
 * single place sub-panel visibility changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIButtonsLeft : MonoBehaviour {

    /// <summary>
    /// Names which sub-panel is open. None means every sub-panel is closed.
    /// </summary>
    private enum Sub {
        None,
        Housing,
        Harvesters,
        Crafters,
        Research
    }

    private static UIButtonsLeft instance;
    /// <summary>
    /// Set in Awake_Manual, so it stays null until Init has run.
    /// </summary>
    public static Transform trans;

    private Transform sideLeft;
    private Transform sideDown;
    private Transform subHousing;
    private Transform subHarvesters;
    private Transform subCrafters;
    private Transform subResearch;

    private RectTransform buttonSelected;
    /// <summary>
    /// Prefab cloned for every generated recipe button. It needs a "Sprite" child with an Image and
    /// a Button_UI component.
    /// </summary>
    public Transform pfUIButtons_Button;

    private Sub activeSub;



    private void Awake() {
        instance = this;

        // Disable awake, we wait until GameHandler has initialized the level
    }

    /// <summary>
    /// Runs from Init_Instance rather than from Awake, so every field it caches is null until Init
    /// is called.
    /// </summary>
    private void Awake_Manual() {
        trans = transform;
        sideLeft = transform.Find("SideLeft");
        sideDown = transform.Find("SideDown");
        buttonSelected = transform.Find("Selected").GetComponent<RectTransform>();
        buttonSelected.gameObject.SetActive(false);

        subHousing = transform.Find("SubHousing");
        subHarvesters = transform.Find("SubHarvesters");
        subCrafters = transform.Find("SubCrafters");
        subResearch = transform.Find("SubResearch");

        // All four sub-panels sit at the same anchored position and overlap. SetSub keeps at most
        // one of them visible.
        subHousing.GetComponent<RectTransform>().anchoredPosition = new Vector2(95, 90);
        subHarvesters.GetComponent<RectTransform>().anchoredPosition = new Vector2(95, 90);
        subCrafters.GetComponent<RectTransform>().anchoredPosition = new Vector2(95, 90);
        subResearch.GetComponent<RectTransform>().anchoredPosition = new Vector2(95, 90);

        // The overload is picked by the third argument's type. A Sub opens a panel, a BuildMode or
        // a recipe selects a build mode, and a house type selects a house.
        SetupButton("SideDown", "Housing", Sub.Housing);
        SetupButton("SideDown", "Harvesters", Sub.Harvesters);
        SetupButton("SideDown", "Crafters", Sub.Crafters);
        SetupButton("SideDown", "Research", Sub.Research);

        // Special case buttons
        SetupButton("SideDown", "WasteDisposal", GameHandler.BuildMode.WasteDisposal);
        // Both buttons start hidden. WasteDisposal is shown in Init_Instance once the dWaste
        // recipe is found, and Lab by LabAvailable.
        HideButton("SideDown", "WasteDisposal");
        SetupButton("SubResearch", "Lab", GameHandler.BuildMode.Lab);
        HideButton("SubResearch", "Lab");

        // Subtabs
        SetupButton("SideLeft", "DragRoute", GameHandler.BuildMode.NewRouteDrag, "Drag Route [" + Options.K_DragRoute + "]");
        SetupButton("SideLeft", "Storage", GameHandler.BuildMode.Storage, "Storage [" + Options.K_Storage + "]");
        SetupButton("SideLeft", "Road", GameHandler.BuildMode.Road, "Road [" + Options.K_Road + "]");
        SetupButton("SideLeft", "Demolish", GameHandler.BuildMode.Demolish, "Demolish [" + Options.K_Demolish + "]");
        SetupButton("SubHousing", "Marketplace", GameHandler.BuildMode.Marketplace);
        // Only the Worker house starts visible. The other houses are revealed by
        // ResearchersAvailable, EngineersAvailable and ExpertsAvailable.
        SetupButton("SubHousing", "Worker", Building_House.Type.Worker, Options.K_HouseWorker);
        SetupButton("SubHousing", "Researcher", Building_House.Type.Researcher, Options.K_HouseResearcher);
        SetupButton("SubHousing", "Engineer", Building_House.Type.Engineer, Options.K_HouseEngineer);
        SetupButton("SubHousing", "Expert", Building_House.Type.Expert, Options.K_HouseExpert);

        // Research buttons are bound to recipes looked up by name. Any recipe with an unlock event
        // stays hidden until that event fires.
        SetupButton("SubResearch", "RedVial", Crafting.GetRecipe("dRed Vial"));
        SetupButton("SubResearch", "BlueVial", Crafting.GetRecipe("dBlue Vial"));
        SetupButton("SubResearch", "ScienceEquipment", Crafting.GetRecipe("dScience Equipment"));
        SetupButton("SubResearch", "PurpleVial", Crafting.GetRecipe("dPurple Vial"));
        SetupButton("SubResearch", "BrownVial", Crafting.GetRecipe("dBrown Vial"));

        // Start with every sub-panel closed and no highlight shown.
        SetSub(Sub.None);

        RefreshVisibility();
    }

    /// <summary>
    /// The single setup entry. Other static methods use fields set by Awake_Manual, so they depend
    /// on this having run.
    /// </summary>
    public static void Init() {
        instance.Init_Instance();
    }

    private void Init_Instance() {
        // Do other awake steps
        Awake_Manual();

        // Add in crafters
        // Remove already-placed buttons
        for (int i = subHarvesters.childCount - 1; i >= 0; i--) {
            Transform trans = subHarvesters.GetChild(i);
            // BG is the panel background. It is kept and resized at the end.
            if (trans.name != "BG") {
                trans.SetParent(null, false);
                Destroy(trans.gameObject);
            }
        }
        for (int i = subCrafters.childCount - 1; i >= 0; i--) {
            Transform trans = subCrafters.GetChild(i);
            if (trans.name != "BG") {
                trans.SetParent(null, false);
                Destroy(trans.gameObject);
            }
        }

        int sizeCrafters = 0;
        int sizeHarvesters = 0;

        for (int i = 0; i < Crafting.recipeList.Count; i++) {
            Crafting.Recipe recipe = Crafting.recipeList[i];

            if (recipe.type != Crafting.Recipe.Type.Harvester && recipe.type != Crafting.Recipe.Type.Crafter) {
                continue;
            }

            // dWaste controls the WasteDisposal side button instead of getting a generated button.
            // The button shows now if the recipe has no unlock event, and otherwise when the event
            // fires.
            if (recipe.Name == "dWaste") {
                if (recipe.eventSingleSave == null) {
                    ShowButton("SideDown", "WasteDisposal");
                } else {
                    Scenario_Event.AddEvent(recipe.eventSingleSave, delegate (bool silent) {
                        ShowButton("SideDown", "WasteDisposal");
                    });
                }
            }

            // These recipes get no generated button. Waste has its own side button, vials and
            // equipment live in the research panel, and blueprints are left out.
            if (recipe.Name == "dWaste"
                || recipe.Name == "dBlueprint Tier 1" || recipe.Name == "dBlueprint Tier 2" || recipe.Name == "dBlueprint Tier 3" || recipe.Name == "dBlueprint Tier 4"
                || recipe.Name == "dRed Vial" || recipe.Name == "dBlue Vial" || recipe.Name == "dScience Equipment" || recipe.Name == "dPurple Vial" || recipe.Name == "dBrown Vial"
                ) {
                continue;
            }

            // Counted even when the button is deferred, so the background is sized for the
            // eventual total.
            if (recipe.type == Crafting.Recipe.Type.Crafter) {
                sizeCrafters++;
            } else {
                sizeHarvesters++;
            }

            if (recipe.eventSingleSave == null) {
                AddButton(recipe);
            } else {
                // The recipe is declared inside the loop body, so each delegate captures its own
                // recipe rather than the last one.
                Scenario_Event.AddEvent(recipe.eventSingleSave, delegate (bool silent) {
                    AddButton(recipe);
                });
            }
        }

        // Resize holders
        subHarvesters.Find("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(390, Mathf.Ceil(sizeHarvesters / 6f) * 64);
        subCrafters.Find("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(390, Mathf.Ceil(sizeCrafters / 6f) * 64);
    }

    public static void RefreshActiveButtons() {
        instance.RefreshActiveButtons_Instance();
    }
    private void RefreshActiveButtons_Instance() {
        GameHandler.BuildMode buildMode;
        Crafting.Recipe crafterRecipe;
        Building_House.Type houseType;
        GameHandler.GetActiveBuildMode(out buildMode, out crafterRecipe, out houseType);

        switch (buildMode) {
            // Modes not listed below leave the open panel and the highlight as they were.
            case GameHandler.BuildMode.None:
                SetSub(Sub.None);
                buttonSelected.gameObject.SetActive(false);
                break;
            case GameHandler.BuildMode.Road:
            case GameHandler.BuildMode.Road_2:
                SetSub(Sub.None);
                LocateButtonSelected(sideLeft, "Road");
                break;
            case GameHandler.BuildMode.Demolish:
                SetSub(Sub.None);
                LocateButtonSelected(sideLeft, "Demolish");
                break;
            case GameHandler.BuildMode.Storage:
                SetSub(Sub.None);
                LocateButtonSelected(sideLeft, "Storage");
                break;
            case GameHandler.BuildMode.NewRouteDrag:
            case GameHandler.BuildMode.NewRouteDrag_2:
                SetSub(Sub.None);
                LocateButtonSelected(sideLeft, "DragRoute");
                break;
            case GameHandler.BuildMode.WasteDisposal:
                SetSub(Sub.None);
                LocateButtonSelected(sideDown, "WasteDisposal");
                break;

            case GameHandler.BuildMode.Marketplace:
                SetSub(Sub.Housing);
                LocateButtonSelected(subHousing, "Marketplace");
                break;
            case GameHandler.BuildMode.House:
                SetSub(Sub.Housing);
                switch (houseType) {
                    case Building_House.Type.Worker: LocateButtonSelected(subHousing, "Worker"); break;
                    case Building_House.Type.Researcher: LocateButtonSelected(subHousing, "Researcher"); break;
                    case Building_House.Type.Engineer: LocateButtonSelected(subHousing, "Engineer"); break;
                    case Building_House.Type.Expert: LocateButtonSelected(subHousing, "Expert"); break;
                }
                break;

            case GameHandler.BuildMode.Crafter:
                // Research recipes are checked by name before the harvester test and mapped to the
                // fixed research button names. An unmatched name falls back to RedVial.
                if (crafterRecipe.Name == "dRed Vial" || crafterRecipe.Name == "dBlue Vial" || crafterRecipe.Name == "dScience Equipment" || crafterRecipe.Name == "dBrown Vial" || crafterRecipe.Name == "dPurple Vial") {
                    SetSub(Sub.Research);
                    string placedButton = "RedVial";
                    if (crafterRecipe.Name == "dRed Vial") placedButton = "RedVial";
                    if (crafterRecipe.Name == "dBlue Vial") placedButton = "BlueVial";
                    if (crafterRecipe.Name == "dScience Equipment") placedButton = "ScienceEquipment";
                    if (crafterRecipe.Name == "dBrown Vial") placedButton = "BrownVial";
                    if (crafterRecipe.Name == "dPurple Vial") placedButton = "PurpleVial";
                    LocateButtonSelected(subResearch, placedButton);
                } else if (crafterRecipe.IsHarvester()) {
                    SetSub(Sub.Harvesters);
                    LocateButtonSelected(subHarvesters, crafterRecipe.Name);
                } else {
                    SetSub(Sub.Crafters);
                    LocateButtonSelected(subCrafters, crafterRecipe.Name);
                }
                break;

            case GameHandler.BuildMode.Lab:
                SetSub(Sub.Research);
                LocateButtonSelected(subResearch, "Lab");
                break;
        }
    }
    /// <summary>
    /// Moves the single shared highlight under the target button. Setting it as the first sibling
    /// draws it behind the button's own children, because UI children render in sibling order.
    /// </summary>
    private void LocateButtonSelected(Transform sub, string buttonName) {
        buttonSelected.gameObject.SetActive(true);
        buttonSelected.SetParent(sub.Find(buttonName), false);
        buttonSelected.anchoredPosition = Vector2.zero;
        buttonSelected.SetAsFirstSibling();
    }


    private void AddButton(Crafting.Recipe recipe) {
        Transform sub = subHarvesters;
        if (recipe.type == Crafting.Recipe.Type.Crafter) {
            sub = subCrafters;
        }

        // Subtracts one for the BG child. For example, BG plus 7 buttons gives index 7, so posX 1
        // and posY 1, which places the button at (96, 96). Deferred buttons are placed in the
        // order their events fire, not in recipe-list order.
        int buttonIndex = sub.childCount - 1;
        int posX = buttonIndex % 6;
        // The integer division already floors the value, so Mathf.Floor does not change it.
        int posY = (int)Mathf.Floor((float)(buttonIndex / 6));

        Transform uiButtonsButton = Instantiate(pfUIButtons_Button);
        uiButtonsButton.name = recipe.Name;
        uiButtonsButton.SetParent(sub, false);
        uiButtonsButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(32 + 64 * posX, 32 + 64 * posY);
        uiButtonsButton.Find("Sprite").GetComponent<Image>().sprite = SpriteHolder.GetSprite(recipe.spriteName);
        uiButtonsButton.GetComponent<Button_UI>().ClickFunc = delegate () {
            GameHandler.SetBuildMode(GameHandler.BuildMode.Crafter, recipe);
        };

        Structs.Cost buildingCost = Building.GetBuildCost(Building.Type.Crafter, recipe);
        // Harvester tooltips show no inputs and use the gather outputs. Crafter tooltips show both
        // inputs and outputs.
        if (recipe.IsHarvester()) {
            // Tooltip
            Tooltip_RecipeCost.AddTip(uiButtonsButton, recipe.NameReadable, buildingCost, null, Crafting.GetRecipeGatherOutputs(recipe));
        } else {
            // Tooltip
            Tooltip_RecipeCost.AddTip(uiButtonsButton, recipe.NameReadable, buildingCost, Crafting.GetRecipeInputs(recipe), Crafting.GetRecipeOutputs(recipe));
        }
    }

    /// <summary>
    /// The parent is looked up by name under this transform, so it must be a direct child such as
    /// "SideDown".
    /// </summary>
    private void HideButton(string parent, string buttonName) {
        transform.Find(parent).Find(buttonName).gameObject.SetActive(false);
    }
    private void ShowButton(string parent, string buttonName) {
        transform.Find(parent).Find(buttonName).gameObject.SetActive(true);
    }

    public static void HideAllButtons() {
        instance.HideAllButtons_Instance();
    }
    /// <summary>
    /// Hides every button inside the sub-panels except BG, plus the fixed side and tab buttons. The
    /// sub-panel containers themselves are left untouched.
    /// </summary>
    private void HideAllButtons_Instance() {
        foreach (Transform trans in subHousing) {
            if (trans.name != "BG") {
                trans.gameObject.SetActive(false);
            }
        }
        foreach (Transform trans in subHarvesters) {
            if (trans.name != "BG") {
                trans.gameObject.SetActive(false);
            }
        }
        foreach (Transform trans in subCrafters) {
            if (trans.name != "BG") {
                trans.gameObject.SetActive(false);
            }
        }
        foreach (Transform trans in subResearch) {
            if (trans.name != "BG") {
                trans.gameObject.SetActive(false);
            }
        }

        sideLeft.Find("Demolish").gameObject.SetActive(false);
        sideLeft.Find("Storage").gameObject.SetActive(false);
        sideLeft.Find("Road").gameObject.SetActive(false);
        sideLeft.Find("DragRoute").gameObject.SetActive(false);
        sideDown.Find("Housing").gameObject.SetActive(false);
        sideDown.Find("Harvesters").gameObject.SetActive(false);
        sideDown.Find("Crafters").gameObject.SetActive(false);
        sideDown.Find("Research").gameObject.SetActive(false);
        sideDown.Find("WasteDisposal").gameObject.SetActive(false);
    }

    /// <summary>
    /// These take a bool so they fit the event callback shape used with Scenario_Event.AddEvent.
    /// Each one reveals one locked button.
    /// </summary>
    public static void ResearchersAvailable(bool silent) {
        instance.subHousing.Find("Researcher").gameObject.SetActive(true);
    }
    public static void EngineersAvailable(bool silent) {
        instance.subHousing.Find("Engineer").gameObject.SetActive(true);
    }
    public static void ExpertsAvailable(bool silent) {
        instance.subHousing.Find("Expert").gameObject.SetActive(true);
    }
    public static void LabAvailable(bool silent) {
        instance.ShowButton("SubResearch", "Lab");
    }

    public static void RefreshVisibility() {
        instance.RefreshVisibility_Instance();
    }
    private void RefreshVisibility_Instance() {
        if (Assistant.IsEnabled()) {
            return;
        }
    }

    /// <summary>
    /// A tab button's tooltip is simply its own name.
    /// </summary>
    private void SetupButton(string parent, string buttonName, Sub sub) {
        SetupButton(parent, buttonName, delegate () {
            SetSub(sub);
        });
        Tooltip_UI.AddTip(transform.Find(parent).Find(buttonName), buttonName);   // Tooltip
    }

    /// <summary>
    /// The tooltip falls back to the button name when no text is given. The cost comes from the
    /// building type mapped from the mode.
    /// </summary>
    private void SetupButton(string parent, string buttonName, GameHandler.BuildMode buildMode, string tooltip = null) {
        SetupButton(parent, buttonName, delegate () {
            GameHandler.SetBuildMode(buildMode);
        });

        Structs.Cost buildingCost = Building.GetBuildCost(GameHandler.BuildModeToBuildingType(buildMode));
        // Tooltip
        Tooltip_BuildCost.AddTip(transform.Find(parent).Find(buttonName), tooltip == null ? buttonName : tooltip, buildingCost);
    }

    private void SetupButton(string parent, string buttonName, Crafting.Recipe recipe) {
        SetupButton(parent, buttonName, delegate () {
            GameHandler.SetBuildMode(GameHandler.BuildMode.Crafter, recipe);
        });

        Structs.Cost buildingCost = Building.GetBuildCost(Building.Type.Crafter, recipe);
        if (recipe.IsHarvester()) {
            // Tooltip
            Tooltip_RecipeCost.AddTip(transform.Find(parent).Find(buttonName), recipe.NameReadable, buildingCost, null, Crafting.GetRecipeOutputs(recipe));
        } else {
            // Tooltip
            Tooltip_RecipeCost.AddTip(transform.Find(parent).Find(buttonName), recipe.NameReadable, buildingCost, Crafting.GetRecipeInputs(recipe), Crafting.GetRecipeOutputs(recipe));
        }

        // A locked recipe button is hidden now. The callback finds the button again by name when
        // the event fires.
        if (recipe.eventSingleSave != null) {
            transform.Find(parent).Find(buttonName).gameObject.SetActive(false);

            Scenario_Event.AddEvent(recipe.eventSingleSave, delegate (bool silent) {
                transform.Find(parent).Find(buttonName).gameObject.SetActive(true);
            });
        }

    }

    /// <summary>
    /// The hotkey appears in brackets only when it is set. With KeyCode.None the suffix is empty,
    /// leaving "Worker House " with a trailing space.
    /// </summary>
    private void SetupButton(string parent, string buttonName, Building_House.Type houseType, KeyCode hotkey = KeyCode.None) {
        SetupButton(parent, buttonName, delegate () {
            GameHandler.SetBuildMode(GameHandler.BuildMode.House, houseType);
        });
        transform.Find(parent).Find(buttonName).gameObject.SetActive(houseType == Building_House.Type.Worker);
        // Tooltip
        Structs.Cost buildingCost = Building.GetBuildCost(Building.Type.House, null, houseType);
        Tooltip_Worker.AddTip(transform.Find(parent).Find(buttonName), houseType + " House " + (hotkey != KeyCode.None ? "[" + hotkey + "]" : string.Empty), Scenario_Info.sWorkers.GetWorkerNeedsTypes(houseType), buildingCost);
    }

    /// <summary>
    /// Every other overload routes through here. Assigning ClickFunc replaces any earlier handler.
    /// </summary>
    private void SetupButton(string parent, string buttonName, MyUtils.DelVoid clickFunc) {
        transform.Find(parent).Find(buttonName).GetComponent<Button_UI>().ClickFunc = clickFunc;
    }

    /// <summary>
    /// Closes every panel first and then opens at most one, so two panels are never shown together.
    /// </summary>
    private void SetSub(Sub sub) {
        activeSub = sub;

        subHousing.gameObject.SetActive(false);
        subHarvesters.gameObject.SetActive(false);
        subCrafters.gameObject.SetActive(false);
        subResearch.gameObject.SetActive(false);

        switch (sub) {
            case Sub.None: break;
            case Sub.Housing:
                subHousing.gameObject.SetActive(true);
                break;
            case Sub.Harvesters:
                subHarvesters.gameObject.SetActive(true);
                break;
            case Sub.Crafters:
                subCrafters.gameObject.SetActive(true);
                break;
            case Sub.Research:
                subResearch.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Closes the panels only. The highlight and the build mode are not changed here.
    /// </summary>
    public static void SelectMouse() {
        instance.SetSub(Sub.None);
    }
}

/*
 * Builds the scenario editor's scrollable list of rows for the selected tab. Each row is bound to
 * scenario data through button callbacks that change the data and then call Refresh_Instance,
 * which rebuilds every row from scratch. Refresh_Instance clears the container, resets rowCount
 * and lets the tab's Show method add rows through Row, 25 px apart, then sizes the container from
 * the count. Event buttons switch to the Events tab on one event, kept in eventName, eventSave and
 * setEvent until a tab button or Back clears setEvent. The public static helpers make, clear and
 * wire rows for the other editor windows as well.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// The scenario editor's main panel. One tab of rows at a time: the islands, then the scenario's
/// data. Its static row helpers also build the rows of the other editor panels.
/// </summary>
public class Editor_ScenarioMap : MonoBehaviour {

    /// <summary>
    /// Awake looks up a button under Tabs named after each value plus Btn, for example EventsBtn,
    /// so every value needs a matching button or Awake fails on the lookup.
    /// </summary>
    private enum Tab {
        Islands, Objectives, Missions, Contracts, Messages, Buildings, Costs, Recipes, Events, Sprites
    }

    private static Editor_ScenarioMap instance;

    public Transform pfEditor_ScenarioMap_Item;

    /// <summary>
    /// Starts at Islands, the enum's first value, until a tab button or an event button changes it.
    /// </summary>
    private Tab tab;
    /// <summary>
    /// Found once in Awake. Row adds rows here, while ClearRows finds the same object again by the
    /// same path.
    /// </summary>
    private Transform container;
    /// <summary>
    /// Counts the rows added since the last clear. Row uses it for each new row's offset, and
    /// Refresh_Instance uses it for the container height.
    /// </summary>
    private int rowCount;

    /// <summary>
    /// The event open in the Events tab, and how its owner stores a replacement. While setEvent is
    /// null the tab lists the scenario's own unlock events.
    /// </summary>
    private string eventName;
    private Scenario_Event.SingleSave eventSave;
    /// <summary>
    /// PickEventType calls this without a check. That is only reachable from the single-event view,
    /// which ShowEvents shows only while this is set.
    /// </summary>
    private Action<Scenario_Event.SingleSave> setEvent;

    private void Awake() {
        instance = this;
        container = transform.Find("Container").Find("Container");
        // Since C# 5, the foreach variable is new on each pass, so each button's closure keeps its
        // own tab value.
        foreach (Tab tabValue in Enum.GetValues(typeof(Tab))) {
            transform.Find("Tabs").Find(tabValue + "Btn").GetComponent<Button_UI>().ClickFunc = () => {
                tab = tabValue;
                // Clearing the setter means that clicking the Events tab lists the scenario's
                // unlock events instead of reopening the last event.
                setEvent = null;
                Refresh_Instance();
            };
        }
        transform.Find("RoutesBtn").GetComponent<Button_UI>().ClickFunc = Editor_Routes.Show;
        transform.Find("SaveBtn").GetComponent<Button_UI>().ClickFunc = Scenario_Info.Save;
        Event_Speaker.Add_Listener(Event_Callback, "Editor_ScenarioMap");
    }

    public void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
            case Event_Trigger.First_Tick_Late:
                // Rows are filled on the first late tick only in editor mode. Otherwise the list
                // stays empty until a tab button is clicked.
                if (GameHandler.isInEditorMode) {
                    Refresh_Instance();
                }
                break;
        }
    }

    public static void Refresh() {
        instance.Refresh_Instance();
    }

    private void Refresh_Instance() {
        // The title is the tab's enum name in capitals, so the Objectives tab shows OBJECTIVES.
        transform.Find("Title").GetComponent<Text>().text = tab.ToString().ToUpper();
        ClearRows(transform);
        // Reset after clearing so that the first new row lands at y 0, where the old first row
        // was.
        rowCount = 0;
        switch (tab) {
            case Tab.Islands: ShowIslands(); break;
            case Tab.Objectives: ShowObjectives(); break;
            case Tab.Missions: ShowMissions(); break;
            case Tab.Contracts: ShowContracts(); break;
            case Tab.Messages: ShowMessages(); break;
            case Tab.Buildings: ShowBuildings(); break;
            case Tab.Costs: ShowCosts(); break;
            case Tab.Recipes: ShowRecipes(); break;
            case Tab.Events: ShowEvents(); break;
            case Tab.Sprites: ShowSprites(); break;
        }
        // 25 px per row, matching Row's spacing. For example, 4 islands plus the Add Island row
        // give 5 rows and a height of 125.
        container.GetComponent<RectTransform>().sizeDelta = new Vector2(485, 25 * rowCount);
    }

    private Transform Row(string text, Sprite sprite = null) {
        // The post-increment places this row at the current count times -25 before counting it, so
        // the first three rows sit at 0, -25 and -50.
        return NewRow(pfEditor_ScenarioMap_Item, container, new Vector3(0, -25 * rowCount++), text, sprite);
    }

    private void ShowIslands() {
        List<MapManager.MapSingle> map = MapManager.GetMap();
        for (int i = 0; i < map.Count; i++) {
            MapManager.MapSingle mapSingle = map[i];
            Transform row = Row("Island " + (i + 1) + ": " + mapSingle.width + "x" + mapSingle.height + " at " + mapSingle.x + "," + mapSingle.y);
            // mapSingle is declared inside the loop, so each SelectBtn centres the camera on its
            // own island.
            SetBtn(row, "SelectBtn", () => GameHandler.MoveCamera(mapSingle.GetCenterVector3()));
        }
        // An island is not added here. The button switches the editor mouse mode to choosing the
        // new island's position.
        SetBtn(Row("Add Island"), "AddBtn", () => GameHandler.SetEditorMouseMode(GameHandler.EditorMouseMode.NewIsland_Pos));
    }

    private void ShowObjectives() {
        List<Objectives.Single> objectiveList = Scenario_Info.sObjectives.objectiveList;
        for (int i = 0; i < objectiveList.Count; i++) {
            Objectives.Single objective = objectiveList[i];
            // MoveObjective takes 1-based positions, and this row is at i + 1.
            int pos = i + 1;
            Transform row = EventRow(pos + ". " + objective.objectiveText, objective.scenarioEventSingleSave, save => objective.scenarioEventSingleSave = save);
            // The third objective (pos 3), for example, asks for position 2 when moved up and 4
            // when moved down. The list is then rebuilt in its new order, renumbering every row.
            SetBtn(row, "UpBtn", () => { Scenario_Info.sObjectives.MoveObjective(objective, pos - 1); Refresh_Instance(); });
            SetBtn(row, "DownBtn", () => { Scenario_Info.sObjectives.MoveObjective(objective, pos + 1); Refresh_Instance(); });
        }
        Transform addRow = Row("Add Objective");
        // The input starts with placeholder text. Whatever it holds when AddBtn is clicked becomes
        // the objective's text.
        InputField input = SetInput(addRow, "New Objective");
        SetBtn(addRow, "AddBtn", () => {
            // A new objective gets a fresh unique id and an event of type None carrying that
            // type's fields, so its row shows None in brackets until a type is picked.
            objectiveList.Add(new Objectives.Single(Scenario_Info.sObjectives.GetUniqueId(), input.text,
                new Scenario_Event.SingleSave(Scenario_Event.Type.None, Scenario_Event.GetFields(Scenario_Event.Type.None)), false));
            Refresh_Instance();
        });
    }

    private void ShowMissions() {
        Scenario_Info.S_Missions missions = Scenario_Info.sMissions;
        // The cooldown row always comes first, above the missions. Its step buttons change it by 1
        // or 10 days.
        SetStepBtns(Row("Mission Cooldown: " + missions.missionCooldown + " days"), step => { missions.missionCooldown += step; Refresh_Instance(); });
        foreach (MissionHandler.SpecialMissionContractInfo mission in missions.missionContractList) {
            Transform row = Row(GetMissionName(mission));
            SetBtn(row, "UpBtn", () => { missions.MoveUp(mission); Refresh_Instance(); });
            SetBtn(row, "DownBtn", () => { missions.MoveDown(mission); Refresh_Instance(); });
            // The step buttons change the amount; the gold comes one at a time.
            SetStepBtns(row, step => { mission.limitedAmount += step; Refresh_Instance(); });
            // Gold per good changes by exactly one per click, separate from the amount's step
            // buttons.
            SetBtn(row, "AddGoldBtn", () => { mission.goldPerGood++; Refresh_Instance(); });
            SetBtn(row, "RemGoldBtn", () => { mission.goldPerGood--; Refresh_Instance(); });
            SetBtn(row, "DeleteBtn", () => { missions.missionContractList.Remove(mission); Refresh_Instance(); });
        }
        SetBtn(Row("Add Mission"), "AddBtn", () => PickGoods(Goods.GetAllGoodTypes_Storage(), goodsType => {
            // The new mission takes the picked goods type and a fresh id. Its numbers start at
            // zero and are then adjusted on its row.
            missions.missionContractList.Add(new MissionHandler.SpecialMissionContractInfo(missions.GetUniqueId(), 0, goodsType, 0));
            Refresh_Instance();
        }));
    }

    private void ShowContracts() {
        Scenario_Info.S_Contracts contracts = Scenario_Info.sContracts;
        // The four lists are indexed together. A file may hold fewer events; a missing one is
        // null, offered from the start.
        while (contracts.events.Count < contracts.contracts.Count) contracts.events.Add(null);
        for (int i = 0; i < contracts.contracts.Count; i++) {
            Contract.ContractInfo contract = contracts.contracts[i];
            // The closures run after the loop has ended, when the shared loop variable i is past
            // the end, so they use this per-iteration copy.
            int index = i;
            // For example, grabDefault true with amount 3 appends ", grab at start x3", and false
            // appends nothing.
            string grab = contracts.grabDefault[i] ? ", grab at start x" + contracts.grabDefaultAmount[i] : string.Empty;
            Transform row = EventRow(contract.goods.type.NameReadable + ", " + contract.goldPerGood + " gold each" + grab, contracts.events[i], save => contracts.events[index] = save);
            // ChangeGold takes the new total, not a difference, so a step of 10 on 25 gold asks
            // for 35.
            SetStepBtns(row, step => { contract.ChangeGold(contract.goldPerGood + step); Refresh_Instance(); });
            SetBtn(row, "GrabBtn", () => { contracts.grabDefault[index] = !contracts.grabDefault[index]; Refresh_Instance(); });
            SetBtn(row, "AddAmountBtn", () => { contracts.grabDefaultAmount[index]++; Refresh_Instance(); });
            SetBtn(row, "RemAmountBtn", () => { contracts.grabDefaultAmount[index]--; Refresh_Instance(); });
            SetBtn(row, "DeleteBtn", () => {
                // The same index is removed from all four lists, so the remaining entries stay
                // aligned.
                contracts.contracts.RemoveAt(index);
                contracts.events.RemoveAt(index);
                contracts.grabDefault.RemoveAt(index);
                contracts.grabDefaultAmount.RemoveAt(index);
                Refresh_Instance();
            });
        }
        SetBtn(Row("Add Contract"), "AddBtn", () => PickGoods(Goods.GetAllGoodTypes_Storage(), goodsType => {
            contracts.contracts.Add(new Contract.ContractInfo(contracts.GetUniqueId(), goodsType, 0));
            // The other three lists get matching entries for the new contract: no event, no grab
            // at start, and an amount of 0.
            contracts.events.Add(null);
            contracts.grabDefault.Add(false);
            contracts.grabDefaultAmount.Add(0);
            Refresh_Instance();
        }));
    }

    private void ShowMessages() {
        Scenario_Info.S_Messages messages = Scenario_Info.sMessages;
        // Side messages are listed before popups. Each row only opens its event; the message text
        // is not edited here.
        foreach (Scenario_Info.S_Messages.T_SideMessage message in messages.sideMessageList) {
            EventRow("Side Message: " + message.text, message.scenarioEventSingleSave, save => message.scenarioEventSingleSave = save);
        }
        foreach (Scenario_Info.S_Messages.T_Popup popup in messages.popupList) {
            EventRow("Popup: " + popup.text, popup.scenarioEventSingleSave, save => popup.scenarioEventSingleSave = save);
        }
        Transform row = Row("Add Side Message");
        InputField input = SetInput(row, "New Message");
        // Each add row reads its own input field, so the side message and popup texts are
        // independent.
        SetBtn(row, "AddBtn", () => { messages.AddNewSideMessage(input.text); Refresh_Instance(); });
        row = Row("Add Popup");
        InputField popupInput = SetInput(row, "New Popup");
        SetBtn(row, "AddBtn", () => { messages.AddNewPopup(popupInput.text); Refresh_Instance(); });
    }

    private void ShowBuildings() {
        foreach (Scenario_Info.S_MapBuildings.ExtraBuilding extraBuilding in Scenario_Info.sMapBuildings.extraBuildingList) {
            // The island shown is one above the index found for the stored id string, the same
            // 1-based numbering as the Islands tab.
            Row(GetBuildingName(extraBuilding) + ", Island " + (MapManager.GetIslandIdFromIdString(extraBuilding.islandIdString) + 1));
        }
        SetBtn(Row("Add Building"), "AddBtn", PickExtraBuilding);
    }

    private void PickExtraBuilding() {
        // The island is set once it is picked.
        List<Scenario_Info.S_MapBuildings.ExtraBuilding> choices = new List<Scenario_Info.S_MapBuildings.ExtraBuilding>();
        // These four types need only a building type. Houses add one choice per house type, and
        // crafters add one per recipe whose type isn't Main.
        foreach (Building.Type type in new Building.Type[] { Building.Type.Storage, Building.Type.Lab, Building.Type.WasteDisposal, Building.Type.Marketplace }) {
            choices.Add(new Scenario_Info.S_MapBuildings.ExtraBuilding(type, null));
        }
        foreach (Building_House.Type houseType in Enum.GetValues(typeof(Building_House.Type))) {
            choices.Add(new Scenario_Info.S_MapBuildings.ExtraBuilding(Building.Type.House, null, null, houseType));
        }
        foreach (Crafting.Recipe recipe in Crafting.recipeList) {
            if (recipe.type != Crafting.Recipe.Type.Main) {
                choices.Add(new Scenario_Info.S_MapBuildings.ExtraBuilding(Building.Type.Crafter, null, recipe.Name));
            }
        }
        // Each option carries its prepared ExtraBuilding as its value, so the pick hands back that
        // building, still without an island.
        Misc_PickOption.Show(choices.ConvertAll(choice => new Misc_PickOption.Option(choice, GetBuildingName(choice))).ToArray(), option => {
            Scenario_Info.S_MapBuildings.ExtraBuilding extraBuilding = (Scenario_Info.S_MapBuildings.ExtraBuilding)option.value;
            // Misc_PickOption hides itself after this callback returns, so the island picker
            // opens in LateUpdate.
            GameHandler.AddOnLateUpdate(() => Misc_PickOption.Show_IslandId(islandId => {
                // The island is stored as its id string before the building is added.
                // GameState.RefreshMap runs before this list is rebuilt.
                extraBuilding.islandIdString = MapManager.GetIslandIdStringFromId(islandId);
                Scenario_Info.sMapBuildings.AddExtraBuilding(extraBuilding);
                GameState.RefreshMap();
                Refresh_Instance();
            }));
        }, "Pick Building");
    }

    private void ShowCosts() {
        List<Scenario_Info.BuildingCost> costs = Scenario_Info.costs.GetBuildingCosts();
        // The two lists are read in parallel: names[i] labels costs[i].
        List<string> names = Scenario_Info.costs.GetBuildingCostsNames();
        for (int i = 0; i < costs.Count; i++) {
            Scenario_Info.BuildingCost cost = costs[i];
            Transform row = Row(names[i] + ": " + cost.buildCost);
            // The step buttons change the gold by 10 or 100; goods come one at a time.
            SetStepBtns(row, step => { cost.buildCost.gold += step * 10; Refresh_Instance(); });
            SetBtn(row, "AddGoodsBtn", () => PickGoods(Goods.GetAllGoodTypes_Storage(), goodsType => { cost.buildCost.AddGoods(goodsType); Refresh_Instance(); }));
            // The removal picker lists only the goods already in this cost.
            SetBtn(row, "RemGoodsBtn", () => PickGoods(Array.ConvertAll(cost.buildCost.goodsList, goods => goods.type), goodsType => { cost.buildCost.DelGoods(goodsType); Refresh_Instance(); }));
        }
    }

    private void ShowRecipes() {
        foreach (Crafting.Recipe recipe in Crafting.recipeList) {
            // Captured for the pickers. Adding excludes goods already present, and removing lists
            // only the goods present.
            List<GoodsType> inputs = recipe.Editor_GetItemInput();
            List<GoodsType> outputs = recipe.Editor_GetItemOutput();
            Transform row = EventRow(recipe.NameReadable + ": " + GetGoodsNames(inputs) + " > " + GetGoodsNames(outputs), recipe.eventSingleSave, save => recipe.eventSingleSave = save);
            // Recipes choose from every goods type, not only the storage goods offered by the
            // other tabs.
            SetBtn(row, "AddInputBtn", () => PickGoods(Array.FindAll(Goods.GetAllGoodTypes(), goodsType => !inputs.Contains(goodsType)), goodsType => {
                recipe.Editor_AddInput(goodsType);
                Refresh_Instance();
            }));
            SetBtn(row, "RemInputBtn", () => PickGoods(inputs.ToArray(), goodsType => {
                // The picker returns only a goods type, so the recipe's input entry is found by
                // that type before it is removed.
                recipe.Editor_RemoveInput(recipe.input.Find(item => item.goods.type == goodsType));
                Refresh_Instance();
            }));
            SetBtn(row, "AddOutputBtn", () => PickGoods(Array.FindAll(Goods.GetAllGoodTypes(), goodsType => !outputs.Contains(goodsType)), goodsType => {
                recipe.Editor_AddOutput(goodsType);
                Refresh_Instance();
            }));
            SetBtn(row, "RemOutputBtn", () => PickGoods(outputs.ToArray(), goodsType => {
                // Same lookup as for inputs, against the output list.
                recipe.Editor_RemoveOutput(recipe.output.Find(item => item.goods.type == goodsType));
                Refresh_Instance();
            }));
            SetBtn(row, "DeleteBtn", () => { Crafting.RemoveRecipe(recipe); Refresh_Instance(); });
        }
        Transform addRow = Row("Add Recipe");
        InputField input = SetInput(addRow, "New Recipe");
        SetBtn(addRow, "AddBtn", () => {
            // A null value makes a crafter; a fertility type makes its harvester.
            List<Misc_PickOption.Option> options = new List<Misc_PickOption.Option>() { new Misc_PickOption.Option(null, "Crafter") };
            foreach (GoodsType fertilityType in GoodsType.GetFertilityTypes()) {
                options.Add(new Misc_PickOption.Option(fertilityType, "Harvester: " + fertilityType.NameReadable));
            }
            Misc_PickOption.Show(options.ToArray(), option => {
                GoodsType fertilityType = (GoodsType)option.value;
                // The recipe name is read from the add row's input when the type is picked, not
                // when AddBtn is clicked.
                Crafting.NewRecipe(new Crafting.Recipe(input.text, string.Empty, fertilityType == null ? Crafting.Recipe.Type.Crafter : Crafting.Recipe.Type.Harvester, fertilityType));
                Refresh_Instance();
            }, "New Recipe");
        });
    }

    private void ShowEvents() {
        // With no setter there is no single event open, so the scenario-wide unlock events are
        // listed, each row opening its own event.
        if (setEvent == null) {
            Scenario_Info.S_MapInfo mapInfo = Scenario_Info.sMapInfo;
            EventRow("Lab", mapInfo.labAvailableEvent, save => mapInfo.labAvailableEvent = save);
            EventRow("Airship", mapInfo.airshipAvailableEvent, save => mapInfo.airshipAvailableEvent = save);
            EventRow("Ship", mapInfo.shipAvailableEvent, save => mapInfo.shipAvailableEvent = save);
            EventRow("Token 1", mapInfo.token1AvailableEvent, save => mapInfo.token1AvailableEvent = save);
            EventRow("Token 2", mapInfo.token2AvailableEvent, save => mapInfo.token2AvailableEvent = save);
            EventRow("Token 3", mapInfo.token3AvailableEvent, save => mapInfo.token3AvailableEvent = save);
            EventRow("Token 4", mapInfo.token4AvailableEvent, save => mapInfo.token4AvailableEvent = save);
            EventRow("Token 5", mapInfo.token5AvailableEvent, save => mapInfo.token5AvailableEvent = save);
            EventRow("Researchers", Scenario_Info.sWorkers.researcherAvailableEvent, save => Scenario_Info.sWorkers.researcherAvailableEvent = save);
            EventRow("Engineers", Scenario_Info.sWorkers.engineerAvailableEvent, save => Scenario_Info.sWorkers.engineerAvailableEvent = save);
            EventRow("Experts", Scenario_Info.sWorkers.expertAvailableEvent, save => Scenario_Info.sWorkers.expertAvailableEvent = save);
            EventRow("First Mission", Scenario_Info.sMissions.spawnFirstEvent, save => Scenario_Info.sMissions.spawnFirstEvent = save);
            return;
        }
        // A null save counts as type None, so its name and description still show, and no field
        // rows follow.
        Scenario_Event.Type eventType = eventSave == null ? Scenario_Event.Type.None : eventSave.type;
        SetBtn(Row(eventName + ": " + Scenario_Event.GetName(eventType)), "SelectBtn", PickEventType);
        Row(Scenario_Event.GetDescription(eventType));
        if (eventSave != null) {
            foreach (Scenario_Event.Field field in eventSave.fields) {
                // Field values are changed in place on the save, which is the owner's own object,
                // so edits reach the owner without setEvent.
                Transform row = Row(field.Name + ": " + field.value);
                Misc_PickOption.Option[] options = GetFieldOptions(field.type);
                if (options == null) {
                    // Number fields are stored as strings, so a step parses and reprints the
                    // value. For example, "5" with +10 becomes "15".
                    SetStepBtns(row, step => { field.value = (int.Parse(field.value) + step).ToString(); Refresh_Instance(); });
                } else {
                    SetBtn(row, "SelectBtn", () => Misc_PickOption.Show(options, option => { field.value = (string)option.value; Refresh_Instance(); }, field.Name));
                }
            }
        }
        // Back clears the setter while staying on the Events tab, so the rebuilt tab shows the
        // unlock event list again.
        SetBtn(Row("Back"), "SelectBtn", () => { setEvent = null; Refresh_Instance(); });
    }

    private void PickEventType() {
        // Each option carries its event type as the value, labelled with the type's name and
        // description.
        List<Misc_PickOption.Option> options = Scenario_Event.GetAllEventTypes().ConvertAll(type =>
            new Misc_PickOption.Option(type, Scenario_Event.GetName(type) + ": " + Scenario_Event.GetDescription(type)));
        Misc_PickOption.Show(options.ToArray(), option => {
            Scenario_Event.Type type = (Scenario_Event.Type)option.value;
            // Picking a type replaces the whole save with that type's fresh fields, dropping the
            // old values. setEvent stores it on the owner, and eventSave keeps it for the rebuilt
            // view.
            eventSave = new Scenario_Event.SingleSave(type, Scenario_Event.GetFields(type));
            setEvent(eventSave);
            Refresh_Instance();
        }, "Pick Event");
    }

    /// <summary>
    /// Fields that name goods, recipes, research, missions or contracts pick from the scenario.
    /// The others are numbers, so null.
    /// </summary>
    private static Misc_PickOption.Option[] GetFieldOptions(Scenario_Event.Field.Type fieldType) {
        List<Misc_PickOption.Option> options = new List<Misc_PickOption.Option>();
        switch (fieldType) {
            // The default case returns before the empty list is used. ShowEvents reads null as a
            // number field and gives it step buttons.
            default:
                return null;
            case Scenario_Event.Field.Type.GoodsType:
                // Goods, recipe and research options carry the internal name as the stored value
                // and the readable name as the label.
                foreach (GoodsType goodsType in Goods.GetAllGoodTypes()) options.Add(new Misc_PickOption.Option(goodsType.Name, goodsType.NameReadable));
                break;
            case Scenario_Event.Field.Type.Recipe:
                foreach (Crafting.Recipe recipe in Crafting.recipeList) options.Add(new Misc_PickOption.Option(recipe.Name, recipe.NameReadable));
                break;
            case Scenario_Event.Field.Type.ResearchType:
                foreach (Research.Single research in Research.researchList) options.Add(new Misc_PickOption.Option(research.Name, research.NameReadable));
                break;
            case Scenario_Event.Field.Type.MissionId:
                // Missions and contracts are offered by their ids, labelled as their rows are in
                // the Missions and Contracts tabs.
                foreach (MissionHandler.SpecialMissionContractInfo mission in Scenario_Info.sMissions.missionContractList) options.Add(new Misc_PickOption.Option(mission.id, GetMissionName(mission)));
                break;
            case Scenario_Event.Field.Type.ContractId:
                foreach (Contract.ContractInfo contract in Scenario_Info.sContracts.contracts) options.Add(new Misc_PickOption.Option(contract.id, contract.goods.type.NameReadable));
                break;
        }
        return options.ToArray();
    }

    private void ShowSprites() {
        foreach (string spriteName in SpriteHolder.GetScenarioSprites()) {
            // Each scenario sprite gets a row showing its name and its image in the row's Sprite
            // child.
            Row(spriteName, SpriteHolder.GetSprite(spriteName));
        }
        SetBtn(Row("Import Sprite"), "AddBtn", () => {
            // External sprites are loaded on each click before listing, and each option carries
            // its FileInfo for the import.
            SpriteHolder.LoadExternalSprites();
            List<Misc_PickOption.Option> options = new List<Misc_PickOption.Option>();
            foreach (FileInfo file in SpriteHolder.GetExternalSprites().Keys) {
                options.Add(new Misc_PickOption.Option(file, file.Name));
            }
            Misc_PickOption.Show(options.ToArray(), option => {
                SpriteHolder.ImportExternalSprite((FileInfo)option.value);
                Refresh_Instance();
            }, "Import Sprite");
        });
    }

    /// <summary>
    /// A row whose EventBtn opens its event in the Events tab, named by the row's text.
    /// </summary>
    private Transform EventRow(string name, Scenario_Event.SingleSave save, Action<Scenario_Event.SingleSave> set) {
        // For example, a row named Lab with no event shows "Lab" followed by the None type's name
        // in brackets.
        Transform row = Row(name + " [" + Scenario_Event.GetName(save == null ? Scenario_Event.Type.None : save.type) + "]");
        // Switching tabs this way keeps setEvent, unlike the tab buttons, so the Events tab opens
        // on this single event.
        SetBtn(row, "EventBtn", () => {
            eventName = name;
            eventSave = save;
            setEvent = set;
            tab = Tab.Events;
            Refresh_Instance();
        });
        return row;
    }

    /// <summary>
    /// Shows the row's TextInput holding text, for what the row adds.
    /// </summary>
    private static InputField SetInput(Transform row, string text) {
        // NewRow hides the input, so it must be shown before use.
        row.Find("TextInput").gameObject.SetActive(true);
        InputField input = row.Find("TextInput").GetComponent<InputField>();
        input.text = text;
        return input;
    }

    private static string GetMissionName(MissionHandler.SpecialMissionContractInfo mission) {
        // For example, a mission for 20 goods at 3 gold each reads as the goods' readable name
        // followed by " x20, 3 gold each".
        return mission.goodsType.NameReadable + " x" + mission.limitedAmount + ", " + mission.goldPerGood + " gold each";
    }

    private static string GetBuildingName(Scenario_Info.S_MapBuildings.ExtraBuilding extraBuilding) {
        switch (extraBuilding.type) {
            case Building.Type.House: return extraBuilding.houseType + " House";
            // Crafters are named by looking up their recipe by the stored recipe name.
            case Building.Type.Crafter: return "Crafter: " + Crafting.GetRecipe(extraBuilding.recipeName).NameReadable;
            default: return extraBuilding.type.ToString();
        }
    }

    private static string GetGoodsNames(List<GoodsType> goodsTypes) {
        // Joins the readable names with ", ". An empty list gives an empty string, so a recipe
        // with no inputs shows nothing before " > ".
        return string.Join(", ", goodsTypes.ConvertAll(goodsType => goodsType.NameReadable).ToArray());
    }

    #region rows of the editor panels
    /// <summary>
    /// Empties the window's row list, "Container/Container", and returns it.
    /// </summary>
    public static Transform ClearRows(Transform window) {
        // The path is fixed, so every window built with these helpers needs a Container inside a
        // Container.
        Transform rowContainer = window.Find("Container").Find("Container");
        foreach (Transform child in rowContainer) {
            // Destroyed at the end of the frame; new rows are placed by index, not after them.
            Destroy(child.gameObject);
        }
        return rowContainer;
    }

    /// <summary>
    /// A row has a "Text", a "Sprite" (hidden without one), buttons named "...Btn" and a
    /// "TextInput". The buttons and the input start hidden; SetBtn and SetInput show the ones the
    /// row uses.
    /// </summary>
    public static Transform NewRow(Transform pfRow, Transform rowContainer, Vector3 pos, string text, Sprite sprite = null) {
        Transform row = Instantiate(pfRow);
        // With worldPositionStays false, the row keeps its local values, so pos below is an offset
        // inside the container.
        row.SetParent(rowContainer, false);
        row.localPosition = pos;
        row.Find("Text").GetComponent<Text>().text = text;
        row.Find("Sprite").GetComponent<Image>().sprite = sprite;
        row.Find("Sprite").gameObject.SetActive(sprite != null);
        // Children are matched by name, so a new button in the prefab must end in Btn to start
        // hidden.
        foreach (Transform child in row) {
            if (child.name.EndsWith("Btn") || child.name == "TextInput") child.gameObject.SetActive(false);
        }
        return row;
    }

    /// <summary>
    /// A button only becomes visible through this call. A second call on the same name replaces its
    /// click function.
    /// </summary>
    public static void SetBtn(Transform row, string name, MyUtils.DelVoid clickFunc) {
        row.Find(name).gameObject.SetActive(true);
        row.Find(name).GetComponent<Button_UI>().ClickFunc = clickFunc;
    }

    /// <summary>
    /// AddBtn and RemBtn step by 1, Add10Btn and Rem10Btn by 10.
    /// </summary>
    public static void SetStepBtns(Transform row, Action<int> step) {
        // Each button passes its signed amount. The caller decides what a step means, for example
        // 10 gold per unit in the Costs tab.
        SetBtn(row, "AddBtn", () => step(1));
        SetBtn(row, "RemBtn", () => step(-1));
        SetBtn(row, "Add10Btn", () => step(10));
        SetBtn(row, "Rem10Btn", () => step(-10));
    }

    public static void PickGoods(GoodsType[] goodsTypes, MyUtils.DelVoid_GoodsType callback) {
        // Each option carries its goods type as the value. The callback gets it back cast, and
        // only when a pick is made.
        Misc_PickOption.Show(Array.ConvertAll(goodsTypes, goodsType => new Misc_PickOption.Option(goodsType, goodsType.NameReadable)), option => {
            callback((GoodsType)option.value);
        }, "Pick Goods");
    }
    #endregion
}

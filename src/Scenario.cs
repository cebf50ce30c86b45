using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The running scenario. Init and Load read the scenario text into Scenario_Info and start the
/// parts that are built from it; the first tick of a new game then builds the start colony.
/// </summary>
public static class Scenario {

    public static string name;

    // The text the scenario was started from. A save keeps it, so a later change to the scenario
    // file does not change a saved game.
    private static string scenarioText;
    private static List<Scenario_Info.S_ContractSingle> contractList;

    /// <summary>
    /// Built-in 'd' scenarios are text assets in Resources/Scenarios; every other name is a folder
    /// under GameHandler.SCENARIOS_LOC. Both are stored compressed, as Scenario_Info.Save writes them.
    /// </summary>
    public static void Init(string scenarioName) {
        string text;
        if (scenarioName[0] == 'd') {
            text = Save_Load_Handler.GetUnCompressedString(Resource_Loader.Load<TextAsset>("Scenarios/" + scenarioName).text);
        } else {
            text = Scenario_Info.GetFullScenarioInfo(scenarioName);
        }
        Setup(scenarioName, text);
    }

    private static void Setup(string scenarioName, string text) {
        // Scenario_Info.Init reads the scenario sprites under this name.
        name = scenarioName;
        scenarioText = text;

        // Scenario_Info.Init queues the scenario's events, so the old ones are cleared first.
        Scenario_Event.Init();
        Scenario_Info.Init(text);

        MapManager.Init();
        Objectives.Init();
        MissionHandler.Init(Scenario_Info.sMissions.missionContractList, Scenario_Info.sMissions.missionCooldown);
        Contract.Init();

        Scenario_Info.S_Contracts sContracts = Scenario_Info.sContracts;
        contractList = new List<Scenario_Info.S_ContractSingle>();
        for (int i = 0; i < sContracts.contracts.Count; i++) {
            Scenario_Info.S_ContractSingle single = new Scenario_Info.S_ContractSingle(sContracts.contracts[i], false, null);
            contractList.Add(single);
            // A contract without an event is offered from the start.
            Scenario_Event.AddSetupEvent(i < sContracts.events.Count ? sContracts.events[i] : null, delegate (bool silent) {
                single.available = true;
            });
        }

        Tile_Ground_Manager.Init();
        Tile_EdgeLine_Manager.Init();
        Tile_EdgeSquare_Manager.Init();
        Fertility_Visual_Manager.Init();
    }

    public static string GetNameString() {
        return Scenario_Info.sMapInfo.scenarioNameReadable;
    }

    public static List<Contract.ContractInfo> GetAvailableContracts() {
        List<Contract.ContractInfo> list = new List<Contract.ContractInfo>();
        foreach (Scenario_Info.S_ContractSingle single in contractList) {
            if (single.available) {
                list.Add(single.contractInfo);
            }
        }
        return list;
    }

    /// <summary>
    /// Positions are local to their island. The delivery storage stands left of the delivery, so
    /// its right entrance is the delivery's input cell; it must be built before the delivery,
    /// which links the first storage.
    /// </summary>
    public static void BuildDefault() {
        // The scenario's roads are only marked in the map until they are built here.
        foreach (MapManager.MapSingle mapSingle in MapManager.GetMap()) {
            for (int x = 0; x < mapSingle.width; x++) {
                for (int y = 0; y < mapSingle.height; y++) {
                    if (mapSingle.roadMap[x, y]) {
                        Building.Build(Building.Type.Road, x, y, Building.Layout.Down, false, null, true, true, Building_House.Type.Worker, mapSingle.islandId, true);
                    }
                }
            }
        }

        Scenario_Info.S_MapBuildings sMapBuildings = Scenario_Info.sMapBuildings;
        Pathfinding.Pos deliveryPos = sMapBuildings.deliveryPos;
        Building.Build(Building.Type.Storage, deliveryPos.x - 5, deliveryPos.y, Building.Layout.Down, false, null, true, true, islandId: 0);
        if (!MapManager.HasRoadAt(deliveryPos.x - 1, deliveryPos.y + 1, 0)) {
            Building.Build(Building.Type.Road, deliveryPos.x - 1, deliveryPos.y + 1, Building.Layout.Down, false, null, true, true, islandId: 0);
        }
        // The delivery's transporters look for their path as soon as it is built.
        MapManager.RefreshPathfinding();
        Building.Build(Building.Type.Delivery, deliveryPos.x, deliveryPos.y, Building.Layout.Down, false, null, true, true, islandId: 0);
        // A save lists the buildings in build order, and Building_Main.Load queues Main at the
        // construction, so the construction comes first.
        Building.Build(Building.Type.Construction, sMapBuildings.constructionPos.x, sMapBuildings.constructionPos.y, Building.Layout.Down, false, null, true, true, islandId: 0);
        Building.Build(Building.Type.Main, sMapBuildings.mainPos.x, sMapBuildings.mainPos.y, Building.Layout.Down, false, null, true, true, islandId: 0);

        // Island 0 starts colonized; the others get their port when colonized.
        MapManager.MapSingle.PortInfo portInfo = MapManager.GetMap()[0].portInfo;
        Building.Build(Building.Type.Port, portInfo.x, portInfo.y, portInfo.layout, false, null, true, true, Building_House.Type.Worker, 0, true);

        foreach (Scenario_Info.S_MapBuildings.ExtraBuilding extraBuilding in sMapBuildings.extraBuildingList) {
            Crafting.Recipe recipe = extraBuilding.type == Building.Type.Crafter ? Crafting.GetRecipe(extraBuilding.recipeName) : null;
            int islandId = MapManager.GetIslandIdFromIdString(extraBuilding.islandIdString);
            Building building = Building.Build(extraBuilding.type, extraBuilding.pos.x, extraBuilding.pos.y, extraBuilding.layout, false, recipe, true, true, extraBuilding.houseType, islandId, true);
            extraBuilding.buildingInstanced = building;
            if (building != null) {
                for (int i = 0; i < extraBuilding.goods.Length; i++) {
                    building.AddGoods(extraBuilding.goods[i]);
                }
            }
        }
    }

    public static void SetupDefaultRoutes() {
        foreach (Scenario_Info.S_Routes.Single route in Scenario_Info.sRoutes.routeList) {
            Building from = route.GetFromBuilding();
            Building to = route.GetToBuilding();
            // An endpoint whose building could not be built is skipped with its route.
            if (from == null || to == null) {
                continue;
            }
            List<Goods> goodsList = new List<Goods>();
            foreach (GoodsType goodsType in route.goodsList) {
                goodsList.Add(new Goods(goodsType, 1));
            }
            switch (route.type) {
                case Scenario_Info.S_Routes.Single.Type.Worker:
                    // The route starts with one worker.
                    new WorkerRoute(from, to, goodsList, WorkerRoute.Type.Normal, true, true, WorkerRoute.Tier.Worker).AddWorker(route.workerCount - 1);
                    break;
                case Scenario_Info.S_Routes.Single.Type.Airship:
                    AirshipStorage.Spawn(Building_Main.instance.GetAirshipPosition() + new Vector3(0, 30)).Setup(from, to, new GoodsGroup(goodsList), true, true);
                    break;
            }
        }
    }

    /// <summary>
    /// grabDefaultAmount 0 keeps the amount Grab gives.
    /// </summary>
    public static void SetupDefaultContracts() {
        Scenario_Info.S_Contracts sContracts = Scenario_Info.sContracts;
        for (int i = 0; i < sContracts.contracts.Count; i++) {
            if (!sContracts.grabDefault[i]) {
                continue;
            }
            Contract contract = sContracts.contracts[i].Grab();
            if (contract != null && sContracts.grabDefaultAmount[i] > 0) {
                contract.DelAmountTotal();
                for (int j = 1; j < sContracts.grabDefaultAmount[i]; j++) {
                    contract.AddAmount();
                }
            }
        }
    }

    /// <summary>
    /// Save section 0: name, the compressed scenario text, and which contracts are offered. The
    /// text is compressed so no separator of the save can appear in it.
    /// </summary>
    public static string Save() {
        string[] save = new string[] {
            name,
            Save_Load_Handler.GetCompressedString(scenarioText),
            MyUtils.Save_List(contractList, delegate (Scenario_Info.S_ContractSingle single) {
                return single.available ? "1" : "0";
            }, "#CONTRACTAVAILABLE#")
        };
        return string.Join("#SCENARIO#", save);
    }

    public static void Load(string save) {
        string[] saveArray = MyUtils.SplitString(save, "#SCENARIO#");
        Setup(saveArray[0], Save_Load_Handler.GetUnCompressedString(saveArray[1]));
        // The saved roads and goods come back with the buildings, so the scenario's start roads are
        // cleared, and so are the start goods that the delivery hands its storage when built.
        foreach (MapManager.MapSingle mapSingle in MapManager.GetMap()) {
            Array.Clear(mapSingle.roadMap, 0, mapSingle.roadMap.Length);
        }
        Scenario_Info.sMapBuildings.deliveryStorageGoods = new GoodsGroup();
    }

    public static void Load_State(string save) {
        string[] saveArray = MyUtils.SplitString(save, "#SCENARIO#");
        List<bool> availableList = MyUtils.Load_List(saveArray[2], delegate (string str) {
            return str == "1";
        }, "#CONTRACTAVAILABLE#");
        for (int i = 0; i < availableList.Count; i++) {
            contractList[i].available = availableList[i];
        }
    }
}

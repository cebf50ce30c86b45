/*
 * Holds the currently loaded scenario as static state and converts it to and from one compressed
 * text. Init splits that text on a section marker into sixteen indexed sections and hands each one
 * to a nested type's Load. Save asks each part for its text, joins the parts in the same index
 * order, compresses the result and writes it both to disk and through Steamworks_Cloud. Each
 * nested type pairs a Save, which joins its fields with its own marker, with a Load or string
 * constructor that splits and parses them back from the same positions. Several loaders also
 * register callbacks through Scenario_Event.AddSetupEvent, so loading a scenario wires up game
 * reactions as well as data. NewSandboxScenario builds a new scenario from a bundled template,
 * while NewScenario and LoadDefaultScenario store a renaming delegate that Init runs at its end.
 */
using myNameSpace;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// All members are static and shared by the whole program, and Init overwrites all of them at once.
/// Code elsewhere reads these fields directly: for example, the new-building constructor of
/// ExtraBuilding calls sMapBuildings.GetUniqueId, so sMapBuildings must already be loaded before
/// such an object is created.
/// </summary>
public static class Scenario_Info {

    /// <summary>
    /// Set from section 11 by Init before any other section is parsed, because ExtraBuilding's
    /// string constructor compares it with GameHandler.IsSavePrevious. Save does not write this
    /// field back; it writes a fixed version literal instead.
    /// </summary>
    public static string version;
    /// <summary>
    /// Raw text of section 2, assigned just before GoodsType.Init runs; this class keeps the text
    /// and does not parse it.
    /// </summary>
    public static string goodsTypes;
    /// <summary>
    /// Raw text of section 1, kept unparsed here; NewSandboxScenario calls Crafting.Init only after
    /// Init has set it.
    /// </summary>
    public static string recipes;
    /// <summary>
    /// Raw text of section 0, kept unparsed here; NewSandboxScenario calls MapManager.Init only
    /// after Init has set it.
    /// </summary>
    public static string map;
    public static Costs costs;
    public static S_MapBuildings sMapBuildings;
    public static S_Contracts sContracts;
    public static S_Missions sMissions;
    public static S_Objectives sObjectives;
    public static S_Research sResearch;
    public static S_Workers sWorkers;
    public static S_MapInfo sMapInfo;
    public static S_ScenarioSprites sScenarioSprites;
    public static S_Routes sRoutes;
    public static S_Messages sMessages;
    public static S_SandboxInfo sSandboxInfo;

    /// <summary>
    /// Derived by Init as sMapInfo.inflation / 100, so a stored inflation of 150 gives 1.5.
    /// NewSandboxScenario scales sMapInfo.inflation after Init has run and does not recompute this
    /// field, so the scaled value only shows up here after the saved file is loaded again.
    /// </summary>
    public static float inflationCalulcated;

    /// <summary>
    /// Optional hook that Init invokes, when it is non-null, as its very last step, so it sees the
    /// freshly loaded sMapInfo. NewScenario and LoadDefaultScenario set it to a delegate that
    /// renames the loaded scenario.
    /// </summary>
    public static MyUtils.DelVoid modifyName;

    /// <summary>
    /// Builds a sandbox scenario, saves it under a generated unique name and returns that name. The
    /// five difficulty-style arguments select cases 0 to 3 in the switches below; any other value
    /// keeps the default assigned before its switch. The three frequency arguments are relative
    /// weights for island size, passed on to LoadMapSingleSandbox.
    /// </summary>
    public static string NewSandboxScenario(string scenarioName, int numberOfIslands, int goldDifficulty, int researchDifficulty, int needsDifficulty, int blueprintSpeed, int fertilityDifficulty, int smallIslandFreq, int medIslandFreq, int largeIslandFreq)
    {

        // The bundled template uses the same compressed section format as a saved info.scn, so it
        // goes through the same decompression step and Init.
        string infoString = (Resource_Loader.Load("Scenarios/sSandbox") as TextAsset).text;
        infoString = Save_Load_Handler.GetUnCompressedString(infoString);
        // Init replaces every static section first, and only then are Crafting.Init and
        // MapManager.Init called, so the map list read below comes from the template.
        Scenario_Info.Init(infoString);

        Crafting.Init();
        MapManager.Init();
        

        // The readable name is also used as the description. The file name is assigned later by
        // SaveAs.
        sMapInfo.scenarioNameReadable = scenarioName;
        sMapInfo.scenarioDescription = scenarioName;

        // The template's island at index 0 is pinned at grid position 100,100, and every generated
        // island is placed relative to it.
        MapManager.GetMap()[0].x = 100;
        MapManager.GetMap()[0].y = 100;
        // The anchor sits 20 cells right of island 0's left edge and halfway up its height. For an
        // island 40 cells tall this gives (120, 120), and cogPos then becomes (1200, 1200),
        // because the search works in units ten times finer than grid cells.
        Pathfinding.Pos cog        = new Pathfinding.Pos(MapManager.GetMap()[0].x + 20, Mathf.RoundToInt(MapManager.GetMap()[0].y + MapManager.GetMap()[0].height / 2f));
        Vector2 cogPos = new Vector2(cog.x*10f, cog.y*10f);

        List<MapManager.MapSingle> list = new List<MapManager.MapSingle>();

        // All islands are drawn first and placed in a separate pass, so the list order also sets
        // the order in which they are placed and later numbered.
        for (int i = 0; i < numberOfIslands; i++)
        {
            MapManager.MapSingle mapSingle = LoadMapSingleSandbox(smallIslandFreq, medIslandFreq, largeIslandFreq);
            list.Add(mapSingle);
        }

        // These track the lowest left and bottom extent reached by any placed island, in the finer
        // units. Starting them at 9999 means that if no island gets placed, neither value drops
        // below 100 and no shift is applied.
        float minX = 9999f;
        float minY = 9999f;
        
        // Rotating (0,1) by 90 degrees about Z gives (-1,0), so the search starts pointing
        // straight left of the anchor. It then fans out 1.3 degrees per step to either side, up to
        // 39 degrees either way.
        Vector2 dirNull = new Vector2(0,1);

        // Each island scans outward in rings of growing distance, and at each distance tries
        // angles from the centre line outward. It takes the first position CanPlaceMapSingle
        // accepts, so each island sits as close to the anchor as the islands already placed allow.
        for(int i = 0; i < list.Count; i++)
        {
            MapManager.MapSingle map = list[i];
            
            bool success = false;
            
            // Distances run from 10 to 9990 in the finer units, which is 1 to 999 cells. An island
            // with no accepted spot in that whole range is left unplaced.
            for (float mag = 10f; mag < 10000f; mag += 10f)
            {
                bool exitOut = false;

                // j runs over 31 steps, and the !exitOut test ends the angle fan as soon as a spot
                // is found. At j = 0 both entries of the pair are 90 degrees, so that direction is
                // checked twice.
                for (int j = 0; j <= 30 && !exitOut; j++){

                    float step = 1.3f;
                    float[] angles = new float[] { 90f + j * step, 90f - j * step };

                    foreach (float angle in angles)
                    {
                        // Example: with mag 10 and angle 90, the rotated direction is (-1,0), so
                        // pos = (1200 - 10, 1200) = (1190, 1200), which becomes grid (119, 120) on
                        // the next line.
                        Vector2 pos = cogPos + (Vector2)(Quaternion.Euler(0,0,angle)*dirNull * mag);
                        // The int cast applies before the division, so the float is truncated and
                        // then divided as an integer. Both steps round toward zero, so -15.7
                        // becomes -15 and then -1.
                        if (MapManager.CanPlaceMapSingle(map, (int)pos.x/10, (int)pos.y/10)){
                            // Only the lower bounds are tracked, since the shift applied later
                            // only moves islands toward larger coordinates. The island's extent is
                            // subtracted at ten times its cell size.
                            if (pos.x-map.width * 10f < minX){
                                minX = pos.x-map.width * 10f;
                            }
                            if (pos.y-map.height * 10f < minY){
                                minY = pos.y-map.height * 10f;
                            }
                            success = true;
                            exitOut = true;
                            break;
                        }
                    }
                        
                }

                // The break inside the foreach only leaves the angle pair, and the j loop stops on
                // !exitOut, so this break is what ends the distance loop once a spot is found.
                if (exitOut)
                {
                    break;
                }

            }

            // Only islands that found a spot are passed to AddMap. The numbering and shift loop
            // below still walks the whole drawn list.
            if (success)
            {
                MapManager.AddMap(map);
            }
            
        }

        // The shift is in grid cells: round(100 - minX) divided by 10 with integer division. For
        // example, minX = -350 gives 450 / 10 = 45 cells, while minX = 95 gives 5 / 10 = 0, so no
        // shift.
        int translateX = 0;
        int translateY = 0;

        if (minX < 100){
            translateX = Mathf.RoundToInt(100f - minX)/10;
        }
        if (minY < 100){
            translateY = Mathf.RoundToInt(100f - minY)/10;
        }

        for (int i = 0; i < list.Count; i++)
        {
            MapManager.MapSingle map = list[i];

            // Ids start at 1 because id 0 belongs to the template's home island; they are given in
            // the order the islands were drawn.
            map.SetMapId(i + 1);
            
            map.x += translateX;
            map.y += translateY;

        }
        // The home island gets the same shift as the others, so the relative layout found by the
        // search is kept.
        MapManager.GetMap()[0].x += translateX;
        MapManager.GetMap()[0].y += translateY;

        // This is the exclusive upper bound on the random number of fertility blobs per goods type
        // per island: 30 for setting 1, 10 for setting 3, and 20 otherwise.
        int numberOfFertility = 20;
        switch (fertilityDifficulty)
        {
            case 0:
                numberOfFertility = 20;
                break;
            case 1:
                numberOfFertility = 30;
                break;
            case 2:
                numberOfFertility = 20;
                break;
            case 3:
                numberOfFertility = 10;
                break;
        }

        List<MapManager.MapSingle> allSingles = MapManager.GetMap();
        // True only during the first pass of the loop, so only the first map in GetMap is
        // guaranteed at least 6 blobs of the goods type named dWood.
        bool doWood = true;
        foreach (MapManager.MapSingle mapSingle in allSingles)
        {
            int width = mapSingle.width;
            int height = mapSingle.height;
            // Every fertility goods type gets its own grid, built fresh for each island. The loop
            // rebuilds the island's fertility for every type, and types that get no blobs end up
            // all zero.
            foreach (GoodsType goodsType in GoodsType.GetFertilityTypes())
            {
                float[,] fertilityArray = new float[width, height];
                // The integer Random.Range excludes its maximum, so with a bound of 10 the result
                // is 0 to 9. Draws of 0 to 3 produce no blobs at all, so four of the ten outcomes
                // leave this type absent on the island.
                int num = UnityEngine.Random.Range(0, numberOfFertility);

                if (doWood && goodsType.Name == "dWood" && num < 6)
                {
                    num = 6;
                }
                if (num >= 4)
                {
                    for (int i = 0; i < num; i++)
                    {
                        // A blob starts at a random cell, with a whole-number starting power of 1
                        // to 4 (the integer Range excludes 5) and a decay between 0.05 and 0.35
                        // per ring.
                        Pathfinding.Pos startPos = new Pathfinding.Pos(UnityEngine.Random.Range(0, width), UnityEngine.Random.Range(0, height));

                        float power = UnityEngine.Random.Range(1, 5);
                        float powerDecrease = UnityEngine.Random.Range(0.05f, 0.35f);
                        int distance = 0;
                        // Rings keep spreading while power stays above 0.3. For example, with
                        // power 2 and decay 0.35, rings 0 to 4 receive 2, 1.65, 1.3, 0.95 and 0.6,
                        // and the next value, 0.25, stops the loop.
                        while (power > 0.3f)
                        {
                            List<Pathfinding.Pos> posList = new List<Pathfinding.Pos>();

                            // Builds the diamond of cells at Manhattan distance `distance` from
                            // the start, and the guards keep any cell from being added twice.
                            // Distance 0 yields only the start cell, distance 1 yields the four
                            // neighbours, and distance d yields 4d cells.
                            for (int j = 0; j <= distance; j++)
                            {
                                if (j > 0)
                                {
                                    posList.Add(new Pathfinding.Pos(startPos.x + j, startPos.y + distance - j));
                                }
                                if (j < distance)
                                {
                                    posList.Add(new Pathfinding.Pos(startPos.x - j, startPos.y + distance - j));
                                }
                                if (j > 0 && j < distance)
                                {
                                    posList.Add(new Pathfinding.Pos(startPos.x + j, startPos.y - distance + j));
                                }
                                posList.Add(new Pathfinding.Pos(startPos.x - j, startPos.y - distance + j));
                            }
                            foreach (Pathfinding.Pos pos in posList)
                            {
                                // Only cells that CanBuildAt accepts receive fertility. The array
                                // is indexed right after this check, so the check must also
                                // exclude cells outside the width by height grid.
                                if (mapSingle.CanBuildAt(pos.x, pos.y))
                                {
                                    // Overlapping blobs add up, and the sum is capped at 3, so a
                                    // cell's fertility ends up between 0 and 3.
                                    float value = power + fertilityArray[pos.x, pos.y];
                                    if (value > 3f)
                                    {
                                        value = 3;
                                    }
                                    fertilityArray[pos.x, pos.y] = value;
                                }
                            }
                            distance++;
                            power -= powerDecrease;
                        }
                    }
                }

                // The outer variable walks the first array dimension, the width, and the inner one
                // walks the second, the height. Both arrays are indexed the same way.
                // Mathf.RoundToInt sends .5 to the nearest even number, so 2.5 becomes 2 and 1.5
                // becomes 2.
                for (int y = 0; y < width; y++)
                {
                    for (int x = 0; x < height; x++)
                    {
                        mapSingle.fertility[goodsType][y, x] = Mathf.RoundToInt(fertilityArray[y, x]);
                    }
                }
            }
            // Cleared after the first map, so the minimum wood blob count applies to one island
            // only.
            doWood = false;
        }

        // Setting 1 multiplies the stored inflation by 1.7 and setting 3 by 0.8. For example, an
        // inflation of 100 becomes 170 or 80, and any other setting leaves it unchanged.
        float goldMult = 1f;

        switch (goldDifficulty)
        {
            case 0:
                goldMult = 1f;
                break;
            case 1:
                goldMult = 1.7f;
                break;
            case 2:
                goldMult = 1f;
                break;
            case 3:
                goldMult = 0.8f;
                break;
        }

        sMapInfo.inflation*= goldMult;

        // This replaces the blueprint amount of every research entry with the same count rather
        // than scaling it: 15 for setting 1, 40 for setting 3, and 30 otherwise.
        int researchCount = 30;

        switch (researchDifficulty)
        {
            case 0:
                researchCount = 30;
                break;
            case 1:
                researchCount = 15;
                break;
            case 2:
                researchCount = 30;
                break;
            case 3:
                researchCount = 40;
                break;
        }

        foreach(Research.Single researchSingle in sResearch.researchList)
        {
            researchSingle.blueprintAmount = researchCount;
        }

        // Scales every recipe's total time: setting 1 halves it, setting 2 multiplies it by 0.8,
        // and settings 0 and 3 keep it as it is.
        float recipeMult = 1f;

        switch (blueprintSpeed)
        {
            case 0:
                recipeMult = 1f;
                break;
            case 1:
                recipeMult = 0.5f;
                break;
            case 2:
                recipeMult = 0.8f;
                break;
            case 3:
                recipeMult = 1f;
                break;
        }

        foreach (var recipe in Crafting.recipeList)
        {
            recipe.timeTotal *= recipeMult;
        }

        // All four consumption tiers of every need, in all four house categories, are scaled by
        // this factor and truncated by the int cast. For example, 45 ticks times 1.3 is 58.5,
        // which becomes 58.
        float needsMult = 1f;

        switch (needsDifficulty)
        {
            case 0:
                needsMult = 1f;
                break;
            case 1:
                needsMult = 1.3f;
                break;
            case 2:
                needsMult = 1f;
                break;
            case 3:
                needsMult = 0.8f;
                break;
        }

        // sWorkers is a struct, but its need lists are reference types, so changing the Need
        // objects through it does change the loaded scenario data.
        foreach (Scenario_Info.S_Workers.Need need  in sWorkers.workerNeeds)
        {
            need.consumptionTicks = (int)(need.consumptionTicks * needsMult);
            need.consumptionTicks2 = (int)(need.consumptionTicks2 * needsMult);
            need.consumptionTicks3 = (int)(need.consumptionTicks3 * needsMult);
            need.consumptionTicks4 = (int)(need.consumptionTicks4 * needsMult);
        }
        foreach (Scenario_Info.S_Workers.Need need in sWorkers.researcherNeeds)
        {
            need.consumptionTicks = (int)(need.consumptionTicks * needsMult);
            need.consumptionTicks2 = (int)(need.consumptionTicks2 * needsMult);
            need.consumptionTicks3 = (int)(need.consumptionTicks3 * needsMult);
            need.consumptionTicks4 = (int)(need.consumptionTicks4 * needsMult);
        }
        foreach (Scenario_Info.S_Workers.Need need in sWorkers.engineerNeeds)
        {
            need.consumptionTicks = (int)(need.consumptionTicks * needsMult);
            need.consumptionTicks2 = (int)(need.consumptionTicks2 * needsMult);
            need.consumptionTicks3 = (int)(need.consumptionTicks3 * needsMult);
            need.consumptionTicks4 = (int)(need.consumptionTicks4 * needsMult);
        }
        foreach (Scenario_Info.S_Workers.Need need in sWorkers.expertNeeds)
        {
            need.consumptionTicks = (int)(need.consumptionTicks * needsMult);
            need.consumptionTicks2 = (int)(need.consumptionTicks2 * needsMult);
            need.consumptionTicks3 = (int)(need.consumptionTicks3 * needsMult);
            need.consumptionTicks4 = (int)(need.consumptionTicks4 * needsMult);
        }

        // Recording the settings makes Save write section 15, which marks the result as a sandbox
        // scenario when it is loaded again.
        sSandboxInfo = new S_SandboxInfo(numberOfIslands, goldDifficulty, researchDifficulty, needsDifficulty, blueprintSpeed, fertilityDifficulty, smallIslandFreq,medIslandFreq,largeIslandFreq);
        
        // SaveAs renames sMapInfo to the unique name before writing, and the caller gets that name
        // back to find the new scenario.
        string uniqueName = Save_Load_Handler.GetUniqueSandboxName();
        SaveAs(uniqueName);
        return uniqueName;
    }

    /// <summary>
    /// Switches to editor mode for a new scenario built from the base scenario dDefault, then loads
    /// the game scene. The stored delegate runs at the end of Init and gives the loaded copy its
    /// own name.
    /// </summary>
    public static void NewScenario(string scenarioNameReadable)
    {
        GameHandler.mode = GameHandler.Mode.Editor;
        GameHandler.load = false;
        GameHandler.scenarioName = "dDefault";
        modifyName = delegate ()
        {
            sMapInfo.scenarioNameReadable = scenarioNameReadable;
            // The file name is "u", then the readable name with spaces removed, then "_" and an id
            // from GetIdStringLong(10); "My Map" becomes "uMyMap_" followed by that id. Because it
            // starts with u rather than d, Save writes it to the user Scenarios folder and not
            // into Resources.
            string scenarioName = "u" + scenarioNameReadable.Replace(" ", string.Empty);
            scenarioName += "_" + MyUtils.GetIdStringLong(10);
            sMapInfo.scenarioName = scenarioName;
        };
        Loader.Load("GameScene");
    }

    /// <summary>
    /// Same flow as NewScenario, except that the caller chooses the base scenario that is loaded
    /// and then renamed.
    /// </summary>
    public static void LoadDefaultScenario(string defaultScenario, string scenarioNameReadable)
    {
        GameHandler.mode = GameHandler.Mode.Editor;
        GameHandler.load = false;
        GameHandler.scenarioName = defaultScenario;
        modifyName = delegate ()
        {
            sMapInfo.scenarioNameReadable = scenarioNameReadable;
            string scenarioName = "u" + scenarioNameReadable.Replace(" ", string.Empty);
            scenarioName += "_" + MyUtils.GetIdStringLong(10);
            sMapInfo.scenarioName = scenarioName;
        };
        Loader.Load("GameScene");
    }

    /// <summary>
    /// Reads path/info.scn and returns its decompressed section text. File errors are not caught
    /// here and reach the caller.
    /// </summary>
    public static string GetFullScenarioInfoPath(string path)
    {

        string text = System.IO.File.ReadAllText(path + "/info.scn");
        text = Save_Load_Handler.GetUnCompressedString(text);
        return text;
    }

    /// <summary>
    /// Same as GetFullScenarioInfoPath, but the folder name is resolved under
    /// GameHandler.SCENARIOS_LOC.
    /// </summary>
    public static string GetFullScenarioInfo(string scenarioFolder)
    {
        string text = System.IO.File.ReadAllText(GameHandler.SCENARIOS_LOC + scenarioFolder + "/info.scn");
        text = Save_Load_Handler.GetUnCompressedString(text);
        return text;
    }

    /// <summary>
    /// Parses only section 10 to get the display fields without a full Init. S_MapInfo.Load still
    /// registers its setup events with Scenario_Event as a side effect.
    /// </summary>
    public static string[] GetScenarioInfo(string scenarioText)
    {
        string[] saveArray = MyUtils.SplitString(scenarioText, "#SCENARIOINFO#");
        S_MapInfo sMapInfo = S_MapInfo.Load(saveArray[10]);
        // The order is file name, readable name, sprite name, description; section 10 itself
        // stores the readable name before the file name.
        return new string[]
        {
            sMapInfo.scenarioName,
            sMapInfo.scenarioNameReadable,
            sMapInfo.scenarioSpriteName,
            sMapInfo.scenarioDescription
        };
    }

    /// <summary>
    /// The order of steps matters. version comes first because ExtraBuilding parsing reads it,
    /// sprites and goods types come before the sections that use them, GoodsType.Init_WorkerNeeds
    /// runs after the workers section, and modifyName runs last.
    /// </summary>
    public static void Init(string scenarioText)
    {

        string[] saveArray = MyUtils.SplitString(scenarioText, "#SCENARIOINFO#");

        version = saveArray[11];
        Debug.Log("Scenario Version: " + version);
        
        // StringArrPushIfIndex is given index 12 with an empty fallback before that index is read.
        // An empty sprites section makes S_ScenarioSprites.Load return an instance with no
        // sprites.
        MyUtils.StringArrPushIfIndex(12, ref saveArray, string.Empty);
        sScenarioSprites = S_ScenarioSprites.Load(saveArray[12]);

        goodsTypes = saveArray[2];
        
        // Runs after goodsTypes is assigned and before the sections whose loaders call
        // GoodsType.Load, such as workers and routes.
        GoodsType.Init();

        map = saveArray[0];

        recipes = saveArray[1];


        // Sections 3 to 10 are read in the same index order that Save writes them.
        costs = Costs.Load(saveArray[3]);
        sMapBuildings = S_MapBuildings.Load(saveArray[4]);
        sContracts = S_Contracts.Load(saveArray[5]);
        sObjectives = S_Objectives.Load(saveArray[6]);
        sMissions = S_Missions.Load(saveArray[7]);
        sResearch = S_Research.Load(saveArray[8]);
        sWorkers = S_Workers.Load(saveArray[9]);
        sMapInfo = S_MapInfo.Load(saveArray[10]);

        // For example, a stored inflation of 120 gives 1.2.
        inflationCalulcated = sMapInfo.inflation / 100f;

        // Routes, messages and sandbox info at indexes 13 to 15 each get an empty fallback. Empty
        // routes and messages load as empty lists, while empty sandbox info loads as null.
        MyUtils.StringArrPushIfIndex(13, ref saveArray, string.Empty);

        sRoutes = S_Routes.Load(saveArray[13]);

        MyUtils.StringArrPushIfIndex(14, ref saveArray, string.Empty);
        sMessages = S_Messages.Load(saveArray[14]);

        MyUtils.StringArrPushIfIndex(15, ref saveArray, string.Empty);
        sSandboxInfo = S_SandboxInfo.Load(saveArray[15]);

        // Placed after the workers section is loaded, so it runs against the current sWorkers.
        GoodsType.Init_WorkerNeeds();

        // Runs after every section is loaded, so a renaming delegate overwrites the names that
        // were just read from section 10.
        if (modifyName != null)
        {
            modifyName();
        }
    }

    /// <summary>
    /// Chooses a size class by weight, then a random island text asset from that class's folder,
    /// and builds a randomly rotated MapSingle from it. For example, weights of 2, 3 and 5 give a
    /// draw of 0 to 9: 0 and 1 choose small, 2 to 4 choose medium, and 5 to 9 choose large.
    /// </summary>
    public static MapManager.MapSingle LoadMapSingleSandbox(int smallIslandFreq, int medIslandFreq, int largeIslandFreq)
    {
        string path;
        int num = UnityEngine.Random.Range(0, smallIslandFreq + medIslandFreq + largeIslandFreq);
        if (num < smallIslandFreq)
        {
            path = "small";
        }
        else
        {
            if (num < smallIslandFreq + medIslandFreq)
            {
                path = "medium";
            }
            else
            {
                path = "large";
            }
        }
        // The chosen folder must contain at least one asset, and every asset in it must be a
        // TextAsset; otherwise the indexing or the .text access on the next line fails.
        UnityEngine.Object[] array = Resources.LoadAll("SandboxIslands/" + path + "/");
        string text = (array[UnityEngine.Random.Range(0, array.Length)] as TextAsset).text;
        MapManager.MapSingle result = new MapManager.MapSingle(text);
        result.RotateRandom();
        return result;
    }

    /// <summary>
    /// Writes an island to the SandboxIslands folder under Resources, named "_" plus one more than
    /// the number of .txt files already in that folder. With 7 files there, it writes _8.txt.
    /// GetFiles does not search subfolders, so files in the size subfolders are not counted.
    /// </summary>
    public static void SaveMapSingleSandbox(MapManager.MapSingle mapSingle)
    {
        string filePath;
        string folderPath = (Application.dataPath + "/Resources/") + "SandboxIslands/";
        System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(folderPath);
        System.IO.FileInfo[] files = directoryInfo.GetFiles("*.txt");
        filePath = folderPath + "_" + (files.Length+1).ToString() + ".txt";
        System.IO.File.WriteAllText(filePath, mapSingle.Save());
        Debug.Log("Sandbox island Saved!");
    }

    //saves the current scenario to a new name
    public static void SaveAs(string newName)
    {
        // The old name is kept so the external sprite files can be copied from the old scenario
        // folder to the new one after Save has written under the new name.
        string oldName = sMapInfo.scenarioName;
        sMapInfo.scenarioName = newName;
        Save();

        if (sScenarioSprites.UsesExternalSprites())
        {
            string oldPath = Application.dataPath + "/Scenarios/" + oldName + "/";
            string newPath = Application.dataPath + "/Scenarios/" + newName + "/";
            
            // Each copy is tried on its own, and a failure, such as a missing source or an
            // existing target, is swallowed, so the remaining sprites are still copied.
            foreach (string sprite in sScenarioSprites.scenarioSprites)
            {
                try
                {
                    System.IO.File.Copy(oldPath + sprite + ".png", newPath + sprite + ".png");
                }
                catch
                {
                }
            }
        }
    }

    //saves the current scenario to its name
    public static void Save()
    {
        // The first character of scenarioName chooses the target, so the name must not be empty.
        // Names starting with d are written as Resources/Scenarios/<name>.txt, and all other names
        // as Scenarios/<name>/info.scn.
        string path;
        string path2;

        if (sMapInfo.scenarioName[0] == 'd') {
            path = (Application.dataPath + "/Resources/") + "Scenarios/";
            path2 = path + sMapInfo.scenarioName + ".txt";
        }
        else
        {
            path = (Application.dataPath + "/Scenarios/");

            // The folder is created only when it is missing, so saving again into an existing
            // scenario folder keeps the files already in it.
            if (!System.IO.Directory.Exists(path + sMapInfo.scenarioName))
            {
                System.IO.Directory.CreateDirectory(path + sMapInfo.scenarioName);
            }


            path2 = path + sMapInfo.scenarioName + "/info.scn";
        }

        // The index order must match Init: 0 map, 1 recipes, 2 goods types, 3 costs, 4 map
        // buildings, 5 contracts, 6 objectives, 7 missions, 8 research, 9 workers, 10 map info, 11
        // version, 12 sprites, 13 routes, 14 messages, 15 sandbox info.
        string[] text = new string[16];
        text[0] = MapManager.Scenario_SaveMap();
        text[1] = Crafting.Scenario_SaveRecipes();
        text[2] = GoodsType.Scenario_SaveGoodsTypes();
        text[3] = costs.Save();
        text[4] = sMapBuildings.Save();
        text[5] = sContracts.Save();
        text[6] = sObjectives.Save();
        text[7] = sMissions.Save();
        text[8] = sResearch.Save();
        text[9] = sWorkers.Save();
        text[10] = sMapInfo.Save();
        // A fixed string is written here in place of the loaded version, so any file saved here
        // reports this value in Init from then on.
        text[11] = "1.09";
        text[12] = sScenarioSprites.Save();
        text[13] = sRoutes.Save();
        text[14] = sMessages.Save();
        // A null sandbox record is written as an empty section, which S_SandboxInfo.Load turns
        // back into null.
        text[15] = sSandboxInfo == null ? string.Empty : sSandboxInfo.Save();

        // The same compressed text is written to the local file and passed to the cloud save, so
        // both copies match.
        string text2 = string.Join("#SCENARIOINFO#", text);
        text2 = Save_Load_Handler.GetCompressedString(text2);
        System.IO.File.WriteAllText(path2, text2);
        Debug.Log("Saved Scenario: "+sMapInfo.scenarioName+"!");

        Steamworks_Cloud.SaveScenarioToCloud(sMapInfo.scenarioName, text2);
    }

    

    public static void Load(string save)
    {
        
    }

    /// <summary>
    /// Holds side messages and popups defined by the scenario. Each entry loaded from text
    /// registers its Activate method with Scenario_Event, and each one shows itself when it is
    /// activated without the silent flag.
    /// </summary>
    public class S_Messages
    {
        public S_Messages()
        {
            sideMessageList = new List<T_SideMessage>();
            popupList = new List<T_Popup>();
        }

        /// <summary>
        /// The text has two parts: part 0 holds the side message list and part 1 holds the popup
        /// list, each with its own list marker.
        /// </summary>
        public S_Messages(string save)
        {
            string[] saveArray = MyUtils.SplitString(save, "#S_MESSAGES#");
            sideMessageList = MyUtils.Load_List<T_SideMessage>(saveArray[0], T_SideMessage.Load, "#SIDEMESSAGELIST#");
            popupList = MyUtils.Load_List<T_Popup>(saveArray[1], T_Popup.Load, "#POPUPLIST#");
        }

        public List<T_SideMessage> sideMessageList;
        public List<T_Popup> popupList;
        
        /// <summary>
        /// A side message created here has no event and keeps the default sprite name.
        /// </summary>
        public void AddNewSideMessage(string message)
        {
            sideMessageList.Add(new T_SideMessage(message, false));
        }

        public void AddNewPopup(string text)
        {
            popupList.Add(new T_Popup(text, false));
        }

        public string Save()
        {
            string[] s = new string[]
            {
                MyUtils.Save_List(sideMessageList, T_SideMessage.Save_Static, "#SIDEMESSAGELIST#"),
                MyUtils.Save_List(popupList, T_Popup.Save_Static, "#POPUPLIST#")
            };
            return string.Join("#S_MESSAGES#", s);
        }

        /// <summary>
        /// A null or empty section gives empty lists instead of parsing.
        /// </summary>
        public static S_Messages Load(string save)
        {
            if (save == null || save == string.Empty)
            {
                return new S_Messages();
            }
            else
            {
                return new S_Messages(save);
            }
        }

        public class T_SideMessage
        {
            public T_SideMessage(string text, bool _b)
            {
                this.text = text;
            }

            /// <summary>
            /// Fields are read in the order Save writes them: text, sprite, then event, where an
            /// empty event text becomes null. Registration with AddSetupEvent happens for every
            /// loaded message, including those whose event is null.
            /// </summary>
            public T_SideMessage(string save)
            {
                string[] saveArray = MyUtils.SplitString(save, "#MESSAGESSIDEMESSAGE#");
                text = saveArray[0];
                spriteName = saveArray[1];

                scenarioEventSingleSave = saveArray[2] == string.Empty ? null : Scenario_Event.SingleSave.Load(saveArray[2]);

                Scenario_Event.AddSetupEvent(scenarioEventSingleSave, Activate);
                
            }

            public string text;
            public Scenario_Event.SingleSave scenarioEventSingleSave;
            /// <summary>
            /// Used as the sprite name for messages created through the text constructor; the
            /// string constructor overwrites it from part 1.
            /// </summary>
            public string spriteName = "dThumb_Info";

            public static string Save_Static(T_SideMessage single)
            {
                return single.Save();
            }

            public string Save()
            {
                string[] s = new string[]
                {
                    text,
                    spriteName,
                    scenarioEventSingleSave == null ? string.Empty : scenarioEventSingleSave.Save()
                };
                return string.Join("#MESSAGESSIDEMESSAGE#", s);
            }

            public static T_SideMessage Load(string save)
            {
                return new T_SideMessage(save);
            }

            /// <summary>
            /// Activation with silent set to true does nothing, so only non-silent activations add
            /// the message.
            /// </summary>
            private void Activate(bool silent)
            {
                if (!silent)
                {
                    SideMessages.Add_Message(SideMessages.Thumb.Custom, text, false, spriteName);
                }
            }


            
        }

        public class T_Popup
        {
            public T_Popup(string text,bool _b)
            {
                this.text = text;
            }

            /// <summary>
            /// Parts are read in the order Save writes them: text, width, height, event (empty
            /// means null), pause as "1" or other text, title and write time.
            /// </summary>
            public T_Popup(string save)
            {
                string[] saveArray = MyUtils.SplitString(save, "#MESSAGEPOPUP#");
                text = saveArray[0];
                width = int.Parse(saveArray[1]);
                height = int.Parse(saveArray[2]);

                scenarioEventSingleSave = saveArray[3] == string.Empty ? null : Scenario_Event.SingleSave.Load(saveArray[3]);

                pause = saveArray[4] == "1";
                title = saveArray[5];
                writeTime = float.Parse(saveArray[6]);

                Scenario_Event.AddSetupEvent(scenarioEventSingleSave, Activate);
            }

            public string text;
            public Scenario_Event.SingleSave scenarioEventSingleSave;
            public bool pause;
            /// <summary>
            /// Defaults for popups created through the text constructor: 500 by 300, the default
            /// title and a write time of 2.5.
            /// </summary>
            public int width = 500;
            public int height = 300;
            public string title = "ASSISTANT";
            public float writeTime = 2.5f;

            public static string Save_Static(T_Popup single)
            {
                return single.Save();
            }

            /// <summary>
            /// The pause flag is stored as "1" or "0", and the width, height and write time are
            /// turned into text by string concatenation.
            /// </summary>
            public string Save()
            {
                string[] s = new string[]
                {
                    text,
                    string.Empty+width,
                    string.Empty+height,
                    scenarioEventSingleSave == null ? string.Empty : scenarioEventSingleSave.Save(),
                    pause ? "1" : "0",
                    title,
                    string.Empty+writeTime
                };
                return string.Join("#MESSAGEPOPUP#", s);
            }

            public static T_Popup Load(string save)
            {
                return new T_Popup(save);
            }

            /// <summary>
            /// Only a non-silent activation opens the popup window, and it passes every stored
            /// field.
            /// </summary>
            private void Activate(bool silent)
            {
                if (!silent)
                {
                    Window_Popup.Show(title, text, width, height, pause, writeTime);
                }
            }
        }
    }

    /// <summary>
    /// Holds the scenario's routes, each naming a source and a target building by type and id, with
    /// a route type, a worker count and up to five goods types.
    /// </summary>
    public class S_Routes
    {


        public S_Routes()
        {
            routeList = new List<Single>();
        }

        public S_Routes(string save)
        {
            string[] saveArray = MyUtils.SplitString(save, "#S_ROUTES#");
            routeList = MyUtils.Load_List(saveArray[0], Single.Load,"#ROUTESINGLELIST#");
        }

        public List<Single> routeList;

        /// <summary>
        /// A new route defaults to the worker type with one worker and no goods. Its endpoints come
        /// from two-element arrays holding a type name and an id, and ParseObjArr turns each array
        /// into a string and a BuildingType.
        /// </summary>
        public void AddNewRoute(object[] objFromArr, object[] objToArr)
        {
            Single route = new Single();
            route.type = Single.Type.Worker;
            route.workerCount = 1;
            route.goodsList = new List<GoodsType>() { };
            Single.ParseObjArr(objFromArr, out route.from, out route.fromType);
            Single.ParseObjArr(objToArr, out route.to, out route.toType);

            routeList.Add(route);
        }

        public string Save()
        {
            string[] s = new string[]
            {
                MyUtils.Save_List(routeList,Single.Save_Static,"#ROUTESINGLELIST#")
            };
            return string.Join("#S_ROUTES#",s);
        }

        public static S_Routes Load(string save)
        {
            if (save == null || save == string.Empty)
            {
                return new S_Routes();
            }
            return new S_Routes(save);
        }

        public class Single
        {
            public Single() { }

            /// <summary>
            /// Parts are read in the order Save writes them: route type, from, from type, to, to
            /// type, worker count, then the goods type list.
            /// </summary>
            public Single(string save)
            {
                string[] saveArray = MyUtils.SplitString(save,"#ROUTESINGLE#");
                type = MyUtils.GetEnumFromString<Type>(saveArray[0]);
                from = saveArray[1];
                fromType = MyUtils.GetEnumFromString<BuildingType>(saveArray[2]);
                to = saveArray[3];
                toType = MyUtils.GetEnumFromString<BuildingType>(saveArray[4]);
                workerCount = int.Parse(saveArray[5]);
                goodsList = MyUtils.Load_List(saveArray[6], GoodsType.Load, "#GOODSTYPELIST#");
            }

            public Type type;
            public string from;
            public BuildingType fromType;
            public string to;
            public BuildingType toType;
            public int workerCount;
            public List<GoodsType> goodsList;

            public enum Type
            {
                Worker,
                Airship
            }

            public enum BuildingType
            {
                ExtraBuilding,
                Construction,
                DeliveryStorage,
                Port
            }

            /// <summary>
            /// Port labels show the island index plus one, so index 0 reads "Port, Island 1". An
            /// unknown extra building id, or an extra building type not listed here, returns the
            /// text "null".
            /// </summary>
            public string GetBuildingString(BuildingType buildingType, string str)
            {
                switch (buildingType)
                {
                    case BuildingType.DeliveryStorage:
                        return "Delivery Storage";
                    case BuildingType.Construction:
                        return "Construction";
                    case BuildingType.Port:
                        int i = MapManager.GetIslandIdFromIdString(str);
                        return "Port, Island "+(i+1);
                    case BuildingType.ExtraBuilding:
                        S_MapBuildings.ExtraBuilding extraBuilding = Scenario_Info.sMapBuildings.GetExtraBuildingId(str);
                        if (extraBuilding == null)
                        {
                            return "null";
                        }
                        else
                        {
                            switch (extraBuilding.type)
                            {
                                case Building.Type.Storage:
                                    return "Storage";
                                case Building.Type.WasteDisposal:
                                    return "Waste Disposal";
                                case Building.Type.Marketplace:
                                    return "Marketplace";
                                case Building.Type.Lab:
                                    return "Lab";
                                case Building.Type.Crafter:
                                    // Crafter labels need the recipe to exist; S_MapBuildings.Save
                                    // removes crafters whose recipe can no longer be found.
                                    return "Crafter: " + Crafting.GetRecipe(extraBuilding.recipeName).NameReadable;
                                default:
                                    break;
                            }
                        }
                        break;
                    default:
                        break;
                }
                return "null";
            }

            public string GetFromString()
            {
                return GetBuildingString(fromType, from);
            }

            public string GetToString()
            {
                return GetBuildingString(toType, to);
            }

            /// <summary>
            /// Limits a route to five goods types. AddGoods does not check this itself, so callers
            /// must check CanAddGoods before adding.
            /// </summary>
            public bool CanAddGoods()
            {
                return goodsList.Count < 5;
            }

            public void AddGoods(GoodsType goodsType)
            {
                // Adding a goods type that is already in the list does nothing, so the list never
                // holds duplicates.
                if(goodsList.IndexOf(goodsType) == -1)
                {
                    goodsList.Add(goodsType);
                }
            }

            public void RemGoods(GoodsType goodsType)
            {
                goodsList.Remove(goodsType);
            }

            /// <summary>
            /// Resolves the live building for an endpoint. Delivery and construction ignore the id
            /// string, a port is looked up by island index, and an extra building returns its
            /// buildingInstanced. The result is null for an unknown extra id.
            /// </summary>
            public Building GetBuilding(BuildingType buildingType, string str)
            {
                switch (buildingType)
                {
                    case BuildingType.DeliveryStorage:
                        return Building_Delivery.instance.linkedStorage;
                    case BuildingType.Construction:
                        return Building_Construction.instance;
                    case BuildingType.Port:
                        int i = MapManager.GetIslandIdFromIdString(str);
                        return MapManager.GetPort(i);
                    case BuildingType.ExtraBuilding:
                        S_MapBuildings.ExtraBuilding extraBuilding = Scenario_Info.sMapBuildings.GetExtraBuildingId(str);
                        if (extraBuilding == null)
                        {
                            return null;
                        }
                        else
                        {
                            return extraBuilding.buildingInstanced;
                        }
                    default:
                        return null;
                        
                }
                

            }

            public Building GetFromBuilding()
            {
                return GetBuilding(fromType, from);
            }

            public Building GetToBuilding()
            {
                return GetBuilding(toType, to);
            }

            /// <summary>
            /// objArr[0] must be one of the type names and objArr[1] the id. The id is read before
            /// the switch, so even construction and delivery arrays need two elements. Any unknown
            /// type name falls back to Construction with a null id.
            /// </summary>
            public static void ParseObjArr(object[] objArr, out string str, out BuildingType buildingType)
            {
                object id = objArr[1];
                string type = (string)objArr[0];
                switch (type)
                {
                    case "Construction":
                        str = null;
                        buildingType = BuildingType.Construction;
                        break;
                    case "DeliveryStorage":
                        str = null;
                        buildingType = BuildingType.DeliveryStorage;
                        break;
                    case "Port":
                        str = (string)id;
                        buildingType = BuildingType.Port;
                        break;
                    case "ExtraBuilding":
                        str = (string)id;
                        buildingType = BuildingType.ExtraBuilding;
                        break;
                    default:
                        str = null;
                        buildingType = BuildingType.Construction;
                        break;
                }
            }

            public static string Save_Static(Single single)
            {
                return single.Save();
            }

            /// <summary>
            /// Enums are written with their names, which GetEnumFromString reads back in the string
            /// constructor.
            /// </summary>
            public string Save()
            {
                string[] s = new string[]
                {
                    string.Empty+type,
                    from,
                    string.Empty+fromType,
                    to,
                    string.Empty+toType,
                    string.Empty+workerCount,
                    MyUtils.Save_List(goodsList,GoodsType.Save_Static,"#GOODSTYPELIST#")
                };
                return string.Join("#ROUTESINGLE#",s);
            }

            public static Single Load(string save)
            {
                return new Single(save);
            }
        }
    }

    /// <summary>
    /// Lists external sprite names used by a scenario and keeps them loaded as Sprites. A non-empty
    /// list makes SaveAs copy the matching png files.
    /// </summary>
    public class S_ScenarioSprites
    {
        public S_ScenarioSprites()
        {
            scenarioSprites = new List<string>();
        }

        public S_ScenarioSprites(string save)
        {
            string[] saveArray = MyUtils.SplitString(save, "#S_SCENARIOSPRITES#");
            scenarioSprites = MyUtils.Load_List(saveArray[0], str=>str, "#SCENARIOSPRITELIST#");
            // The folder name comes from Scenario.name. During Init this runs before section 10
            // has replaced sMapInfo.
            loadedScenarioSprites = SpriteHolder.LoadScenarioSprites(Scenario.name, scenarioSprites);
        }

        public List<string> scenarioSprites;
        public Dictionary<string, Sprite> loadedScenarioSprites;

        /// <summary>
        /// True as soon as one name is listed.
        /// </summary>
        public bool UsesExternalSprites() {
            return scenarioSprites.Count > 0;
        }

        public string Save()
        {
            string[] s = new string[]
            {
                MyUtils.Save_List(scenarioSprites, str=>str, "#SCENARIOSPRITELIST#")
            };
            return string.Join("#S_SCENARIOSPRITES#", s);
        }

        public static S_ScenarioSprites Load(string save)
        {
            if (save == null || save == string.Empty)
            {
                return new S_ScenarioSprites();
            }
            return new S_ScenarioSprites(save);
        }

        /// <summary>
        /// Adding a name reloads the whole sprite set under sMapInfo's current scenario name.
        /// Adding the same name twice is not checked.
        /// </summary>
        public void AddExternalSprite(string spriteName)
        {
            scenarioSprites.Add(spriteName);
            loadedScenarioSprites = SpriteHolder.LoadScenarioSprites(Scenario_Info.sMapInfo.scenarioName, scenarioSprites);
        }

        /// <summary>
        /// Reads only the sprite name list from a sprites section, without loading any sprites.
        /// </summary>
        public static List<string> GetSpriteFiles(string info)
        {
            string[] saveArray = MyUtils.SplitString(info, "#S_SCENARIOSPRITES#");
            return MyUtils.Load_List<string>(saveArray[0], str => str, "#SCENARIOSPRITELIST#");
        }
    }

    /// <summary>
    /// Names, sprite, description, unlock events and economy settings of a scenario. The
    /// constructor covers the fields stored at indexes 0 to 22 and sets the description to "User
    /// Scenario". Load then sets the description and the transporter and iteration counts from
    /// indexes 23 to 34.
    /// </summary>
    public class S_MapInfo
    {
        public S_MapInfo(string scenarioName, string scenarioNameReadable, string scenarioSpriteName,
            Scenario_Event.SingleSave labAvailableEvent,
            Scenario_Event.SingleSave airshipAvailableEvent, Scenario_Event.SingleSave shipAvailableEvent,
            Scenario_Event.SingleSave token1AvailableEvent, Scenario_Event.SingleSave token2AvailableEvent, Scenario_Event.SingleSave token3AvailableEvent, Scenario_Event.SingleSave token4AvailableEvent, Scenario_Event.SingleSave token5AvailableEvent,
            float inflation,
            int supplyDropCooldown,
            int supplyDropBase1, int supplyDropBase2, int supplyDropBase3, int supplyDropBase4, int supplyDropBase5,
            int supplyDropExtraDay1, int supplyDropExtraDay2, int supplyDropExtraDay3, int supplyDropExtraDay4, int supplyDropExtraDay5
            )
        {
            this.scenarioName = scenarioName;
            this.scenarioNameReadable = scenarioNameReadable;
            this.scenarioSpriteName = scenarioSpriteName;

            this.labAvailableEvent = labAvailableEvent;
            this.airshipAvailableEvent = airshipAvailableEvent;
            this.shipAvailableEvent = shipAvailableEvent;
            this.token1AvailableEvent = token1AvailableEvent;
            this.token2AvailableEvent = token2AvailableEvent;
            this.token3AvailableEvent = token3AvailableEvent;
            this.token4AvailableEvent = token4AvailableEvent;
            this.token5AvailableEvent = token5AvailableEvent;
            this.inflation = inflation;
            this.supplyDropCooldown = supplyDropCooldown;
            this.supplyDropBase1 = supplyDropBase1;
            this.supplyDropBase2 = supplyDropBase2;
            this.supplyDropBase3 = supplyDropBase3;
            this.supplyDropBase4 = supplyDropBase4;
            this.supplyDropBase5 = supplyDropBase5;
            this.supplyDropExtraDay1 = supplyDropExtraDay1;
            this.supplyDropExtraDay2 = supplyDropExtraDay2;
            this.supplyDropExtraDay3 = supplyDropExtraDay3;
            this.supplyDropExtraDay4 = supplyDropExtraDay4;
            this.supplyDropExtraDay5 = supplyDropExtraDay5;
            this.scenarioDescription = "User Scenario";
        }

        public string scenarioName;
        public string scenarioNameReadable;
        public string scenarioDescription;
        public string scenarioSpriteName;

        /// <summary>
        /// These are not constructor arguments; Load sets them, falling back to defaults when older
        /// data lacks the indexes.
        /// </summary>
        public int marketplaceTransportersBase, marketplaceTransportersTier2, marketplaceTransportersTier3, marketplaceTransportersTier4;
        public int mainIterationsAirship;
        public int mainIterationsShip;
        public int mainIterationsToken1, mainIterationsToken2, mainIterationsToken3, mainIterationsToken4, mainIterationsToken5;


        public Scenario_Event.SingleSave labAvailableEvent;
        public Scenario_Event.SingleSave airshipAvailableEvent;
        public Scenario_Event.SingleSave shipAvailableEvent;
        public Scenario_Event.SingleSave token1AvailableEvent, token2AvailableEvent, token3AvailableEvent, token4AvailableEvent, token5AvailableEvent;
        
        public float inflation;

        public int supplyDropCooldown;
        public int supplyDropBase1, supplyDropBase2, supplyDropBase3, supplyDropBase4, supplyDropBase5;
        public int supplyDropExtraDay1, supplyDropExtraDay2, supplyDropExtraDay3, supplyDropExtraDay4, supplyDropExtraDay5;

        /// <summary>
        /// Index order: 0 to 7 unlock events, 8 inflation, 9 supply cooldown, 10 to 14 supply
        /// bases, 15 to 19 extra days, 20 readable name, 21 file name, 22 sprite, 23 description,
        /// 24 to 27 transporters, 28 to 34 iterations. Load reads exactly these positions.
        /// </summary>
        public string Save()
        {
            string[] s = new string[35]
            {
                labAvailableEvent == null ? string.Empty : labAvailableEvent.Save(),
                airshipAvailableEvent == null ? string.Empty :airshipAvailableEvent.Save(),
                shipAvailableEvent == null ? string.Empty : shipAvailableEvent.Save(),
                token1AvailableEvent == null ? string.Empty : token1AvailableEvent.Save(),
                token2AvailableEvent == null ? string.Empty : token2AvailableEvent.Save(),
                token3AvailableEvent == null ? string.Empty : token3AvailableEvent.Save(),
                token4AvailableEvent == null ? string.Empty : token4AvailableEvent.Save(),
                token5AvailableEvent == null ? string.Empty : token5AvailableEvent.Save(),
                string.Empty+inflation,
                string.Empty+supplyDropCooldown,
                string.Empty+supplyDropBase1,
                string.Empty+supplyDropBase2,
                string.Empty+supplyDropBase3,
                string.Empty+supplyDropBase4,
                string.Empty+supplyDropBase5,
                string.Empty+supplyDropExtraDay1,
                string.Empty+supplyDropExtraDay2,
                string.Empty+supplyDropExtraDay3,
                string.Empty+supplyDropExtraDay4,
                string.Empty+supplyDropExtraDay5,
                scenarioNameReadable,
                scenarioName,
                scenarioSpriteName,
                scenarioDescription,
                string.Empty+marketplaceTransportersBase,
                string.Empty+marketplaceTransportersTier2,
                string.Empty+marketplaceTransportersTier3,
                string.Empty+marketplaceTransportersTier4,
                string.Empty+mainIterationsAirship,
                string.Empty+mainIterationsShip,
                string.Empty+mainIterationsToken1,
                string.Empty+mainIterationsToken2,
                string.Empty+mainIterationsToken3,
                string.Empty+mainIterationsToken4,
                string.Empty+mainIterationsToken5
            };
            return string.Join("#S_MAPINFO#", s);
        }

        public static S_MapInfo Load(string save)
        {
            string[] saveArray = MyUtils.SplitString(save, "#S_MAPINFO#");
            
            // An empty event text loads as null.
            Scenario_Event.SingleSave labAvailableEvent = saveArray[0] == string.Empty ? null : Scenario_Event.SingleSave.Load(saveArray[0]);
            Scenario_Event.SingleSave airshipAvailableEvent = saveArray[1] == string.Empty ? null : Scenario_Event.SingleSave.Load(saveArray[1]);
            Scenario_Event.SingleSave shipAvailableEvent = saveArray[2] == string.Empty ? null : Scenario_Event.SingleSave.Load(saveArray[2]);
            Scenario_Event.SingleSave token1AvailableEvent = saveArray[3] == string.Empty ? null : Scenario_Event.SingleSave.Load(saveArray[3]);
            Scenario_Event.SingleSave token2AvailableEvent = saveArray[4] == string.Empty ? null : Scenario_Event.SingleSave.Load(saveArray[4]);
            Scenario_Event.SingleSave token3AvailableEvent = saveArray[5] == string.Empty ? null : Scenario_Event.SingleSave.Load(saveArray[5]);
            Scenario_Event.SingleSave token4AvailableEvent = saveArray[6] == string.Empty ? null : Scenario_Event.SingleSave.Load(saveArray[6]);
            Scenario_Event.SingleSave token5AvailableEvent = saveArray[7] == string.Empty ? null : Scenario_Event.SingleSave.Load(saveArray[7]);

            

            // Registers what each unlock event does. The lab event calls GameState.LabAvailable,
            // the airship and ship events set their flags, and the token events enable tokens 1 to
            // 5. All but the lab event broadcast Main_ButtonsEnabled. Every call is made even when
            // its event is null.
            Scenario_Event.AddSetupEvent(labAvailableEvent, GameState.LabAvailable);
            Scenario_Event.AddSetupEvent(airshipAvailableEvent, delegate
            {
                Building_Main.airshipEnabled = true;
                Event_Speaker.Broadcast(Event_Trigger.Main_ButtonsEnabled);
            });
            Scenario_Event.AddSetupEvent(shipAvailableEvent, delegate
            {
                Building_Main.shipEnabled = true;
                Event_Speaker.Broadcast(Event_Trigger.Main_ButtonsEnabled);
            });
            Scenario_Event.AddSetupEvent(token1AvailableEvent, delegate
            {
                Building_Main.EnableToken(1);
                Event_Speaker.Broadcast(Event_Trigger.Main_ButtonsEnabled);
            });
            Scenario_Event.AddSetupEvent(token2AvailableEvent, delegate
            {
                Building_Main.EnableToken(2);
                Event_Speaker.Broadcast(Event_Trigger.Main_ButtonsEnabled);
            });
            Scenario_Event.AddSetupEvent(token3AvailableEvent, delegate
            {
                Building_Main.EnableToken(3);
                Event_Speaker.Broadcast(Event_Trigger.Main_ButtonsEnabled);
            });
            Scenario_Event.AddSetupEvent(token4AvailableEvent, delegate
            {
                Building_Main.EnableToken(4);
                Event_Speaker.Broadcast(Event_Trigger.Main_ButtonsEnabled);
            });
            Scenario_Event.AddSetupEvent(token5AvailableEvent, delegate
            {
                Building_Main.EnableToken(5);
                Event_Speaker.Broadcast(Event_Trigger.Main_ButtonsEnabled);
            });

            float inflation = float.Parse(saveArray[8]);
            int supplyDropCooldown = int.Parse(saveArray[9]);
            int supplyDropBase1 = int.Parse(saveArray[10]);
            int supplyDropBase2 = int.Parse(saveArray[11]);
            int supplyDropBase3 = int.Parse(saveArray[12]);
            int supplyDropBase4 = int.Parse(saveArray[13]);
            int supplyDropBase5 = int.Parse(saveArray[14]);
            int supplyDropExtraDay1 = int.Parse(saveArray[15]);
            int supplyDropExtraDay2 = int.Parse(saveArray[16]);
            int supplyDropExtraDay3 = int.Parse(saveArray[17]);
            int supplyDropExtraDay4 = int.Parse(saveArray[18]);
            int supplyDropExtraDay5 = int.Parse(saveArray[19]);
            string scenarioNameReadable = saveArray[20];
            string scenarioName = saveArray[21];
            string scenarioSpriteName = saveArray[22];

            S_MapInfo s_MapInfo = new S_MapInfo(scenarioName, scenarioNameReadable, scenarioSpriteName,
                labAvailableEvent,
                airshipAvailableEvent,
                shipAvailableEvent,
                token1AvailableEvent, token2AvailableEvent, token3AvailableEvent, token4AvailableEvent, token5AvailableEvent,
                inflation,
                supplyDropCooldown,
                supplyDropBase1, supplyDropBase2, supplyDropBase3, supplyDropBase4, supplyDropBase5,
                supplyDropExtraDay1, supplyDropExtraDay2, supplyDropExtraDay3, supplyDropExtraDay4, supplyDropExtraDay5);

            // Indexes 23 to 34 are read only after StringArrPushIfIndex is given each index with a
            // fallback. The fallbacks are "User Scenario" for the description, 2, 1, 1 and 1 for
            // the transporters, and 5, 8, 3, 3, 5, 5 and 5 for the iteration counts.
            MyUtils.StringArrPushIfIndex(23, ref saveArray, "User Scenario");
            s_MapInfo.scenarioDescription = saveArray[23];

            MyUtils.StringArrPushIfIndex(24, ref saveArray, "2");
            s_MapInfo.marketplaceTransportersBase = int.Parse(saveArray[24]);
            MyUtils.StringArrPushIfIndex(25, ref saveArray, "1");
            s_MapInfo.marketplaceTransportersTier2 = int.Parse(saveArray[25]);
            MyUtils.StringArrPushIfIndex(26, ref saveArray, "1");
            s_MapInfo.marketplaceTransportersTier3 = int.Parse(saveArray[26]);
            MyUtils.StringArrPushIfIndex(27, ref saveArray, "1");
            s_MapInfo.marketplaceTransportersTier4 = int.Parse(saveArray[27]);
            MyUtils.StringArrPushIfIndex(28, ref saveArray, "5");
            s_MapInfo.mainIterationsAirship = int.Parse(saveArray[28]);
            MyUtils.StringArrPushIfIndex(29, ref saveArray, "8");
            s_MapInfo.mainIterationsShip = int.Parse(saveArray[29]);
            MyUtils.StringArrPushIfIndex(30, ref saveArray, "3");
            s_MapInfo.mainIterationsToken1 = int.Parse(saveArray[30]);
            MyUtils.StringArrPushIfIndex(31, ref saveArray, "3");
            s_MapInfo.mainIterationsToken2 = int.Parse(saveArray[31]);
            MyUtils.StringArrPushIfIndex(32, ref saveArray, "5");
            s_MapInfo.mainIterationsToken3 = int.Parse(saveArray[32]);
            MyUtils.StringArrPushIfIndex(33, ref saveArray, "5");
            s_MapInfo.mainIterationsToken4 = int.Parse(saveArray[33]);
            MyUtils.StringArrPushIfIndex(34, ref saveArray, "5");
            s_MapInfo.mainIterationsToken5 = int.Parse(saveArray[34]);

            return s_MapInfo;
        }
    }

    /// <summary>
    /// Records the nine sandbox generation settings so they can be stored at index 15. Its presence
    /// marks a scenario as a sandbox.
    /// </summary>
    public class S_SandboxInfo
    {
        public S_SandboxInfo(int numberOfIslands, int goldDifficulty, int researchDifficulty, int needsDifficulty, int blueprintSpeed, int fertilityDifficulty, int smallIslandFreq, int medIslandFreq, int largeIslandFreq)
        {
            this.numberOfIslands = numberOfIslands;
            this.goldDifficulty = goldDifficulty;
            this.researchDifficulty = researchDifficulty;
            this.needsDifficulty = needsDifficulty;
            this.blueprintSpeed = blueprintSpeed;
            this.fertilityDifficulty = fertilityDifficulty;
            this.smallIslandFreq = smallIslandFreq;
            this.medIslandFreq = medIslandFreq;
            this.largeIslandFreq = largeIslandFreq;
        }

        public int numberOfIslands, goldDifficulty, researchDifficulty, needsDifficulty, blueprintSpeed, fertilityDifficulty, smallIslandFreq, medIslandFreq, largeIslandFreq;

        /// <summary>
        /// The parts are written in the same order as the constructor parameters, and Load reads
        /// them back by those positions.
        /// </summary>
        public string Save()
        {
            string[] s = new string[]
            {
                string.Empty+numberOfIslands,
                string.Empty+goldDifficulty,
                string.Empty+researchDifficulty,
                string.Empty+needsDifficulty,
                string.Empty+blueprintSpeed,
                string.Empty+fertilityDifficulty,
                string.Empty+smallIslandFreq,
                string.Empty+medIslandFreq,
                string.Empty+largeIslandFreq,
            };
            return string.Join("#S_SANDBOXINFO#", s);
        }

        public static S_SandboxInfo Load(string save)
        {
            // An empty section returns null, which is how Init leaves sSandboxInfo unset for
            // scenarios that are not sandboxes.
            if (save == string.Empty)
            {
                return null;
            }
            string[] saveArray = MyUtils.SplitString(save, "#S_SANDBOXINFO#");

            int numberOfIslands = int.Parse(saveArray[0]);
            int goldDifficulty = int.Parse(saveArray[1]);
            int researchDifficulty = int.Parse(saveArray[2]);
            int needsDifficulty = int.Parse(saveArray[3]);
            int blueprintSpeed = int.Parse(saveArray[4]);
            int fertilityDifficulty = int.Parse(saveArray[5]);

            int smallIslandFreq = int.Parse(saveArray[6]);
            int medIslandFreq = int.Parse(saveArray[7]);
            int largeIslandFreq = int.Parse(saveArray[8]);

            return new S_SandboxInfo(numberOfIslands, goldDifficulty, researchDifficulty, needsDifficulty, blueprintSpeed, fertilityDifficulty, smallIslandFreq, medIslandFreq, largeIslandFreq);
        }
    }

    /// <summary>
    /// A value type whose four need lists are references, so copies of the struct share and change
    /// the same lists and Need objects.
    /// </summary>
    public struct S_Workers
    {
        public S_Workers(List<Need> workerNeeds, List<Need> researcherNeeds, List<Need> engineerNeeds, List<Need> expertNeeds,
            Scenario_Event.SingleSave researcherAvailableEvent, Scenario_Event.SingleSave engineerAvailableEvent, Scenario_Event.SingleSave expertAvailableEvent)
        {
            this.workerNeeds = workerNeeds;
            this.researcherNeeds = researcherNeeds;
            this.engineerNeeds = engineerNeeds;
            this.expertNeeds = expertNeeds;
            this.researcherAvailableEvent = researcherAvailableEvent;
            this.engineerAvailableEvent = engineerAvailableEvent;
            this.expertAvailableEvent = expertAvailableEvent;
        }

        public List<Need> workerNeeds;
        public List<Need> researcherNeeds;
        public List<Need> engineerNeeds;
        public List<Need> expertNeeds;
        public Scenario_Event.SingleSave researcherAvailableEvent;
        public Scenario_Event.SingleSave engineerAvailableEvent;
        public Scenario_Event.SingleSave expertAvailableEvent;

        /// <summary>
        /// Seven parts: four need lists that share one list marker and are told apart only by
        /// position, then the researcher, engineer and expert unlock events, each empty when null.
        /// </summary>
        public string Save()
        {
            string[] s = new string[7]
            {
                MyUtils.Save_List(workerNeeds, Need.Save_Static,"#WORKERNEEDLIST#"),
                MyUtils.Save_List(researcherNeeds, Need.Save_Static,"#WORKERNEEDLIST#"),
                MyUtils.Save_List(engineerNeeds, Need.Save_Static,"#WORKERNEEDLIST#"),
                MyUtils.Save_List(expertNeeds, Need.Save_Static,"#WORKERNEEDLIST#"),
                researcherAvailableEvent == null ? string.Empty : researcherAvailableEvent.Save(),
                engineerAvailableEvent == null ? string.Empty : engineerAvailableEvent.Save(),
                expertAvailableEvent == null ? string.Empty : expertAvailableEvent.Save(),
            };
            return string.Join("#S_WORKERS#", s);
        }

        public static S_Workers Load(string save)
        {
            string[] saveArray = MyUtils.SplitString(save, "#S_WORKERS#");
            
            List<Need> workerNeeds = MyUtils.Load_List(saveArray[0], Need.Load, "#WORKERNEEDLIST#");
            List<Need> researcherNeeds = MyUtils.Load_List(saveArray[1], Need.Load, "#WORKERNEEDLIST#");
            List<Need> engineerNeeds = MyUtils.Load_List(saveArray[2], Need.Load, "#WORKERNEEDLIST#");
            List<Need> expertNeeds = MyUtils.Load_List(saveArray[3], Need.Load, "#WORKERNEEDLIST#");

            
            Scenario_Event.SingleSave researcherAvailableEvent = saveArray[4] == string.Empty ? null : Scenario_Event.SingleSave.Load(saveArray[4]);
            Scenario_Event.SingleSave engineerAvailableEvent = saveArray[5] == string.Empty ? null : Scenario_Event.SingleSave.Load(saveArray[5]);
            Scenario_Event.SingleSave expertAvailableEvent = saveArray[6] == string.Empty ? null : Scenario_Event.SingleSave.Load(saveArray[6]);

            // Unlike S_MapInfo, only non-null unlock events are registered here.
            if (researcherAvailableEvent != null)
            {
                Scenario_Event.AddSetupEvent(researcherAvailableEvent, GameState.ResearchersAvailable);
            }
            if (engineerAvailableEvent != null)
            {
                Scenario_Event.AddSetupEvent(engineerAvailableEvent, GameState.EngineersAvailable);
            }
            if (expertAvailableEvent != null)
            {
                Scenario_Event.AddSetupEvent(expertAvailableEvent, GameState.ExpertsAvailable);
            }
            

            return new S_Workers(workerNeeds, researcherNeeds, engineerNeeds, expertNeeds, researcherAvailableEvent, engineerAvailableEvent, expertAvailableEvent);
        }

        /// <summary>
        /// Any house type not listed falls through to the worker needs.
        /// </summary>
        public List<Need> GetWorkerNeeds(Building_House.Type houseType)
        {
            switch (houseType)
            {
                case Building_House.Type.Worker:
                default:
                    return workerNeeds;
                case Building_House.Type.Researcher:
                    return researcherNeeds;
                case Building_House.Type.Engineer:
                    return engineerNeeds;
                case Building_House.Type.Expert:
                    return expertNeeds;
            }
        }

        /// <summary>
        /// Uses the same house type mapping as GetWorkerNeeds and returns the goods types in list
        /// order, keeping any duplicates.
        /// </summary>
        public List<GoodsType> GetWorkerNeedsTypes(Building_House.Type houseType)
        {
            List<GoodsType> goodsTypes = new List<GoodsType>();
            List<Need> allNeeds;
            switch (houseType)
            {
                case Building_House.Type.Worker:
                default:
                    allNeeds = workerNeeds;
                    break;
                case Building_House.Type.Researcher:
                    allNeeds = researcherNeeds;
                    break;
                case Building_House.Type.Engineer:
                    allNeeds = engineerNeeds;
                    break;
                case Building_House.Type.Expert:
                    allNeeds = expertNeeds;
                    break;
            }
            foreach (var need in allNeeds)
            {
                goodsTypes.Add(need.goodsType);
            }
            return goodsTypes;
        }

        /// <summary>
        /// A countdown for one need inside a house. GetPercent gives tick / tickMax as a float, so
        /// 30 of 120 gives 0.25. Only tick is saved, so the string constructor leaves need null and
        /// tickMax at 0 until they are assigned.
        /// </summary>
        public class NeedInstance
        {
            public NeedInstance(Need need, int tick, int tickMax)
            {
                this.need = need;
                this.tick = tick;
                this.tickMax = tickMax;
            }

            public NeedInstance(string save)
            {
                string[] saveArray = MyUtils.SplitString(save, "#WORKERNEEDINSTANCE#");
                tick = int.Parse(saveArray[0]);
            }

            public Need need;
            public int tick;
            public int tickMax;

            /// <summary>
            /// Float division: a tickMax of 0 gives Infinity for a non-zero tick and NaN for a tick
            /// of 0.
            /// </summary>
            public float GetPercent()
            {
                return tick * 1f / tickMax;
            }

            public static string Save_Static(NeedInstance need)
            {
                return need.Save();
            }

            public string Save()
            {
                string[] s = new string[]
                {
                    string.Empty+tick
                };
                return string.Join("#WORKERNEEDINSTANCE#", s);
            }

            public static NeedInstance Load(string save)
            {
                return new NeedInstance(save);
            }
        }

        /// <summary>
        /// One consumed goods type with a tick count for each of four tiers. tickCounter is not
        /// part of the saved text.
        /// </summary>
        public class Need
        {
            public GoodsType goodsType;
            public int consumptionTicks;
            public int consumptionTicks2;
            public int consumptionTicks3;
            public int consumptionTicks4;
            public int tickCounter;

            /// <summary>
            /// All four tiers start with the same tick value.
            /// </summary>
            public Need(GoodsType goodsType, int consumptionTicks)
            {
                this.goodsType = goodsType;
                this.consumptionTicks = consumptionTicks;
                this.consumptionTicks2 = consumptionTicks;
                this.consumptionTicks3 = consumptionTicks;
                this.consumptionTicks4 = consumptionTicks;
            }

            public Need(string save)
            {
                string[] saveArray = MyUtils.SplitString(save, "#WORKERNEED#");
                goodsType = GoodsType.Load(saveArray[0]);
                consumptionTicks = int.Parse(saveArray[1]);
                consumptionTicks2 = int.Parse(saveArray[2]);
                consumptionTicks3 = int.Parse(saveArray[3]);
                consumptionTicks4 = int.Parse(saveArray[4]);
            }

            public static string Save_Static(Need need)
            {
                return need.Save();
            }

            /// <summary>
            /// The parts are the goods type and then the four tiers in order, and the string
            /// constructor reads them back at indexes 0 to 4.
            /// </summary>
            public string Save()
            {
                string[] s = new string[]
                {
                    goodsType.Save(),
                    string.Empty+consumptionTicks,
                    string.Empty+consumptionTicks2,
                    string.Empty+consumptionTicks3,
                    string.Empty+consumptionTicks4
                };
                return string.Join("#WORKERNEED#",s);
            }

            public static Need Load(string save)
            {
                return new Need(save);
            }
        }
    }

    /// <summary>
    /// Wraps the research list as a single saved part.
    /// </summary>
    public struct S_Research
    {
        public S_Research(List<Research.Single> researchList)
        {
            this.researchList = researchList;
        }

        public List<Research.Single> researchList;
        public string Save()
        {
            string[] s = new string[]
            {
                MyUtils.Save_List(researchList, delegate (Research.Single single)
                {
                    return single.Save();
                }, "#RESEARCHLIST#")
            };
            return string.Join("#S_RESEARCH#", s);
        }
        public static S_Research Load(string save)
        {
            string[] saveArray = MyUtils.SplitString(save, "#S_RESEARCH#");
            List<Research.Single> singleList = MyUtils.Load_List(saveArray[0], Research.Single.Load, "#RESEARCHLIST#");
            return new S_Research(singleList);
        }
    }

    /// <summary>
    /// Ordered objective list with lookup by id, unique id generation and repositioning.
    /// </summary>
    public class S_Objectives
    {
        public S_Objectives(List<Objectives.Single> objectiveList)
        {
            this.objectiveList = objectiveList;
        }

        public List<Objectives.Single> objectiveList;

        /// <summary>
        /// newPos is counted from 1 and is clamped to between 0 and Count-1 before the objective is
        /// removed. With 5 objectives and newPos 9, the index becomes 4, which is the end of the
        /// list once the objective has been removed. An objective that is not in the list is still
        /// inserted.
        /// </summary>
        public void MoveObjective(Objectives.Single objectiveSingle, int newPos)
        {
            newPos--;
            if (newPos < 0)
            {
                newPos = 0;
            }
            if (newPos >= objectiveList.Count)
            {
                newPos = objectiveList.Count-1;
            }
            objectiveList.Remove(objectiveSingle);
            objectiveList.Insert(newPos, objectiveSingle);

        }

        public string Save()
        {
            string[] s = new string[]
            {
                MyUtils.Save_List(objectiveList,Objectives.Single.Save_Static,"#OBJECTIVESSINGLELIST#")
            };
            return string.Join("#S_OBJECTIVES#", s);
        }
        
        public static S_Objectives Load(string save)
        {
            string[] saveArray = MyUtils.SplitString(save, "#S_OBJECTIVES#");
            List<Objectives.Single> singleList = MyUtils.Load_List(saveArray[0], Objectives.Single.Load, "#OBJECTIVESSINGLELIST#");
            return new S_Objectives(singleList);
        }

        public Objectives.Single GetObjectiveWithId(string id)
        {
            foreach (Objectives.Single single in objectiveList)
            {
                if (single.id == id)
                {
                    return single;
                }
            }
            return null;
        }

        /// <summary>
        /// Regenerates the id and rescans the whole list after any clash, and stops only once no
        /// objective has that id.
        /// </summary>
        public string GetUniqueId()
        {
            string generatedId = MyUtils.GetIdString();
            bool found = false;

            do
            {
                found = true;
                foreach (Objectives.Single single in objectiveList)
                {
                    if (single.id == generatedId)
                    {
                        found = false;
                        generatedId = MyUtils.GetIdString();
                        break;
                    }
                }
            } while (!found);
            return generatedId;
        }
    }

    /// <summary>
    /// Special mission contracts, the cooldown between missions, and the event that spawns the
    /// first mission.
    /// </summary>
    public class S_Missions
    {
        public S_Missions(List<MissionHandler.SpecialMissionContractInfo> missionContractList, int missionCooldown, Scenario_Event.SingleSave spawnFirstEvent)
        {
            this.missionContractList = missionContractList;
            this.missionCooldown = missionCooldown;
            this.spawnFirstEvent = spawnFirstEvent;
        }

        public List<MissionHandler.SpecialMissionContractInfo> missionContractList;
        public int missionCooldown;
        public Scenario_Event.SingleSave spawnFirstEvent;
        
        public string Save()
        {
            string[] s = new string[]
            {
                MyUtils.Save_List(missionContractList, (MissionHandler.SpecialMissionContractInfo mission) => mission.Save(), "#MISSIONCONTRACTLIST#"),
                string.Empty+missionCooldown,
                spawnFirstEvent == null ? string.Empty : spawnFirstEvent.Save()
            };
            return string.Join("#S_MISSIONS#", s);
        }
        /// <summary>
        /// SpawnFirstMission is always registered: with the stored event when it exists and is not
        /// None, and otherwise with a new None-type event. The returned object still keeps the
        /// stored event as it was read, including null.
        /// </summary>
        public static S_Missions Load(string save)
        {
            string[] saveArray = MyUtils.SplitString(save, "#S_MISSIONS#");
            List<MissionHandler.SpecialMissionContractInfo> missionContractList = MyUtils.Load_List(saveArray[0],
                MissionHandler.SpecialMissionContractInfo.Load, "#MISSIONCONTRACTLIST#");
            int missionCooldown = int.Parse(saveArray[1]);

            Scenario_Event.SingleSave spawnFirstEvent = saveArray[2]==string.Empty ? null : Scenario_Event.SingleSave.Load(saveArray[2]);
            if (spawnFirstEvent != null && !spawnFirstEvent.IsNone())
            {
                Scenario_Event.AddSetupEvent(spawnFirstEvent, MissionHandler.SpawnFirstMission);
            }
            else
            {
                Scenario_Event.AddSetupEvent(new Scenario_Event.SingleSave(Scenario_Event.Type.None, null), MissionHandler.SpawnFirstMission);
            }
            return new S_Missions(missionContractList, missionCooldown, spawnFirstEvent);
        }

        public MissionHandler.SpecialMissionContractInfo GetMissionWithId(string id)
        {
            foreach (MissionHandler.SpecialMissionContractInfo mission in missionContractList)
            {
                if (mission.id == id)
                {
                    return mission;
                }
            }
            return null;
        }

        public string GetUniqueId()
        {
            string generatedId = MyUtils.GetIdString();
            bool found = false;

            do
            {
                found = true;
                foreach (MissionHandler.SpecialMissionContractInfo mission in missionContractList)
                {
                    if (mission.id == generatedId)
                    {
                        found = false;
                        generatedId = MyUtils.GetIdString();
                        break;
                    }
                }
            } while (!found);
            return generatedId;
        }

        /// <summary>
        /// Swaps with the entry before it. Not finding the entry gives index -1 and the first entry
        /// gives 0, and both fail the check, so nothing moves.
        /// </summary>
        public void MoveUp(MissionHandler.SpecialMissionContractInfo missionInfo)
        {
            int currentIndex = missionContractList.IndexOf(missionInfo);
            if (currentIndex > 0)
            {
                missionContractList[currentIndex] = missionContractList[currentIndex - 1];
                missionContractList[currentIndex - 1] = missionInfo;
            }
        }

        /// <summary>
        /// Swaps with the entry after it. A missing entry (-1) and the last entry are left in
        /// place.
        /// </summary>
        public void MoveDown(MissionHandler.SpecialMissionContractInfo missionInfo)
        {
            int currentIndex = missionContractList.IndexOf(missionInfo);
            if (currentIndex != -1 && currentIndex < missionContractList.Count - 1)
            {
                missionContractList[currentIndex] = missionContractList[currentIndex + 1];
                missionContractList[currentIndex + 1] = missionInfo;
            }
        }
    }

    /// <summary>
    /// Positions of the construction, delivery and main buildings, the goods the construction and
    /// delivery storage start with, and any extra buildings placed on the islands.
    /// </summary>
    public class S_MapBuildings
    {
        public S_MapBuildings(Pathfinding.Pos constructionPos, Pathfinding.Pos deliveryPos, Pathfinding.Pos mainPos)
        {
            this.constructionPos = constructionPos;
            this.deliveryPos = deliveryPos;
            this.mainPos = mainPos;
            constructionGoods = new GoodsGroup();
            deliveryStorageGoods = new GoodsGroup();
            extraBuildingList = new List<ExtraBuilding>();
        }

        public S_MapBuildings(string save)
        {
            string[] saveArray = MyUtils.SplitString(save, "#S_MAPBUILDINGS#");
            constructionPos = Pathfinding.Pos.Load(saveArray[0]);
            deliveryPos = Pathfinding.Pos.Load(saveArray[1]);
            mainPos = Pathfinding.Pos.Load(saveArray[2]);
            constructionGoods = GoodsGroup.Load(saveArray[3]);
            deliveryStorageGoods = GoodsGroup.Load(saveArray[4]);
            extraBuildingList = MyUtils.Load_List(saveArray[5], ExtraBuilding.Load,"#S_EXTRABUILDINGLIST#");
        }

        public Pathfinding.Pos constructionPos, deliveryPos, mainPos;
        public GoodsGroup constructionGoods, deliveryStorageGoods;
        public List<ExtraBuilding> extraBuildingList;
        
        public ExtraBuilding GetExtraBuildingId(string id)
        {
            foreach (ExtraBuilding extraBuilding in extraBuildingList)
            {
                if (extraBuilding.id == id)
                {
                    return extraBuilding;
                }
            }
            return null;
        }

        public void AddExtraBuilding(ExtraBuilding extraBuilding)
        {
            extraBuildingList.Add(extraBuilding);
        }

        /// <summary>
        /// Positions are checked against island 0's width and height. Out-of-range positions and
        /// unknown building names are ignored without any change.
        /// </summary>
        public void MoveBuilding(string building, Pathfinding.Pos newPos)
        {
            if (newPos.x < 0 || newPos.y < 0 || newPos.x >= MapManager.GetMapWidth(0) || newPos.y >= MapManager.GetMapHeight(0))
            {
                return;
            }
            switch (building)
            {
                case "Construction":
                    constructionPos = newPos;
                    break;
                case "Delivery":
                    deliveryPos = newPos;
                    break;
                case "Main":
                    mainPos = newPos;
                    break;
            }
        }

        /// <summary>
        /// Save changes the list before writing. It drops extra buildings whose island id string no
        /// longer exists, and after each RemoveAt the i-- makes the loop look again at the entry
        /// that moved into that slot.
        /// </summary>
        public string Save()
        {
            for(int i = 0; i < extraBuildingList.Count; i++)
            {
                //remove bad crafter buildings, when updating a scenario
                if(extraBuildingList[i].type == Building.Type.Crafter && Crafting.GetRecipe(extraBuildingList[i].recipeName) == null)
                {
                    extraBuildingList.RemoveAt(i);
                    i--;
                }
                else if (!MapManager.ExistsMapSingleFromIdString(extraBuildingList[i].islandIdString))
                {
                    extraBuildingList.RemoveAt(i);
                    i--;
                }
            }

            string[] s = new string[6]
            {
                constructionPos.Save(),
                deliveryPos.Save(),
                mainPos.Save(),
                constructionGoods.Save(),
                deliveryStorageGoods.Save(),
                MyUtils.Save_List(extraBuildingList, ExtraBuilding.Save_Static, "#S_EXTRABUILDINGLIST#")
            };
            return string.Join("#S_MAPBUILDINGS#", s);
        }

        public static S_MapBuildings Load(string save)
        {
            return new S_MapBuildings(save);
        }

        /// <summary>
        /// Uses the long id form and retries until no extra building already has the id.
        /// </summary>
        public string GetUniqueId()
        {
            string generatedId = MyUtils.GetIdStringLong();
            bool found = false;

            do
            {
                found = true;
                foreach (ExtraBuilding single in extraBuildingList)
                {
                    if (single.id == generatedId)
                    {
                        found = false;
                        generatedId = MyUtils.GetIdStringLong();
                        break;
                    }
                }
            } while (!found);
            return generatedId;
        }

        /// <summary>
        /// A building placed on a given island beyond the fixed ones, identified by an id that
        /// stays stable across saves.
        /// </summary>
        public class ExtraBuilding
        {
            /// <summary>
            /// Needs Scenario_Info.sMapBuildings to be loaded already, because the id comes from
            /// its GetUniqueId. It starts at (0,0) facing Down with no goods.
            /// </summary>
            public ExtraBuilding(Building.Type type, string islandIdString, string recipeName = null, Building_House.Type houseType = Building_House.Type.Worker)
            {
                this.id = Scenario_Info.sMapBuildings.GetUniqueId();
                this.type = type;
                this.recipeName = recipeName;
                this.houseType = houseType;
                this.pos = new Pathfinding.Pos(0, 0);
                this.layout = Building.Layout.Down;
                this.goods = new GoodsGroup();
                this.islandIdString = islandIdString;
            }

            /// <summary>
            /// Parts 0 to 4 are always present. Parts 5 to 7 fall back to an empty recipe, the
            /// Worker house type and a new long id, so every loaded building has an id.
            /// </summary>
            public ExtraBuilding(string save)
            {
                string[] saveArray = MyUtils.SplitString(save, "#S_EXTRABUILDING#");
                type = MyUtils.GetEnumFromString<Building.Type>(saveArray[0]);
                pos = Pathfinding.Pos.Load(saveArray[1]);
                layout = MyUtils.GetEnumFromString<Building.Layout>(saveArray[2]);
                goods = GoodsGroup.Load(saveArray[3]);
                // For data older than "0.11", part 4 is a numeric island index. A handler added to
                // MapManager.FixMapIdStrings later replaces islandIdString with the matching id
                // string. Until that handler runs, islandIdString holds the raw index text
                // assigned just below.
                if(GameHandler.IsSavePrevious("0.11", Scenario_Info.version))
                {
                    int islandIndex = 0;
                    if (int.TryParse(saveArray[4], out islandIndex))
                    {
                        MapManager.FixMapIdStrings += () =>
                        {
                            islandIdString = MapManager.GetIslandIdStringFromId(islandIndex);
                        };
                    }
                }
                islandIdString = saveArray[4];
                MyUtils.StringArrPushIfIndex(5, ref saveArray, string.Empty);
                recipeName = saveArray[5];
                MyUtils.StringArrPushIfIndex(6, ref saveArray, Building_House.Type.Worker.ToString());
                houseType = MyUtils.GetEnumFromString<Building_House.Type>(saveArray[6]);

                MyUtils.StringArrPushIfIndex(7, ref saveArray, MyUtils.GetIdStringLong());
                id = saveArray[7];
            }

            public string id;
            public Building.Type type;
            public string recipeName;
            public Building_House.Type houseType;
            public Pathfinding.Pos pos;
            public Building.Layout layout;
            public GoodsGroup goods;
            public string islandIdString;

            /// <summary>
            /// Not saved; GetBuilding in routes returns this value for an extra building endpoint.
            /// </summary>
            public Building buildingInstanced;

            /// <summary>
            /// Checked against the width and height of the building's own island, looked up from
            /// islandIdString. Positions out of range are ignored.
            /// </summary>
            public void MovePos(Pathfinding.Pos newPos)
            {
                if (newPos.x < 0 || newPos.y < 0 || newPos.x >= MapManager.GetMapWidth(MapManager.GetIslandIdFromIdString(islandIdString)) || newPos.y >= MapManager.GetMapHeight(MapManager.GetIslandIdFromIdString(islandIdString)))
                {
                    return;
                }
                pos = newPos;
                
            }

            public static string Save_Static(ExtraBuilding extraBuilding)
            {
                return extraBuilding.Save();
            }

            /// <summary>
            /// A null recipe is written as an empty string, and reading it back gives an empty
            /// string, not null.
            /// </summary>
            public string Save()
            {
                string[] s = new string[8]
                {
                    string.Empty+type,
                    pos.Save(),
                    string.Empty+layout,
                    goods.Save(),
                    string.Empty+islandIdString,
                    recipeName == null ? string.Empty : recipeName,
                    string.Empty+houseType,
                    id
                };
                return string.Join("#S_EXTRABUILDING#", s);
            }

            public static ExtraBuilding Load(string save)
            {
                return new ExtraBuilding(save);
            }
        }
    }

    /// <summary>
    /// Four lists that are read by position: contract infos, their events, a grab-default flag for
    /// each, and a grab-default amount for each.
    /// </summary>
    public class S_Contracts
    {
        public S_Contracts(string infoString)
        {
            string[] saveArray = MyUtils.SplitString(infoString, "#S_CONTRACTS#");
            contracts = MyUtils.Load_List(saveArray[0], Contract.ContractInfo.Load, "#S_CONTRACTSLIST#");
            events = MyUtils.Load_List(saveArray[1], Scenario_Event.SingleSave.Load, "#S_CONTRACTSEVENTS#");
            // Flag and amount parts may be missing, and the loops below pad both lists to the
            // contract count. With 3 contracts and no stored flags this gives false, false, false
            // and 0, 0, 0. The events list is not padded.
            MyUtils.StringArrPushIfIndex(2, ref saveArray, string.Empty);
            grabDefault = MyUtils.Load_List(saveArray[2], (string str) =>
            {
                return str == "1";
            }, "#S_CONTRACTSGRABDEFAULT#");
            MyUtils.StringArrPushIfIndex(3, ref saveArray, string.Empty);
            grabDefaultAmount = MyUtils.Load_List(saveArray[3], (string str) =>
            {
                return int.Parse(str);
            }, "#S_CONTRACTSGRABDEFAULTAMT#");

            for (int i = grabDefault.Count; i < contracts.Count; i++)
            {
                grabDefault.Add(false);
            }
            for (int i = grabDefaultAmount.Count; i < contracts.Count; i++)
            {
                grabDefaultAmount.Add(0);
            }
        }

        public List<Contract.ContractInfo> contracts;
        public List<Scenario_Event.SingleSave> events;
        public List<bool> grabDefault;
        public List<int> grabDefaultAmount;


        public string Save()
        {
            string[] s = new string[4]
            {
                string.Empty+MyUtils.Save_List(contracts, (Contract.ContractInfo contractInfo)=>{
                    return contractInfo.Save();
                },"#S_CONTRACTSLIST#"),
                string.Empty+MyUtils.Save_List(events, (Scenario_Event.SingleSave singleSave)=>{
                    // Null events are written as empty items, so their positions in the list are
                    // kept.
                    if(singleSave ==null){
                        return string.Empty;
                    }else{
                        return singleSave.Save();
                    }
                }, "#S_CONTRACTSEVENTS#"),
                string.Empty+MyUtils.Save_List(grabDefault, (bool _b)=>{
                    return _b ? "1":"0";
                },"#S_CONTRACTSGRABDEFAULT#"),
                string.Empty+MyUtils.Save_List(grabDefaultAmount, (int _i)=>{
                    return string.Empty+_i;
                },"#S_CONTRACTSGRABDEFAULTAMT#")
            };
            return string.Join("#S_CONTRACTS#", s);
        }

        public static S_Contracts Load(string save)
        {
            return new S_Contracts(save);
        }

        public Contract.ContractInfo GetContractWithId(string id)
        {
            
            foreach (Contract.ContractInfo contract in contracts)
            {
                if (contract.id == id)
                {
                    return contract;
                }
            }
            return null;
        }

        public string GetUniqueId()
        {
            string generatedId = MyUtils.GetIdString();
            bool found = false;

            do
            {
                found = true;
                foreach (Contract.ContractInfo single in contracts)
                {
                    if (single.id == generatedId)
                    {
                        found = false;
                        generatedId = MyUtils.GetIdString();
                        break;
                    }
                }
            } while (!found);
            return generatedId;
        }
    }

    public class S_ContractSingle
    {
        public S_ContractSingle(Contract.ContractInfo contractInfo, bool available, Scenario_Event.Single eventSingle)
        {
            this.contractInfo = contractInfo;
            this.available = available;
            this.eventSingle = eventSingle;
        }

        public Contract.ContractInfo contractInfo;

        public bool available;
        public Scenario_Event.Single eventSingle;
    }

    /// <summary>
    /// Build and upgrade costs for thirteen building kinds. The saved order (lab, storage, waste
    /// disposal, marketplace, the four houses, worker route, airship, ship, delivery, port) differs
    /// from the order of GetBuildingCosts, so Save and Load must stay in step with each other.
    /// GetBuildingCosts and GetBuildingCostsNames must also stay in step, index for index.
    /// </summary>
    public class Costs
    {
        public Costs() { }

        public BuildingCost lab, storage, wasteDisposal,marketplace,delivery,port, houseWorker, houseResearcher, houseEngineer, houseExpert, workerRoute, airship,ship;

        /// <summary>
        /// Every field must be set, since Save calls Save on each one, and the parameterless
        /// constructor leaves them all null.
        /// </summary>
        public string Save()
        {
            string[] s = new string[13]
            {
                lab.Save(), storage.Save(), wasteDisposal.Save(), marketplace.Save(),
                houseWorker.Save(), houseResearcher.Save(), houseEngineer.Save(), houseExpert.Save(), workerRoute.Save(), airship.Save(), ship.Save(), delivery.Save(), port.Save()
            };
            return string.Join("#SCENARIOCOSTS#",s);
        }

        public static Costs Load(string save)
        {
            var arr = MyUtils.SplitString(save, "#SCENARIOCOSTS#");

            return new Costs() {
                lab = BuildingCost.Load(arr[0]), storage = BuildingCost.Load(arr[1]), wasteDisposal = BuildingCost.Load(arr[2]), marketplace = BuildingCost.Load(arr[3]),
                houseWorker = BuildingCost.Load(arr[4]), houseResearcher = BuildingCost.Load(arr[5]), houseEngineer = BuildingCost.Load(arr[6]), houseExpert = BuildingCost.Load(arr[7]),
                workerRoute = BuildingCost.Load(arr[8]), airship = BuildingCost.Load(arr[9]), ship = BuildingCost.Load(arr[10]), delivery = BuildingCost.Load(arr[11]), port = BuildingCost.Load(arr[12])
            };
        }

        /// <summary>
        /// The order matches GetBuildingCostsNames, so index i in one list describes index i in the
        /// other.
        /// </summary>
        public List<BuildingCost> GetBuildingCosts()
        {
            List<BuildingCost> returnList = new List<BuildingCost>();

            returnList.Add(lab);
            returnList.Add(storage);
            returnList.Add(wasteDisposal);
            returnList.Add(marketplace);
            returnList.Add(delivery);
            returnList.Add(port);
            returnList.Add(houseWorker);
            returnList.Add(houseResearcher);
            returnList.Add(houseEngineer);
            returnList.Add(houseExpert);
            returnList.Add(workerRoute);
            returnList.Add(airship);
            returnList.Add(ship);

            return returnList;
        }

        public List<string> GetBuildingCostsNames()
        {
            List<string> returnList = new List<string>();
            returnList.Add("Lab");
            returnList.Add("Storage");
            returnList.Add("Waste Disposal");
            returnList.Add("Marketplace");
            returnList.Add("Delivery");
            returnList.Add("Port");
            returnList.Add("Worker House");
            returnList.Add("Researcher House");
            returnList.Add("Engineer House");
            returnList.Add("Expert House");
            returnList.Add("Worker Route");
            returnList.Add("Airship");
            returnList.Add("Ship");

            return returnList;
        }
    }

    /// <summary>
    /// A build cost and three upgrade costs, saved and loaded in that order with one marker between
    /// them.
    /// </summary>
    public class BuildingCost
    {
        public BuildingCost() { }

        public BuildingCost(Structs.Cost buildCost,
            Structs.Cost upgradeCost1, Structs.Cost upgradeCost2, Structs.Cost upgradeCost3)
        {
            this.buildCost = buildCost;
            this.upgradeCost1 = upgradeCost1;
            this.upgradeCost2 = upgradeCost2;
            this.upgradeCost3 = upgradeCost3;
        }

        public Structs.Cost buildCost, upgradeCost1, upgradeCost2, upgradeCost3;

        public string Save()
        {
            string[] s = new string[4]
            {
                buildCost.Save(),
                upgradeCost1.Save(), upgradeCost2.Save(), upgradeCost3.Save()
            };
            return string.Join("#BUILDINGCOST#", s);
        }

        public static BuildingCost Load(string save)
        {
            var arr = MyUtils.SplitString(save, "#BUILDINGCOST#");
            return new BuildingCost { buildCost = Structs.Cost.Load(arr[0]), upgradeCost1 = Structs.Cost.Load(arr[1]), upgradeCost2 = Structs.Cost.Load(arr[2]), upgradeCost3 = Structs.Cost.Load(arr[3]) };
        }
    }
}

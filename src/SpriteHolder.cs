/*
 * Keeps inspector-assigned sprites and fonts on one scene instance and resolves sprite names to
 * them through static methods. GetSprite routes by a name's first letter: 'd' names map through a
 * switch to the serialized fields, 'u' names come from a scenario's imported PNG files, and
 * anything unresolved falls back to the wood sprite. ImportExternalSprite copies a PNG into the
 * current scenario folder under a fresh 'u' name and registers it. LoadScenarioSprites,
 * LoadExternalSprites and GetExternalSprite build sprites from PNGs on disk. Awake must set the
 * static instance before GetSprite runs, since the built-in lookups and the fallback read fields
 * through it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// The lookup strings GetSprite accepts are separate from the field names and don't always match
/// them: "dWood" returns gWood and "dTier2" returns researchTier2. Assigning a sprite in the
/// inspector doesn't make it reachable by name; it also needs a case in GetSprite.
/// </summary>
public class SpriteHolder : MonoBehaviour {

    //Singleton
    public static SpriteHolder i;
    
    //Fonts
    public Font font_20000dollarbail;
    public Font font_20000dollarbail_Spaced;

    //Goods
    public Sprite bWhite;
    /// <summary>
    /// Also the fallback GetSprite returns for null, empty or unresolved names, so leaving it
    /// unassigned makes all of those cases return null.
    /// </summary>
    public Sprite gWood;
    public Sprite gIronOre;
    public Sprite gIronIngot;
    public Sprite gCoal;
    public Sprite gSword;
    public Sprite gStone;
    public Sprite gWoodPlanks;
    public Sprite gTools;
    public Sprite gVegetables;
    public Sprite gShipModule;
    public Sprite gCattle;
    public Sprite gMeat;
    public Sprite gLeather;
    public Sprite gBuildingModule;
    public Sprite gClothes;
    public Sprite gRedVial;
    public Sprite gBlueVial;
    public Sprite gScienceEquipment;
    public Sprite gPurpleVial;
    public Sprite gBrownVial;
    public Sprite gBlueprint_Tier1;
    public Sprite gBlueprint_Tier2;
    public Sprite gBlueprint_Tier3;
    public Sprite gBlueprint_Tier4;
    public Sprite gWheat;
    public Sprite gFlour;
    public Sprite gBread;
    public Sprite gCake;
    public Sprite gMeal;
    public Sprite gLuxuryMeal;
    public Sprite gCopper;
    public Sprite gSand;
    public Sprite gOil;
    public Sprite gMicrochip;
    public Sprite gMechanicalParts;
    public Sprite gRobot;
    public Sprite gPlastic;
    public Sprite gPowerTools;
    public Sprite gWaste;
	public Sprite gApples;
	
    /// <summary>
    /// Reached by the string "dmain_AirshipStorage" with a lowercase m; the string switch is
    /// case-sensitive, so "dMain_AirshipStorage" would fall through to the fallback.
    /// </summary>
    public Sprite gMain_AirshipStorage;
	public Sprite gMain_ShipTrading;
    public Sprite gMain_UpgradeToken1;

    public Sprite gMain_UpgradeToken2;
    public Sprite gMain_UpgradeToken3;
    public Sprite gMain_UpgradeToken4;
    public Sprite gMain_UpgradeToken5;
    public Sprite[] sInput;
    public Sprite[] sOutput;
    public Sprite[] sInputOutput;
    public Sprite entranceInput;
    public Sprite entranceOutput;
    public Sprite entranceInputOutput;



    //Symbols
    public Sprite minusBtn;
    public Sprite plusBtn;
    public Sprite closeBtn;

    //Tools
    public Sprite toolNone;
    public Sprite toolGatherer;
    public Sprite toolWelder;
    public Sprite toolCart;
    public Sprite toolLaser;
    public Sprite toolLauncher;
    public Sprite toolJetpack;
    public Sprite toolCloner;
    public Sprite toolShredder;

    //Roads
    public Sprite roadLR;
    public Sprite roadUD;
    public Sprite roadLU;
    public Sprite roadLD;
    public Sprite roadRU;
    public Sprite roadRD;
    public Sprite roadLRU;
    public Sprite roadLRD;
    public Sprite roadLUD;
    public Sprite roadRUD;
    public Sprite roadLRUD;
    public Sprite roadL;
    public Sprite roadR;
    public Sprite roadU;
    public Sprite roadD;

    //Units
    public Sprite workerL;
    public Sprite workerR;
    public Sprite workerU;
    public Sprite workerD;
    public Sprite deliveryTransporterL;
    public Sprite deliveryTransporterR;
    public Sprite marketplaceTransporterL;
    public Sprite marketplaceTransporterR;
    public Sprite marketplaceTransporterU;
    public Sprite marketplaceTransporterD;
    public Sprite workerCartL;
    public Sprite workerCartR;
    public Sprite workerCartU;
    public Sprite workerCartD;
    public Sprite workerMuleL;
    public Sprite workerMuleR;
    public Sprite workerMuleU;
    public Sprite workerMuleD;

    //Worker Icons
    public Sprite workerIcon;
    public Sprite researcherIcon;
    public Sprite engineerIcon;
    public Sprite expertIcon;
    public Sprite workersMultiIcon;
    public Sprite researchersMultiIcon;
    public Sprite engineersMultiIcon;
    public Sprite expertsMultiIcon;
    //Fertility
    public Sprite fertilityColor_0;
    public Sprite fertilityColor_1;
    public Sprite fertilityColor_2;
    public Sprite fertilityColor_3;

    //Clock
    public Sprite clock_PauseBtn;
    public Sprite clock_PlayBtn;
    public Sprite clock_FastBtn;
    public Sprite clock_PauseBtn_Selected;
    public Sprite clock_PlayBtn_Selected;
    public Sprite clock_FastBtn_Selected;

    //Upgrade Icons
    public Sprite contractorBlue;
    public Sprite contractorYellow;
    public Sprite contractorRed;
    public Sprite contractorBlack;
    public Sprite upgradeVisual0;
    public Sprite upgradeVisual1;
    public Sprite upgradeVisual2;
    public Sprite upgradeVisual3;
    public Sprite upgradeVisual4;
    public Sprite airshipStorage_Tier1;
    public Sprite airshipStorage_Tier2;
    public Sprite airshipStorage_Tier3;
    public Sprite airshipStorage_Tier4;
	public Sprite shipTrading_Tier1;
	public Sprite shipTrading_Tier2;
	public Sprite shipTrading_Tier3;
	public Sprite shipTrading_Tier4;

    //Buildings
    public Sprite deliveryStorage;
    public Sprite deliveryStorageEntrance_L;
    public Sprite deliveryStorageEntrance_R;
    public Sprite deliveryStorageEntrance_U;
    public Sprite deliveryStorageEntrance_D;

    /// <summary>
    /// Returned by GetSprite for "dTier2", with researchTier3 and researchTier4 following the same
    /// pattern.
    /// </summary>
    public Sprite researchTier2;
    public Sprite researchTier3;
    public Sprite researchTier4;

	//Detective
	public Sprite dBlueprintTycoonIcon;

    public Sprite dAk;
    public Sprite dArmor;
    public Sprite dAxe;
    public Sprite dBackpack;
    public Sprite dBandage;
    public Sprite dBrick;
    public Sprite dCamera;
    public Sprite dCD;
    public Sprite dCement;
    public Sprite dChair;
    public Sprite dChips;
    public Sprite dCloth;
    public Sprite dCoffee;
    public Sprite dDualPistols;
    public Sprite dDynamite;
    public Sprite dFlamethrower;
    public Sprite dGas;
    public Sprite dGrenadeLauncher;
    public Sprite dHamburger;
    public Sprite dHammer;
    public Sprite dHandgun;
    public Sprite dHeart;
    public Sprite dHotDog;
    public Sprite dJuice;
    public Sprite dKeycard;
    public Sprite dKeyRed;
    public Sprite dKeyYellow;
    public Sprite dKnife;
    public Sprite dLargePistol;
    public Sprite dLeaf;
    public Sprite dMedikit;
    public Sprite dPhone;
    public Sprite dPistol;
    public Sprite dRemote;
    public Sprite dRifle;
    public Sprite dSandwich;
    public Sprite dScrewdriver;
    public Sprite dSentryGun;
    public Sprite dShotgun;
    public Sprite dSniper;
    public Sprite dSubMachineGun;
    public Sprite dTea;
    public Sprite dTeleporter;
    public Sprite dUraniumNugget;
    public Sprite dVial;
    public Sprite dWater;
    public Sprite dWireCutter;
    public Sprite dWrench;
    public Sprite dChicken;
    public Sprite dEgg;
    public Sprite dChickenBreast;
    public Sprite dChickenLeg;
    public Sprite dPaper;
    public Sprite dGoldOre;
    public Sprite dFunding;
    public Sprite dRoyaleWithCheese;
    public Sprite dLaptop;
    public Sprite dPersonalAssistant;
    public Sprite dJetpack;
    public Sprite dPotatoes;
    public Sprite dEnergyDrink;
    public Sprite dBuffet;
    public Sprite dNuggets;
    public Sprite dCleaver;
    public Sprite dPlatinumOre;
    public Sprite dPlatinumIngot;
    public Sprite dEggBroken;
    public Sprite dNuggetsMulti;
    public Sprite dGoldIngot;
    public Sprite dGlass;
    public Sprite dJewelry;
    public Sprite dMilk;
    public Sprite dCheese;
    public Sprite dTrophy;
    public Sprite dThumb_Info;
    public Sprite dThumb_Warning;
    public Sprite dThumb_Money_Positive;
    public Sprite dThumb_Money_Negative;
    public Sprite dThumb_Objective;
    public Sprite dThumb_Disabled;
    public Sprite dThumb_Research;
    public Sprite dThumb_ResearchDisabled;
    public Sprite dThumb_Mission;
    

    //External Unity Sprites
    public static Dictionary<FileInfo, Sprite> externalSpriteNames;

    static Dictionary<string, int> goodsStringToIntDictionary;

    /// <summary>
    /// Sets the static instance GetSprite reads from. Nothing guards against a second instance, so
    /// whichever runs Awake last becomes i; calls made before any Awake find i null, and the
    /// built-in lookups throw.
    /// </summary>
    private void Awake() {
        //Singleton assignment
        i = this;
    }

    /// <summary>
    /// Builds a sprite spanning the whole loaded texture with its pivot at the centre (0.5, 0.5).
    /// Each call loads a new texture and creates a new sprite, so repeated calls for the same path
    /// don't reuse earlier results.
    /// </summary>
    public static Sprite GetExternalSprite(string path) { //Must be PNG
        Texture2D tex = Workshop.LoadTexture(path);
        return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Rebuilds the dictionary from scratch, discarding earlier entries, then makes one sprite per
    /// .png directly in the scenarios folder. GetFiles with a pattern and no search option doesn't
    /// descend into scenario subfolders.
    /// </summary>
    public static void LoadExternalSprites() {
        externalSpriteNames = new Dictionary<FileInfo, Sprite>();

        DirectoryInfo info = new DirectoryInfo(GameHandler.SCENARIOS_LOC);
        FileInfo[] fileInfo = info.GetFiles("*.png");

        foreach (var file in fileInfo) {
            // Only the bare file name is handed to the loader, while the key keeps the whole
            // FileInfo. FileInfo doesn't override equality, so a lookup with a newly constructed
            // FileInfo for the same path misses; iterate the dictionary instead.
            Texture2D tex = Workshop.LoadTexture(file.Name);
            // Assigning through the indexer means a repeated key replaces the earlier sprite
            // instead of throwing as Add would.
            externalSpriteNames[file] = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }
    }

    /// <summary>
    /// Loads each listed name from scenarioName/name.png and keys the result by the bare name,
    /// without folder or extension, the same form ImportExternalSprite returns. A name listed twice
    /// is loaded twice and the later sprite replaces the first; an empty list gives an empty
    /// dictionary.
    /// </summary>
    public static Dictionary<string, Sprite> LoadScenarioSprites(string scenarioName, List<string> spriteNameList) {
        Dictionary<string, Sprite> spriteDict = new Dictionary<string, Sprite>();
        foreach (string spriteName in spriteNameList) {
            Texture2D tex = Workshop.LoadTexture(scenarioName + "/" + spriteName + ".png");
            spriteDict[spriteName] = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }
        return spriteDict;
    }

    /// <summary>
    /// Returns the scenarioSprites list held by Scenario_Info.sScenarioSprites; no separate copy is
    /// built here.
    /// </summary>
    public static List<string> GetScenarioSprites() {
        return Scenario_Info.sScenarioSprites.scenarioSprites;
    }

    /// <summary>
    /// Returns the same dictionary instance LoadExternalSprites stored, not a copy. A later reload
    /// creates a new dictionary, so callers holding the old one keep seeing the old entries.
    /// </summary>
    public static Dictionary<FileInfo, Sprite> GetExternalSprites() {
        return externalSpriteNames;
    }

    /// <summary>
    /// Copies a chosen PNG into the current scenario's folder under a new 'u'-prefixed name,
    /// registers that name, and returns it without the extension. Example: "Big Tree.png" becomes
    /// "BigTree", then "uBigTree"; if uBigTree.png already exists it tries uBigTree_2.png, then
    /// uBigTree_3.png, until a free path is found.
    /// </summary>
    public static string ImportExternalSprite(FileInfo file) {

        // Cutting four characters assumes a four-character extension such as .png; a name shorter
        // than four characters makes Substring throw.
        string fileNameBase = file.Name.Substring(0, file.Name.Length - 4).Replace(" ", string.Empty); //takes off .png at end, removes spaces
        // The 'u' prefix is what makes GetSprite look the result up as a scenario sprite instead
        // of a built-in one.
        string newFileName = "u" + fileNameBase;
        string targetPath = GameHandler.SCENARIOS_LOC + Scenario_Info.sMapInfo.scenarioName + "/" + newFileName + ".png";
		
		// Starts at 2, so the unsuffixed name counts as the first copy and the first alternative
		// gets _2.
		int index = 2;
		// When the scenario folder doesn't exist yet, File.Exists is false, so the loop ends at
		// once and the folder is created below.
		while(File.Exists(targetPath)) {
            newFileName = "u" + fileNameBase + "_" + index;
            targetPath = GameHandler.SCENARIOS_LOC + Scenario_Info.sMapInfo.scenarioName + "/" + newFileName + ".png";
            ++index;
        }
		
		//Make folder
        if(Directory.Exists(GameHandler.SCENARIOS_LOC + Scenario_Info.sMapInfo.scenarioName) == false) {
            // Needed before the copy because File.Copy throws when the target's directory is
            // missing.
            Directory.CreateDirectory(GameHandler.SCENARIOS_LOC + Scenario_Info.sMapInfo.scenarioName);
        }

        // No overwrite flag is passed, so the copy throws if the target already exists; the loop
        // above steers around files present at the time of the check.
        File.Copy(file.FullName, targetPath);

        // Passes the bare name, without folder or extension, which is the form GetSprite and
        // LoadScenarioSprites expect for 'u' sprites.
        Scenario_Info.sScenarioSprites.AddExternalSprite(newFileName);

        return newFileName;
    }

    //Scenario_Info maps 0 to 15 onto these goods
    //Save/Load sprite uses ints to manage goods to allow for people to rename the goods strings
    public static List<string> GetDefaultSprites() {
        // Builds a fresh list on each call, so a caller may change it without affecting later
        // calls. Position is the index, so new names belong at the end: inserting or reordering
        // shifts the index of every later entry. Each string starts with 'd' so GetSprite routes
        // it to its switch, and the lowercase "dmain_" spellings must stay as they are to match
        // the cases there.
        List<string> rEnum = new List<string>() {
            //Default sprites come first for TycoonMapReader XML ordering, use "dSpriteName" for default sprites. Or  use AddDefaultSprite(string)

            //Goods, 0-15 for backwards compatibility
            "dWood", "dIronIngot", "dBuildingModule", "dPowerTools", "dIronOre", "dCoal", "dStone" , "dWoodPlanks", "dTools", "dVegetables", "dCattle", "dMeat", "dLeather", "dWheat",
            "dFlour", "dCake", "dMeal", "dLuxuryMeal", "dCopper", "dSand", "dOil", "dMicrochip", "dMechanicalParts", "dRobot", "dPlastic", "dWaste", "dBread", "dRedVial",
            "dBlueVial", "dScienceEquipment", "dPurpleVial", "dBrownVial", "dBlueprint_Tier1", "dBlueprint_Tier2", "dBlueprint_Tier3", "dBlueprint_Tier4", "dmain_AirshipStorage",
            "dmain_ShipTrading", "dmain_UpgradeToken1", "dmain_UpgradeToken2", "dmain_UpgradeToken3", "dmain_UpgradeToken4", "dmain_UpgradeToken5","dApples","dSword", "dTier2", "dTier3", "dTier4",

            //Detective Goods
            "dBlueprintTycoonIcon", "dAk", "dArmor", "dAxe", "dBackpack", "dBandage", "dBrick", "dCamera", "dCD", "dCement", "dChair", "dChips", "dCloth", "dCoffee", "dDualPistols",
            "dDynamite", "dFlamethrower", "dGas", "dGrenadeLauncher", "dHamburger", "dHammer", "dHandgun", "dHeart", "dHotDog", "dJuice", "dKeycard", "dKeyRed", "dKeyYellow",
            "dKnife", "dLargePistol", "dLeaf", "dMedikit", "dPhone", "dPistol", "dRemote", "dRifle", "dSandwich", "dScrewdriver", "dSentryGun", "dShotgun", "dSniper", "dSubMachineGun",
            "dTea", "dTeleporter", "dUraniumNugget", "dVial", "dWater", "dWireCutter", "dWrench", "dChicken", "dEgg", "dChickenBreast", "dChickenLeg", "dPaper", "dGoldOre", "dFunding",
            "dRoyaleWithCheese", "dLaptop", "dPersonalAssistant", "dJetpack", "dPotatoes", "dEnergyDrink", "dBuffet", "dNuggets", "dCleaver", "dPlatinumOre",
            "dPlatinumIngot", "dEggBroken", "dNuggetsMulti", "dGoldIngot", "dGlass", "dJewelry", "dMilk", "dCheese", "dTrophy",

            //Icons
            "dThumb_Info", "dThumb_Warning", "dThumb_Money_Positive", "dThumb_Money_Negative", "dThumb_Objective", "dThumb_Research", "dThumb_ResearchDisabled", "dThumb_Disabled", "dThumb_Mission",
            "dWorkerIcon", "dResearcherIcon", "dEngineerIcon", "dExpertIcon"
        };
        return rEnum;
    }

    /// <summary>
    /// Resolves a name by its first character: 'd' names go through the switch to inspector fields,
    /// 'u' names to imported scenario sprites, and any other name, or one no branch resolves, logs
    /// a message and returns gWood. A 'd' name with no matching case falls past the 'u' test to
    /// that same fallback. Example: "dCoal" returns gCoal, "uTree" with no scenarioName is looked
    /// up in the loaded scenario sprites, and "Coal" without a prefix returns gWood.
    /// </summary>
    public static Sprite GetSprite(string name, string scenarioName = null) {
        //For external sprites in a created scenario, specify a scenario name

        if (name == null || name == string.Empty) {
            // Concatenating a null name yields an empty string, so null and empty names log the
            // same text.
            Debug.Log("GetGoodsSprite(" + name + ") empty name!");
            // Returns a placeholder instead of null so callers get a displayable sprite, provided
            // gWood is assigned.
            return i.gWood;
        }

        // Indexing the first character can't fail here because null and empty names returned
        // above.
        if (name[0] == 'd') {
            // C# string switches compare ordinally and case-sensitively, so only these exact
            // spellings match.
            switch (name) {
                //Goods
                case "dWood": return i.gWood;
                case "dIronIngot": return i.gIronIngot;
                case "dBuildingModule": return i.gBuildingModule;
                case "dPowerTools": return i.gPowerTools;
                case "dIronOre": return i.gIronOre;
                case "dCoal": return i.gCoal;
                case "dStone": return i.gStone;
                case "dWoodPlanks": return i.gWoodPlanks;
                case "dTools": return i.gTools;
                case "dVegetables": return i.gVegetables;
                case "dCattle": return i.gCattle;
                case "dMeat": return i.gMeat;
                case "dLeather": return i.gLeather;
                case "dRedVial": return i.gRedVial;
                case "dBlueVial": return i.gBlueVial;
                case "dScienceEquipment": return i.gScienceEquipment;
                case "dPurpleVial": return i.gPurpleVial;
                case "dBrownVial": return i.gBrownVial;
                case "dBlueprint_Tier1": return i.gBlueprint_Tier1;
                case "dBlueprint_Tier2": return i.gBlueprint_Tier2;
                case "dBlueprint_Tier3": return i.gBlueprint_Tier3;
                case "dBlueprint_Tier4": return i.gBlueprint_Tier4;
                case "dWheat": return i.gWheat;
                case "dFlour": return i.gFlour;
                case "dCake": return i.gCake;
                case "dMeal": return i.gMeal;
                case "dLuxuryMeal": return i.gLuxuryMeal;
                case "dCopper": return i.gCopper;
                case "dSand": return i.gSand;
                case "dOil": return i.gOil;
                case "dMicrochip": return i.gMicrochip;
                case "dMechanicalParts": return i.gMechanicalParts;
                case "dRobot": return i.gRobot;
                case "dPlastic": return i.gPlastic;
                case "dWaste": return i.gWaste;
                case "dBread": return i.gBread;
                case "dmain_AirshipStorage": return i.gMain_AirshipStorage;
                case "dmain_ShipTrading": return i.gMain_ShipTrading;
                case "dmain_UpgradeToken1": return i.gMain_UpgradeToken1;
                case "dmain_UpgradeToken2": return i.gMain_UpgradeToken2;
                case "dmain_UpgradeToken3": return i.gMain_UpgradeToken3;
                case "dmain_UpgradeToken4": return i.gMain_UpgradeToken4;
                case "dmain_UpgradeToken5": return i.gMain_UpgradeToken5;
                case "dApples": return i.gApples;

                //Techs
                case "dSword": return i.gSword;
                case "dTier2": return i.researchTier2;
                case "dTier3": return i.researchTier3;
                case "dTier4": return i.researchTier4;

                //Detective
                case "dBlueprintTycoonIcon": return i.dBlueprintTycoonIcon;

                case "dAk": return i.dAk;
                case "dArmor": return i.dArmor;
                case "dAxe": return i.dAxe;
                case "dBackpack": return i.dBackpack;
                case "dBandage": return i.dBandage;
                case "dBrick": return i.dBrick;
                case "dCamera": return i.dCamera;
                case "dCD": return i.dCD;
                case "dCement": return i.dCement;
                case "dChair": return i.dChair;
                case "dChips": return i.dChips;
                case "dCloth": return i.dCloth;
                case "dCoffee": return i.dCoffee;
                case "dDualPistols": return i.dDualPistols;
                case "dDynamite": return i.dDynamite;
                case "dFlamethrower": return i.dFlamethrower;
                case "dGas": return i.dGas;
                case "dGrenadeLauncher": return i.dGrenadeLauncher;
                case "dHamburger": return i.dHamburger;
                case "dHammer": return i.dHammer;
                case "dHandgun": return i.dHandgun;
                case "dHeart": return i.dHeart;
                case "dHotDog": return i.dHotDog;
                case "dJuice": return i.dJuice;
                case "dKeycard": return i.dKeycard;
                case "dKeyRed": return i.dKeyRed;
                case "dKeyYellow": return i.dKeyYellow;
                case "dKnife": return i.dKnife;
                case "dLargePistol": return i.dLargePistol;
                case "dLeaf": return i.dLeaf;
                case "dMedikit": return i.dMedikit;
                case "dPhone": return i.dPhone;
                case "dPistol": return i.dPistol;
                case "dRemote": return i.dRemote;
                case "dRifle": return i.dRifle;
                case "dSandwich": return i.dSandwich;
                case "dScrewdriver": return i.dScrewdriver;
                case "dSentryGun": return i.dSentryGun;
                case "dShotgun": return i.dShotgun;
                case "dSniper": return i.dSniper;
                case "dSubMachineGun": return i.dSubMachineGun;
                case "dTea": return i.dTea;
                case "dTeleporter": return i.dTeleporter;
                case "dUraniumNugget": return i.dUraniumNugget;
                case "dVial": return i.dVial;
                case "dWater": return i.dWater;
                case "dWireCutter": return i.dWireCutter;
                case "dWrench": return i.dWrench;
                case "dPotatoes": return i.dPotatoes;
                case "dJetpack": return i.dJetpack;
                case "dPersonalAssistant": return i.dPersonalAssistant;
                case "dLaptop": return i.dLaptop;
                case "dRoyaleWithCheese": return i.dRoyaleWithCheese;
                case "dFunding": return i.dFunding;
                case "dGoldOre": return i.dGoldOre;
                case "dPaper": return i.dPaper;
                case "dChickenLeg": return i.dChickenLeg;
                case "dChickenBreast": return i.dChickenBreast;
                case "dEgg": return i.dEgg;
                case "dChicken": return i.dChicken;
                case "dEnergyDrink": return i.dEnergyDrink;
                case "dBuffet": return i.dBuffet;
                case "dNuggets": return i.dNuggets;
                case "dCleaver": return i.dCleaver;
                case "dPlatinumOre": return i.dPlatinumOre;
                case "dPlatinumIngot": return i.dPlatinumIngot;
                case "dEggBroken": return i.dEggBroken;
                case "dNuggetsMulti": return i.dNuggetsMulti;
                case "dGoldIngot": return i.dGoldIngot;
                case "dGlass": return i.dGlass;
                case "dJewelry": return i.dJewelry;
                case "dMilk": return i.dMilk;
                case "dCheese": return i.dCheese;
                case "dTrophy": return i.dTrophy;

                case "dThumb_Mission": return i.dThumb_Mission;
                case "dThumb_ResearchDisabled": return i.dThumb_ResearchDisabled;
                case "dThumb_Research": return i.dThumb_Research;
                case "dThumb_Disabled": return i.dThumb_Disabled;
                case "dThumb_Objective": return i.dThumb_Objective;
                case "dThumb_Money_Negative": return i.dThumb_Money_Negative;
                case "dThumb_Money_Positive": return i.dThumb_Money_Positive;
                case "dThumb_Warning": return i.dThumb_Warning;
                case "dThumb_Info": return i.dThumb_Info;
                // Unlike most entries above, the icon names map to fields without a letter prefix,
                // e.g. "dWorkerIcon" to workerIcon.
                case "dWorkerIcon": return i.workerIcon;
                case "dResearcherIcon": return i.researcherIcon;
                case "dEngineerIcon": return i.engineerIcon;
                case "dExpertIcon": return i.expertIcon;
            }
        }

        // 'u' is the prefix ImportExternalSprite gives imported files.
        if (name[0] == 'u') {
            // Without a scenario name only the already-loaded sprites are searched; a miss
            // continues to the fallback rather than reading the disk.
            if (scenarioName == null) {
                Sprite loadedSprite;
                if (Scenario_Info.sScenarioSprites.loadedScenarioSprites.TryGetValue(name, out loadedSprite)) {
                    return loadedSprite;
                }
            } else {
                // With a scenario name the PNG is read from scenarioName/name.png on every call,
                // without caching, and the result is returned directly without reaching the
                // fallback.
                return SpriteHolder.GetExternalSprite(scenarioName + "/" + name + ".png");
            }
        }

        // Reached for 'd' names with no case, 'u' names missing from the loaded set when no
        // scenario name is given, and names with any other first character.
        Debug.Log("GetGoodsSprite(" + name + ") returned default!");
        //If we get here, something is wrong, usually invalid names
        return i.gWood;
        
    }
}

/*
 * Keeps a global registry of crafting recipes and player blueprints, converts both to
 * tag-delimited strings and back, and simulates a blueprint running on a recipe's grid. A Recipe
 * describes a grid of typed slots. A Blueprint attaches scripted worker action lists to one
 * recipe. A BlueprintInstance turns those into UnitCrafter workers and advances them tick by tick:
 * it pulls inputs, checks welds, turns craft inputs into outputs and counts throughput. The static
 * recipeList and blueprintList are shared by everything, so Init must run before name lookups,
 * because blueprint parsing resolves its recipe by name through GetRecipe. Speed figures come from
 * running an instance with no building and stub delegates for a fixed number of manual ticks.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using myNameSpace;
using Steamworks;
using static Pathfinding;

public class Crafting {

	/// <summary>
	/// Filled by Init from the scenario text. Every lookup below scans it from the end, so a recipe
	/// appended later shadows an earlier one with the same name or output.
	/// </summary>
	public static List<Recipe> recipeList;
	/// <summary>
	/// Init replaces this with a new list, and LoadBlueprints replaces it wholesale. Name
	/// uniqueness is checked per recipe against this list, not against files on disk.
	/// </summary>
	public static List<Blueprint> blueprintList;

	/// <summary>
	/// Cached by name in Init. Each stays null when the scenario has no recipe of that name, so
	/// readers must test for null.
	/// </summary>
	public static Recipe main_AirshipStorage;
	public static Recipe main_ShipTrading;
	public static Recipe main_UpgradeToken1;
	public static Recipe main_UpgradeToken2;
	public static Recipe main_UpgradeToken3;
	public static Recipe main_UpgradeToken4;
	public static Recipe main_UpgradeToken5;

	/// <summary>
	/// Folder scanned by BlueprintFileNameExists for files with the .bp extension.
	/// </summary>
	public static string SAVE_LOC = Application.dataPath + "/Blueprints/";

	/// <summary>
	/// Each recipe is written with Recipe.Save and wrapped with the list tag; Init reads recipes
	/// back with the same tag, so the two tags must stay identical.
	/// </summary>
	public static string Scenario_SaveRecipes() {
		return MyUtils.Save_List(recipeList, delegate (Recipe recipe) {
			return recipe.Save();
		}, "#RECIPELIST#");
	}

	/// <summary>
	/// Counterpart of LoadBlueprints; both use the same list tag.
	/// </summary>
	public static string SaveBlueprints() {
		return MyUtils.Save_List(blueprintList, delegate (Blueprint blueprint) {
			return blueprint.Save();
		}, "#BLUEPRINTLIST#");
	}

	/// <summary>
	/// Blueprint.Load resolves each recipe by its saved name through GetRecipe, so recipeList must
	/// be loaded first; a name missing from recipeList leaves that blueprint's recipe null.
	/// </summary>
	public static void LoadBlueprints(string save) {
		blueprintList = MyUtils.Load_List(save, Blueprint.Load, "#BLUEPRINTLIST#");
	}

	/// <summary>
	/// Order matters: recipes load first, because the cached main recipes and the tutorial
	/// blueprints below are found by name in recipeList.
	/// </summary>
	public static void Init() {
		Debug.Log("Init Recipes...");
		recipeList = MyUtils.Load_List(Scenario_Info.recipes, Recipe.Load, "#RECIPELIST#");

		// Is "null" if recipe doesnt exist
		main_AirshipStorage = GetRecipe("dAirship");
		main_ShipTrading = GetRecipe("dShip");
		main_UpgradeToken1 = GetRecipe("dToken Green");
		main_UpgradeToken2 = GetRecipe("dToken Blue");
		main_UpgradeToken3 = GetRecipe("dToken Yellow");
		main_UpgradeToken4 = GetRecipe("dToken Red");
		main_UpgradeToken5 = GetRecipe("dToken Black");

		// Any blueprints loaded before Init are discarded here.
		blueprintList = new List<Blueprint>();

		// The tutorial seeds the list with copies of recipe presets. GetDefaultBlueprint_Clone
		// dereferences the recipe and its default blueprint, so every name below must exist and
		// carry a preset, or this throws a NullReferenceException.
		if(Scenario.name =="dTutorial") {
			blueprintList.Add(GetDefaultBlueprint_Clone(GetRecipe("dVegetables")));
			blueprintList.Add(GetDefaultBlueprint_Clone(GetRecipe("dApples")));
			blueprintList.Add(GetDefaultBlueprint_Clone(GetRecipe("dBlueprint Tier 1")));
			blueprintList.Add(GetDefaultBlueprint_Clone(GetRecipe("dBlue Vial")));
			blueprintList.Add(GetDefaultBlueprint_Clone(GetRecipe("dCoal")));
			blueprintList.Add(GetDefaultBlueprint_Clone(GetRecipe("dIron Ingot")));
			blueprintList.Add(GetDefaultBlueprint_Clone(GetRecipe("dIronOre")));
			blueprintList.Add(GetDefaultBlueprint_Clone(GetRecipe("dAirship")));
			blueprintList.Add(GetDefaultBlueprint_Clone(GetRecipe("dShip")));
			blueprintList.Add(GetDefaultBlueprint_Clone(GetRecipe("dToken Green")));
			blueprintList.Add(GetDefaultBlueprint_Clone(GetRecipe("dMicrochip")));
			blueprintList.Add(GetDefaultBlueprint_Clone(GetRecipe("dStone")));
			blueprintList.Add(GetDefaultBlueprint_Clone(GetRecipe("dWaste")));
		}
	}

	/// <summary>
	/// Appending puts the recipe at the end, where the backward searches find it first.
	/// </summary>
	public static void NewRecipe(Recipe recipe) {
		recipeList.Add(recipe);
	}

	/// <summary>
	/// Only the first matching entry is removed. Blueprints that point at this recipe are left in
	/// blueprintList.
	/// </summary>
	public static void RemoveRecipe(Recipe recipe) {
		recipeList.Remove(recipe);
	}

	/// <summary>
	/// The Blueprint_Deleted broadcast happens even when the blueprint was not in the list.
	/// </summary>
	public static void DeleteBlueprint(Blueprint blueprint) {
		blueprintList.Remove(blueprint);
		Event_Speaker.Broadcast(Event_Trigger.Blueprint_Deleted, blueprint);
	}

	/// <summary>
	/// Compares exact file names, with ".bp" appended to the argument, using case-sensitive string
	/// equality: "Farm" matches "Farm.bp" but not "farm.bp". DirectoryInfo.GetFiles throws if
	/// SAVE_LOC does not exist.
	/// </summary>
	private static bool BlueprintFileNameExists(string fileName) {
		DirectoryInfo dinfo = new DirectoryInfo(SAVE_LOC);
		FileInfo[] Files = dinfo.GetFiles("*.bp");
		fileName += ".bp";
		for (int i = 0; i < Files.Length; i++) {
			if(Files[i].Name == fileName) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The name is made unique among blueprints of the same recipe before any add. When overwrite
	/// is true the blueprint is assumed to be listed already, so it is only renamed.
	/// </summary>
	private static void SaveBlueprint(Blueprint blueprint, bool overwrite) {
		blueprint.PickUniqueName();
		if (!overwrite) {
			blueprintList.Add(blueprint);
		}
	}

	/// <summary>
	/// Matches recipes by reference, because Recipe defines no equality operator. The result is a
	/// new list in blueprintList order and is empty when nothing matches.
	/// </summary>
	public static List<Blueprint> GetAllBlueprints(Recipe recipe) {
		List<Blueprint> blueprintListTemp = new List<Blueprint>();
		foreach (Blueprint blueprint in blueprintList) {
			if(blueprint.recipe == recipe) {
				blueprintListTemp.Add(blueprint);
			}
		}
		return blueprintListTemp;
	}

	/// <summary>
	/// Scans backwards, so the most recently added blueprint for the recipe wins; a null recipe is
	/// logged and yields null.
	/// </summary>
	public static Blueprint GetBlueprint(Recipe recipe) {
		if(recipe == null) {
			Debug.Log("Recipe is null!");
			return null;
		}
		for (int i = blueprintList.Count - 1; i >= 0; i--) {
			Blueprint blueprint = blueprintList[i];
			if(blueprint.recipe == recipe) {
				return blueprint;
			}
		}
		return null;
	}

	/// <summary>
	/// Clone round-trips through Save and Load, so the copy's recipe is looked up again by name and
	/// becomes whichever recipe of that name is last in recipeList.
	/// </summary>
	public static Blueprint GetDefaultBlueprint_Clone(Recipe recipe) {
		return recipe.defaultBlueprint.Clone();
	}
	public static Blueprint GetDefaultBlueprint(Recipe recipe) {
		return recipe.defaultBlueprint;
	}
	/// <summary>
	/// Recipes made with the editor constructor start with no preset, so this returns false for
	/// them until one is assigned.
	/// </summary>
	public static bool HasDefaultBlueprint(Recipe recipe) {
		return GetDefaultBlueprint(recipe) != null;
	}

	public static Recipe GetRecipe(GoodsType goodsType) {
		// Backwards search, to take the custom recipe first
		for (int i = recipeList.Count - 1; i >= 0; i--) {
			// Types are compared with ==; null comes back when no recipe outputs or gathers the
			// type, so the GoodsType overloads below need such a recipe to exist.
			Recipe recipe = recipeList[i];
			// Within one recipe, Final_Output slots are tested before Raw_Gather slots, and either
			// match returns that recipe.
			foreach(GoodsType rt in recipe.GetOutputGoods()) {
				if(rt == goodsType) {
					return recipe;
				}
			}
			foreach(GoodsType rt in recipe.GetGatherGoods()) {
				if(rt == goodsType) {
					return recipe;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Exact, case-sensitive name match, newest first. Every miss writes a log line, including the
	/// misses that the editor constructor's uniqueness loop expects.
	/// </summary>
	public static Recipe GetRecipe(string Name) {
		for (int i = recipeList.Count - 1; i >= 0; i--) {
			Recipe recipe = recipeList[i];
			if(recipe.Name == Name) {
				return recipe;
			}
		}
		Debug.Log("Null Recipe Name: " + Name);
		return null;
	}

	/// <summary>
	/// Resolves the recipe by output or gather type, then delegates to the Recipe overload.
	/// </summary>
	public static Goods[] GetRecipeInputs(GoodsType goodsType) {
		return GetRecipeInputs(GetRecipe(goodsType));
	}

	/// <summary>
	/// Passes one entry per Raw_Input slot, duplicates included, to GoodsGroup.AddGoodsMerge and
	/// returns that group's list.
	/// </summary>
	public static Goods[] GetRecipeInputs(Recipe recipe) {
		GoodsGroup goodsGroup = new GoodsGroup();
		goodsGroup.AddGoodsMerge(recipe.GetInputGoods());
		return goodsGroup.GetList();
	}

	public static Goods[] GetRecipeOutputs(GoodsType goodsType) {
		return GetRecipeOutputs(GetRecipe(goodsType));
	}
	
	/// <summary>
	/// Reads Final_CraftOutput slots, not the Final_Output slots that the machine delivers to the
	/// building.
	/// </summary>
	public static Goods[] GetRecipeOutputs(Recipe recipe) {
		GoodsGroup goodsGroup = new GoodsGroup();
		goodsGroup.AddGoodsMerge(recipe.GetCraftOutputGoods());
		return goodsGroup.GetList();
	}
	
	public static Goods[] GetRecipeGatherOutputs(GoodsType goodsType) {
		return GetRecipeGatherOutputs(GetRecipe(goodsType));
	}
	
	/// <summary>
	/// Reads Raw_Gather slots, with duplicates grouped by GetGatherGoods.
	/// </summary>
	public static Goods[] GetRecipeGatherOutputs(Recipe recipe) {
		GoodsGroup goodsGroup = new GoodsGroup();
		goodsGroup.AddGoodsMerge(recipe.GetGatherGoods());
		return goodsGroup.GetList();
	}

	/// <summary>
	/// The resource text is parsed like a saved blueprint, so its recipe is looked up by name and
	/// recipes must already be loaded.
	/// </summary>
	public static Blueprint GetTutorialBlueprintWood() {
		return Blueprint.Load(((TextAsset)Resource_Loader.Load("TutorialBlueprintWood")).text);
	}

	public static Blueprint GetTutorialBlueprintRedVial() {
		return Blueprint.Load(((TextAsset)Resource_Loader.Load("TutorialBlueprintRedVial")).text);
	}

	/// <summary>
	/// Builds a detached instance: no building, fertility 0, tier 0, and no TimeManager
	/// registration. The stubs make inputs always available and let produced goods vanish. Tier 0
	/// multiplies timeTotal by 1.6, and that feeds the per-day window. The stubs are needed because
	/// Time_Tick falls back to building calls whenever a delegate is null.
	/// </summary>
	public static BlueprintSpeed GetBlueprintSpeed(Blueprint blueprint) {
		BlueprintInstance blueprintInstance = new BlueprintInstance(null, blueprint, 0,0,false);
		
		blueprintInstance.CustomHasGoods = delegate (GoodsType goodsType) { return true; };
		blueprintInstance.CustomGrabGoods = delegate (GoodsType goodsType) { };
		blueprintInstance.CustomAddGoods = delegate (GoodsType goodsType) { };
		blueprintInstance.CustomCanAddGoods = delegate (GoodsType goodsType) { return true; };

		// Without this stub, delivering a Final_Output would call TryAddGoods on the null
		// building.
		blueprintInstance.FinalItemBuilt = delegate (GoodsType goodsType) { };

		// ProducesOutput is false only for the recipe named dWaste.
		if(blueprint.recipe.ProducesOutput() == false) {
			blueprintInstance.CustomAllGoodsWelded = delegate () { };
		}
		
		// 600 ticks are two full 300-tick windows. The last tick wraps speedTick to 0 and triggers
		// CalcSpeed with speedTickEstimate already false, so the result comes from a full measured
		// window rather than an extrapolation.
		for (int i = 0; i < 600; i++) {
			blueprintInstance.ManualUpdate();
		}

		// Unregisters the event listener that the constructor added; the speed fields read
		// afterwards are untouched.
		blueprintInstance.DestroySelf(false);
		// Per-type rates per in-game day, rounded to one decimal.
		return blueprintInstance.speedPerDayRounded;
	}
	/// <summary>
	/// Same run as GetBlueprintSpeed but without the dWaste stub. It returns the unrounded per-day
	/// rates summed over all tracked types; for example, rates [1.25, 0.5] give 1.75.
	/// </summary>
	public static float GetBlueprintSpeedNumber(Blueprint blueprint) {
		BlueprintInstance blueprintInstance = new BlueprintInstance(null, blueprint, 0,0,false);
		
		blueprintInstance.CustomHasGoods = delegate (GoodsType goodsType) { return true; };
		blueprintInstance.CustomGrabGoods = delegate (GoodsType goodsType) { };
		blueprintInstance.CustomAddGoods = delegate (GoodsType goodsType) { };
		blueprintInstance.CustomCanAddGoods = delegate (GoodsType goodsType) { return true; };

		blueprintInstance.FinalItemBuilt = delegate (GoodsType goodsType) { };

		for (int i = 0; i < 600; i++) {
			blueprintInstance.ManualUpdate();
		}

		float totalSpeed = 0f;
		blueprintInstance.DestroySelf(false);
		BlueprintSpeed speed = blueprintInstance.speedPerDay;
		for (int i = 0; i < speed.speed.Length; i++) {
			totalSpeed += speed.speed[i];
		}

		return totalSpeed;
	}
	
	/// <summary>
	/// Keeps one decimal: 1.74 becomes RoundToInt(17.4) = 17, then 17 / 10 = 1.7.
	/// </summary>
	public static float GetBlueprintSpeedNumber_Rounded(Blueprint blueprint) {
		float speed = GetBlueprintSpeedNumber(blueprint);
		speed = Mathf.RoundToInt(speed * 10f) / 10f;
		return speed;
	}
	

	/// <summary>
	/// The slot grid is stored twice, as the recipeMap array and the recipeMapPositions list. Save
	/// and every goods getter read only the list, so after editing recipeMap call
	/// RefreshRecipeMapPositions or the change is neither used nor saved.
	/// </summary>
	public class Recipe {

		public Recipe.Type type;
		/// <summary>
		/// The Item lists serve the editor and HasOutputType; the simulation reads only the slot
		/// grid.
		/// </summary>
		public List<Item> input;
		public List<Item> output;
		public string Name;
		public string NameReadable;
		public string spriteName;
		public GoodsType fertilityType;
		public int mapWidth;
		public int mapHeight;
		public MapSlot[,] recipeMap;
		public List<MapSlotPos> recipeMapPositions;
		public TierInfo tierInfo;
		/// <summary>
		/// Seconds of scaled game time per simulation tick, before BlueprintInstance applies
		/// fertility and tier factors. It is saved as integer hundredths.
		/// </summary>
		public float timeTotal;

		public Structs.Cost buildCost;
		public Structs.Cost upgradeCost1;
		public Structs.Cost upgradeCost2;

		/// <summary>
		/// May be null. The parsing constructor binds it directly to this recipe instead of looking
		/// the recipe up by name.
		/// </summary>
		public Blueprint defaultBlueprint;

		/// <summary>
		/// Null when its save field is empty, and written back as an empty field.
		/// </summary>
		public Scenario_Event.SingleSave eventSingleSave;
		public Scenario_Event.Single eventSingle;

		/// <summary>
		/// Splits on the recipe tag into 17 fields, in the order Save writes them. Field 6, the
		/// slot grid, is applied last because recipeMap must first be allocated from the width and
		/// height in fields 4 and 5.
		/// </summary>
		public Recipe(string info) {
			string[] infoSplit = MyUtils.SplitString(info, "#RECIPE#");
			Name = infoSplit[0];
			input = MyUtils.Load_List(infoSplit[1], Recipe.Item.Load, "#RECIPEITEMLIST#");
			output = MyUtils.Load_List(infoSplit[2], Recipe.Item.Load, "#RECIPEITEMLIST#");
			// An empty field means no fertility type.
			fertilityType = infoSplit[3] == string.Empty ? null : GoodsType.Load(infoSplit[3]);
			mapWidth = int.Parse(infoSplit[4]);
			mapHeight = int.Parse(infoSplit[5]);
			tierInfo = Recipe.TierInfo.Load(infoSplit[7]);
			// Stored as hundredths, so "50" becomes 0.5 seconds. Save reverses this with
			// RoundToInt(timeTotal * 100).
			timeTotal = int.Parse(infoSplit[8]) / 100f;
			buildCost = Structs.Cost.Load(infoSplit[9]);
			upgradeCost1 = Structs.Cost.Load(infoSplit[10]);
			upgradeCost2 = Structs.Cost.Load(infoSplit[11]);

			// The preset is bound to this object, because a name lookup could not find a recipe
			// whose constructor has not finished.
			defaultBlueprint = Blueprint.Load_PresetRecipe(infoSplit[12], this);

			spriteName = infoSplit[13];
			type = MyUtils.GetEnumFromString<Type>(infoSplit[14]);
			eventSingleSave = infoSplit[15] == string.Empty ? null : Scenario_Event.SingleSave.Load(infoSplit[15]);
			NameReadable = infoSplit[16];
			
			// Any saved position outside mapWidth by mapHeight makes LoadRecipeMap throw
			// IndexOutOfRangeException.
			recipeMap = new Recipe.MapSlot[mapWidth,mapHeight];
			LoadRecipeMap(infoSplit[6]);
		}

		public Recipe(string NameReadable, string spriteName, Type type, GoodsType fertilityType = null) {
			// Create a better NAME
			Name = "u" + NameReadable.Replace(" ", string.Empty);
			// The internal name is "u", the readable name without spaces, "_" and a long id. While
			// that name is taken, "_2", "_3" and so on are appended: "Iron Plate" gives
			// "uIronPlate_<id>", or "uIronPlate_<id>_2" if that exists.
			Name = Name + "_" + MyUtils.GetIdStringLong();
			string originalName = Name;
			int index = 2;
			while (Crafting.GetRecipe(Name) != null) {
				Name = originalName + "_" + index;
				index++;
			}

			this.NameReadable = NameReadable;
			this.spriteName = spriteName;
			this.type = type;
			input = new List<Item>();
			output = new List<Item>();

			// Crafter recipes get an 8 by 8 grid; Harvester and Main recipes get 6 by 6.
			int mapWidthHeight = 6;
			if(type == Recipe.Type.Crafter) {
				mapWidthHeight = 8;
			}

			mapWidth = mapWidthHeight;
			mapHeight = mapWidthHeight;

			// Default of half a second per tick before instance modifiers.
			timeTotal = 0.5f;
			recipeMap = new Crafting.Recipe.MapSlot[mapWidthHeight,mapWidthHeight];
			// One worker and no tools.
			tierInfo = new TierInfo(1, new UnitCrafter.Tool[] {});

			// All three costs start at zero with no workers and no goods.
			buildCost = new Structs.Cost(0, new Structs.WorkerTypesInt(), new Goods[] {});
			upgradeCost1 = new Structs.Cost(0, new Structs.WorkerTypesInt(), new Goods[] {});
			upgradeCost2 = new Structs.Cost(0, new Structs.WorkerTypesInt(), new Goods[] {});

			defaultBlueprint = null;

			eventSingleSave = null;

			this.fertilityType = fertilityType;
			// A fertility type also becomes an output item with a cap of 10.
			if(fertilityType != null) {
				output.Add(new Item(new Goods(fertilityType, 1), 10));
			}
			// Starts empty, so every grid getter returns an empty list until slots are placed and
			// RefreshRecipeMapPositions runs.
			recipeMapPositions = new List<MapSlotPos>();
		}

		/// <summary>
		/// The field order must match the indices read by the parsing constructor. Optional parts
		/// are written as empty strings, which the constructor turns back into null.
		/// </summary>
		public string Save() {
			string[] infoSplit = {
				Name + string.Empty,
				MyUtils.Save_List(input, new MyUtils.ConvertTo_String<Recipe.Item>(Recipe.Item.Save_Static), "#RECIPEITEMLIST#"),
				MyUtils.Save_List(output, new MyUtils.ConvertTo_String<Recipe.Item>(Recipe.Item.Save_Static), "#RECIPEITEMLIST#"),
				fertilityType == null ? string.Empty : fertilityType.Save(),
				mapWidth + string.Empty,
				mapHeight + string.Empty,
				SaveRecipeMap(),
				tierInfo.Save(),
				Mathf.RoundToInt(timeTotal * 100f) + string.Empty,
				buildCost.Save(),
				upgradeCost1.Save(),
				upgradeCost2.Save(),
				defaultBlueprint == null ? string.Empty : defaultBlueprint.Save(),
				spriteName,
				type + string.Empty,
				eventSingleSave == null ? string.Empty : eventSingleSave.Save(),
				NameReadable
			};
			return string.Join("#RECIPE#", infoSplit);
		}

		/// <summary>
		/// The list, not the array, is saved, so unrefreshed array edits are lost.
		/// </summary>
		private string SaveRecipeMap() {
			return MyUtils.Save_List(recipeMapPositions, new MyUtils.ConvertTo_String<Recipe.MapSlotPos>(Recipe.MapSlotPos.Save_Static), "#RECIPEMAPPOSLIST#");
		}

		/// <summary>
		/// When two saved positions share a cell, the later one wins in recipeMap while the list
		/// keeps both.
		/// </summary>
		private void LoadRecipeMap(string save) {
			recipeMapPositions = MyUtils.Load_List(save, new MyUtils.ConvertTo_T<Recipe.MapSlotPos>(Recipe.MapSlotPos.Load), "#RECIPEMAPPOSLIST#");
			foreach (MapSlotPos pos in recipeMapPositions) {
				recipeMap[pos.pos.x, pos.pos.y] = pos.mapSlot;
			}
		}

		public static Recipe Load(string save) {
			return new Recipe(save);
		}

		/// <summary>
		/// Rebuilds the list column by column, x outer and y inner. The list order sets the order
		/// of goods returned by the getters and the index order of BlueprintSpeed arrays.
		/// </summary>
		public void RefreshRecipeMapPositions() {
			recipeMapPositions = new List<MapSlotPos>();
			for (int x = 0; x < recipeMap.GetLength(0); x++) {
				for (int y = 0; y < recipeMap.GetLength(1); y++) {
					if (recipeMap[x, y] != null) {
						recipeMapPositions.Add(new Recipe.MapSlotPos(recipeMap[x, y], new Pathfinding.Pos(x, y)));
					}
				}
			}
		}

		/// <summary>
		/// One entry per Final_Output slot, duplicates kept, in list order. BlueprintInstance
		/// builds its speed arrays from this, and AddType counts only at the first matching index.
		/// </summary>
		public List<GoodsType> GetOutputGoods() {
			List<GoodsType> list = new List<GoodsType>();
			foreach (Recipe.MapSlotPos pos in recipeMapPositions) {
				if(pos.mapSlot.type == Recipe.MapSlot.T.Final_Output) {
					list.Add(pos.mapSlot.goodsType);
				}
			}
			return list;
		}

		/// <summary>
		/// Same scan, but each type is kept once, at its first occurrence.
		/// </summary>
		public List<GoodsType> GetOutputGoodsUnique() {
			List<GoodsType> list = new List<GoodsType>();
			foreach (Recipe.MapSlotPos pos in recipeMapPositions) {
				if(pos.mapSlot.type == Recipe.MapSlot.T.Final_Output && list.IndexOf(pos.mapSlot.goodsType) == -1) {
					list.Add(pos.mapSlot.goodsType);
				}
			}
			return list;
		}

		/// <summary>
		/// Reads the editor Item list, not the slot grid.
		/// </summary>
		public bool HasOutputType(GoodsType goodsType) {
			foreach (Recipe.Item item in output) {
				if(item.goods.type == goodsType) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// One entry per Raw_Input slot, duplicates kept.
		/// </summary>
		public List<GoodsType> GetInputGoods() {
			List<GoodsType> list = new List<GoodsType>();
			foreach (Recipe.MapSlotPos pos in recipeMapPositions) {
				if(pos.mapSlot.type == Recipe.MapSlot.T.Raw_Input) {
					list.Add(pos.mapSlot.goodsType);
				}
			}
			return list;
		}

		public List<GoodsType> GetInputGoodsUnique() {
			List<GoodsType> list = new List<GoodsType>();
			foreach (Recipe.MapSlotPos pos in recipeMapPositions) {
				if(pos.mapSlot.type == Recipe.MapSlot.T.Raw_Input && list.IndexOf(pos.mapSlot.goodsType) == -1) {
					list.Add(pos.mapSlot.goodsType);
				}
			}
			return list;
		}

		/// <summary>
		/// Each Raw_CraftInput type appears once; BlueprintInstance uses this for dWaste speed
		/// tracking.
		/// </summary>
		public List<GoodsType> GetCraftInputGoods_Single() {
			List<GoodsType> list = new List<GoodsType>();
			foreach (Recipe.MapSlotPos pos in recipeMapPositions) {
				if(pos.mapSlot.type == Recipe.MapSlot.T.Raw_CraftInput) {
					GoodsType goodsType = pos.mapSlot.goodsType;
					if(list.IndexOf(goodsType) == -1) {
						list.Add(goodsType);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Duplicates are inserted at the index of the first occurrence, so equal types end up
		/// adjacent. For example, slots A, B, A give [A], then [A, B], then [A, A, B].
		/// </summary>
		public List<GoodsType> GetCraftInputGoods() {
			List<GoodsType> list = new List<GoodsType>();
			foreach (Recipe.MapSlotPos pos in recipeMapPositions) {
				if(pos.mapSlot.type == Recipe.MapSlot.T.Raw_CraftInput) {
					GoodsType goodsType = pos.mapSlot.goodsType;
					if(list.IndexOf(goodsType) != -1) {
						list.Insert(list.IndexOf(goodsType), goodsType);
					} else {
						list.Add(goodsType);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Same grouping as GetCraftInputGoods, applied to Final_CraftOutput slots.
		/// </summary>
		public List<GoodsType> GetCraftOutputGoods() {
			List<GoodsType> list = new List<GoodsType>();
			foreach (Recipe.MapSlotPos pos in recipeMapPositions) {
				if(pos.mapSlot.type == Recipe.MapSlot.T.Final_CraftOutput) {
					GoodsType goodsType = pos.mapSlot.goodsType;
					if(list.IndexOf(goodsType) != -1) {
						list.Insert(list.IndexOf(goodsType), goodsType);
					} else {
						list.Add(goodsType);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Same grouping, applied to Raw_Gather slots.
		/// </summary>
		public List<GoodsType> GetGatherGoods() {
			List<GoodsType> list = new List<GoodsType>();
			foreach (Recipe.MapSlotPos pos in recipeMapPositions) {
				if(pos.mapSlot.type == Recipe.MapSlot.T.Raw_Gather) {
					GoodsType goodsType = pos.mapSlot.goodsType;
					if(list.IndexOf(goodsType) != -1) {
						list.Insert(list.IndexOf(goodsType), goodsType);
					} else {
						list.Add(goodsType);
					}
				}
			}
			return list;
		}

		public Sprite GetSprite() {
			return SpriteHolder.GetSprite(spriteName);
		}

		public TierInfo GetTierInfo() {
			return tierInfo;
		}

		/// <summary>
		/// Only the recipe named dWaste reports no output, which switches speed tracking and the
		/// GetBlueprintSpeed stub.
		/// </summary>
		public bool ProducesOutput() {
			return Name != "dWaste";
		}

		/// <summary>
		/// Counts Final_CraftOutput slots holding Waste; TryCloneAt multiplies this count by 1.5 to
		/// size the waste a clone produces.
		/// </summary>
		public int GetWasteAmount() {
			int count = 0;
			List<GoodsType> listOut = GetCraftOutputGoods();
			foreach (GoodsType goodsType in listOut) {
				if(goodsType == GoodsType.Waste) {
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Decided by the slot grid, not by the type field: any Raw_Gather slot makes a recipe a
		/// harvester, and harvesters skip the craft check in Time_Tick.
		/// </summary>
		public bool IsHarvester() {
			foreach (MapSlotPos mapSlotPos in recipeMapPositions) {
				if(mapSlotPos.mapSlot.type == MapSlot.T.Raw_Gather) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Exact internal names; any other recipe returns false.
		/// </summary>
		public bool IsResearchGoods() {
			return Name == "dRed Vial" 
				|| Name == "dBlue Vial" 
				|| Name == "dScience Equipment" 
				|| Name == "dPurple Vial" 
				|| Name == "dBrown Vial";
		}
		public bool IsInsideBounds(Pathfinding.Pos pos) {
			return IsInsideBounds(pos.x, pos.y);
		}
		/// <summary>
		/// Bounds of recipeMap as allocated, which matches mapWidth and mapHeight unless these
		/// fields were changed afterwards.
		/// </summary>
		public bool IsInsideBounds(int x, int y) {
			return (x >= 0 && y >= 0 && x < recipeMap.GetLength(0) && y < recipeMap.GetLength(1));
		}

		public List<GoodsType> Editor_GetItemInput() {
			List<GoodsType> list = new List<GoodsType>();
			foreach (Recipe.Item item in input) {
				list.Add(item.goods.type);
			}
			return list;
		}

		public List<GoodsType> Editor_GetItemOutput() {
			List<GoodsType> list = new List<GoodsType>();
			foreach (Recipe.Item item in output) {
				list.Add(item.goods.type);
			}
			return list;
		}

		/// <summary>
		/// New inputs hold one unit with a cap of 10.
		/// </summary>
		public void Editor_AddInput(GoodsType goodsType) {
			input.Add(new Recipe.Item(new Goods(goodsType, 1), 10));
		}

		/// <summary>
		/// Output cap is 5, or 10 for Waste or when the grid already has a gather slot.
		/// </summary>
		public void Editor_AddOutput(GoodsType goodsType) {
			int maxGoods = 5;
			if(goodsType == GoodsType.Waste || IsHarvester()) {
				maxGoods = 10;
			}
			output.Add(new Recipe.Item(new Goods(goodsType, 1), maxGoods));
		}

		/// <summary>
		/// List.Remove drops only the first entry equal to the given value.
		/// </summary>
		public void Editor_RemoveInput(Recipe.Item item) {
			input.Remove(item);
		}

		public void Editor_RemoveOutput(Recipe.Item item) {
			output.Remove(item);
		}

		public enum Type {
			Harvester,
			Crafter,
			Main
		}

		/// <summary>
		/// A value type, so copies are independent; Editor_Remove* match by value, not by
		/// reference.
		/// </summary>
		public struct Item {
			public Goods goods;
			public int maxGoods;

			public Item(Goods goods, int maxGoods) {
				this.goods = goods;
				this.maxGoods = maxGoods;
			}

			/// <summary>
			/// Goods text and cap joined by the item tag; Load splits the same two fields.
			/// </summary>
			public string Save() {
				string[] infoSplit = {
					goods.Save() + string.Empty,
					maxGoods + string.Empty,
				};
				return string.Join("#RECIPEITEM#", infoSplit);
			}

			public static string Save_Static(Recipe.Item item) {
				return item.Save();
			}

			public static Recipe.Item Load(string save) {
				string[] infoSplit = MyUtils.SplitString(save, "#RECIPEITEM#");
				return new Item(Goods.Load(infoSplit[0]), int.Parse(infoSplit[1]));
			}
		}

		/// <summary>
		/// Worker count and tool list, with tools stored by enum name.
		/// </summary>
		public struct TierInfo {
			public int workers;
			public UnitCrafter.Tool[] tools;

			public TierInfo(int workers, UnitCrafter.Tool[] tools) {
				this.workers = workers;
				this.tools = tools;
			}

			public string Save() {
				string[] infoSplit = {
					workers + string.Empty,
					MyUtils.Save_Array(tools, (UnitCrafter.Tool tool) => (tool + string.Empty), "#UNITCRAFTERTOOLARR#"),
				};
				return string.Join("#RECIPETIERINFO#", infoSplit);
			}

			public static TierInfo Load(string save) {
				string[] infoSplit = MyUtils.SplitString(save, "#RECIPETIERINFO#");
				int workers = int.Parse(infoSplit[0]);
				// Each tool name is parsed back into the enum.
				UnitCrafter.Tool[] tools = MyUtils.Load_Array(infoSplit[1], (string str) => (MyUtils.GetEnumFromString<UnitCrafter.Tool>(str)), "#UNITCRAFTERTOOLARR#");
				return new TierInfo(workers, tools);
			}
		}

		/// <summary>
		/// Pairs a slot with its grid cell; this is the form in which the grid is saved and
		/// scanned.
		/// </summary>
		public struct MapSlotPos {
			public Recipe.MapSlot mapSlot;
			public Pathfinding.Pos pos;
			public MapSlotPos(Recipe.MapSlot mapSlot, Pathfinding.Pos pos) {
				this.mapSlot = mapSlot;
				this.pos = pos;
			}

			public string Save() {
				string[] infoSplit = {
					mapSlot.Save() + string.Empty,
					pos.Save() + string.Empty,
				};
				return string.Join("#MAPSLOTPOS#", infoSplit);
			}

			public static string Save_Static(Recipe.MapSlotPos single) {
				return single.Save();
			}

			public static Recipe.MapSlotPos Load(string save) {
				string[] infoSplit = MyUtils.SplitString(save, "#MAPSLOTPOS#");
				Recipe.MapSlot mapSlot = Recipe.MapSlot.Load(infoSplit[0]);
				Pathfinding.Pos pos = Pathfinding.Pos.Load(infoSplit[1]);
				return new Recipe.MapSlotPos(mapSlot, pos);
			}
		}
		/// <summary>
		/// A class, so the list and recipeMap hold the same slot objects after loading or
		/// refreshing.
		/// </summary>
		public class MapSlot {
			
			public T type;
			public GoodsType goodsType;

			/// <summary>
			/// goodsType may be null; it is saved as an empty field and loaded back as null.
			/// </summary>
			public MapSlot(T type, GoodsType goodsType = null) {
				this.type = type;
				this.goodsType = goodsType;
			}
			
			public string Save() {
				string[] infoSplit = {
					type + string.Empty,
					goodsType == null ? string.Empty : goodsType.Save(),
				};
				return string.Join("#MAPSLOT#", infoSplit);
			}

			public static string Save_Static(Recipe.MapSlot single) {
				return single.Save();
			}

			public static Recipe.MapSlot Load(string save) {
				string[] infoSplit = MyUtils.SplitString(save, "#MAPSLOT#");
				Recipe.MapSlot.T type = MyUtils.GetEnumFromString<T>(infoSplit[0]);
				GoodsType goodsType = infoSplit[1] == string.Empty ? null : GoodsType.Load(infoSplit[1]);
				return new Recipe.MapSlot(type, goodsType);
			}

			/// <summary>
			/// Raw_Gather cells are filled by workers gathering in place, Raw_Input cells are
			/// refilled from the building each tick, Raw_CraftInput cells must all be filled and
			/// welded, Final_CraftOutput cells receive the crafted result, Final_Output cells are
			/// delivered away, and Alpha cells permit cloning and shredding.
			/// </summary>
			public enum T { Raw_Gather, Raw_Input, Raw_CraftInput, Final_CraftOutput, Final_Output, Alpha }
		}
	}

	/// <summary>
	/// Saved as recipe name, worker list and display name, joined by the blueprint tag.
	/// </summary>
	public class Blueprint {
		/// <summary>
		/// Only the field initializer sets this, so Load and Clone leave it empty.
		/// </summary>
		public string fileName = string.Empty;
		public string Name;
		/// <summary>
		/// List order becomes each worker's color index. GetColorCodeFromIndex has four entries, so
		/// at most four workers can be instanced.
		/// </summary>
		public List<UnitCrafterBlueprint> workers;
		public Recipe recipe;

		/// <summary>
		/// An empty name falls back to the recipe's readable name.
		/// </summary>
		public Blueprint(Recipe recipe, string Name = "") {
			this.recipe = recipe;
			if(Name == string.Empty) {
				Name = recipe.NameReadable;
			}
			this.Name = Name;
			this.workers = new List<UnitCrafterBlueprint>();
		}
		/// <summary>
		/// Field 0 is a recipe name resolved through GetRecipe; an unknown name leaves recipe null.
		/// </summary>
		public Blueprint(string save) {
			string[] infoSplit = save.Split(new string[] {"#BP#"}, System.StringSplitOptions.None);
			recipe = Crafting.GetRecipe(infoSplit[0]);
			workers = MyUtils.Load_List(infoSplit[1], UnitCrafterBlueprint.Load, "#UCBARR#");
			Name = infoSplit[2];
		}
		/// <summary>
		/// Ignores the saved recipe name and uses the given recipe.
		/// </summary>
		public Blueprint(string save, Recipe recipe) {
			string[] infoSplit = save.Split(new string[] {"#BP#"}, System.StringSplitOptions.None);
			this.recipe = recipe;
			workers = MyUtils.Load_List(infoSplit[1], UnitCrafterBlueprint.Load, "#UCBARR#");
			Name = infoSplit[2];
		}

		/// <summary>
		/// Follow-up actions show "-"; unlisted values fall through to "Idle".
		/// </summary>
		public static string ActionToString(Action action) {
			switch(action) {	
			default:
			case Action.Idle:		return "Idle";
			case Action.Move_L:		return "Move Left";
			case Action.Move_R:		return "Move Right";
			case Action.Move_U:		return "Move Up";
			case Action.Move_D:		return "Move Down";

			case Action.Grab:		return "Grab";
			case Action.Drop:		return "Drop";
			case Action.Gather:		return "Gather";
			case Action.Weld:		return "Weld";
			case Action.Weld_L:		return "Weld Left";
			case Action.Weld_R:		return "Weld Right";
			case Action.Weld_U:		return "Weld Up";
			case Action.Weld_D:		return "Weld Down";
					
			case Action.Launcher_L:	return "Launch Left";
			case Action.Launcher_R:	return "Launch Right";
			case Action.Launcher_U:	return "Launch Up";
			case Action.Launcher_D:	return "Launch Down";
			
			case Action.Laser_L:	return "Laser Left";
			case Action.Laser_R:	return "Laser Right";
			case Action.Laser_U:	return "Laser Up";
			case Action.Laser_D:	return "Laser Down";
			case Action.Jetpack_L:	return "Jetpack Left";
			case Action.Jetpack_R:	return "Jetpack Right";
			case Action.Jetpack_U:	return "Jetpack Up";
			case Action.Jetpack_D:	return "Jetpack Down";

			case Action.Clone:		return "Clone";
			case Action.Shredder:	return "Shredded";
			case Action.Wait:		return "Wait";

			case Action.Weld_L_2:
			case Action.Weld_R_2:
			case Action.Weld_U_2:
			case Action.Weld_D_2:
			case Action.Gather_2:
			case Action.Laser_L_2:
			case Action.Laser_R_2:
			case Action.Laser_U_2:
			case Action.Laser_D_2:
			case Action.Laser_L_3:
			case Action.Laser_R_3:
			case Action.Laser_U_3:
			case Action.Laser_D_3:
				return "-";
			}
		}

		/// <summary>
		/// Reads two-character codes and expands multi-tick actions: Gather adds Gather_2,
		/// Weld_L/R/U/D add their _2, and each Laser adds _2 and _3. For example, "MLWR" gives
		/// Move_L, Weld_R, Weld_R_2. Plain "WE" is not expanded, unknown codes become Idle, and an
		/// odd-length string makes Substring throw.
		/// </summary>
		public static List<Action> ParseActionList(string parseString) {
			List<Action> actionList = new List<Action>();
			for (int i = 0; i < parseString.Length; i += 2) {
				actionList.Add(ParseAction(parseString.Substring(i, 2)));
				switch(ParseAction(parseString.Substring(i, 2))) {
				case Action.Gather:		actionList.Add(Action.Gather_2); break;
				case Action.Weld_L:		actionList.Add(Action.Weld_L_2); break;
				case Action.Weld_R:		actionList.Add(Action.Weld_R_2); break;
				case Action.Weld_U:		actionList.Add(Action.Weld_U_2); break;
				case Action.Weld_D:		actionList.Add(Action.Weld_D_2); break;
				case Action.Laser_L:
					actionList.Add(Action.Laser_L_2);
					actionList.Add(Action.Laser_L_3);
					break;
				case Action.Laser_R:
					actionList.Add(Action.Laser_R_2);
					actionList.Add(Action.Laser_R_3);
					break;
				case Action.Laser_U:
					actionList.Add(Action.Laser_U_2);
					actionList.Add(Action.Laser_U_3);
					break;
				case Action.Laser_D:
					actionList.Add(Action.Laser_D_2);
					actionList.Add(Action.Laser_D_3);
					break;
				}
			}
			return actionList;
		}

		/// <summary>
		/// Any unrecognized pair, including the empty string, maps to Idle.
		/// </summary>
		public static Action ParseAction(string parse) {
			switch(parse) {
			default:	return Action.Idle;

			case "ML":	return Action.Move_L;
			case "MR":	return Action.Move_R;
			case "MU":	return Action.Move_U;
			case "MD":	return Action.Move_D;
					
			case "_G":	return Action.Grab;
			case "_D":	return Action.Drop;
			case "WE":	return Action.Weld;
			case "WL":	return Action.Weld_L;
			case "WR":	return Action.Weld_R;
			case "WU":	return Action.Weld_U;
			case "WD":	return Action.Weld_D;
			case "GA":	return Action.Gather;
				
			case "CL":	return Action.Clone;
			case "SH":	return Action.Shredder;
			case "WT":	return Action.Wait;
					
			case "LL":	return Action.Launcher_L;
			case "LR":	return Action.Launcher_R;
			case "LU":	return Action.Launcher_U;
			case "LD":	return Action.Launcher_D;
				
			case "AL":	return Action.Laser_L;
			case "AR":	return Action.Laser_R;
			case "AU":	return Action.Laser_U;
			case "AD":	return Action.Laser_D;
			case "JL":	return Action.Jetpack_L;
			case "JR":	return Action.Jetpack_R;
			case "JU":	return Action.Jetpack_U;
			case "JD":	return Action.Jetpack_D;
			}
		}

		/// <summary>
		/// Follow-up actions fall to the default and write nothing, so a saved list holds only
		/// primary codes, and ParseActionList regenerates the follow-ups on load.
		/// </summary>
		public static string ParseAction(Action parse) {
			switch(parse) {
			default:
			case Action.Idle:		return string.Empty;

			case Action.Move_L:		return "ML";
			case Action.Move_R:		return "MR";
			case Action.Move_U:		return "MU";
			case Action.Move_D:		return "MD";
			
			case Action.Grab:		return "_G";
			case Action.Drop:		return "_D";
			case Action.Weld:		return "WE";
			case Action.Weld_L:		return "WL";
			case Action.Weld_R:		return "WR";
			case Action.Weld_U:		return "WU";
			case Action.Weld_D:		return "WD";
			case Action.Gather:		return "GA";
			
			case Action.Clone:		return "CL";
			case Action.Shredder:	return "SH";
			case Action.Wait:		return "WT";
		
			case Action.Launcher_L:	return "LL";
			case Action.Launcher_R:	return "LR";
			case Action.Launcher_U:	return "LU";
			case Action.Launcher_D: return "LD";
		
			case Action.Laser_L:	return "AL";
			case Action.Laser_R:	return "AR";
			case Action.Laser_U:	return "AU";
			case Action.Laser_D:	return "AD";
			case Action.Jetpack_L:	return "JL";
			case Action.Jetpack_R:	return "JR";
			case Action.Jetpack_U:	return "JU";
			case Action.Jetpack_D:	return "JD";
			}
		}

		/// <summary>
		/// Appends " 2", " 3" and so on to the original name until no other blueprint of the same
		/// recipe shares it. For example, with "Farm" and "Farm 2" already listed, "Farm" becomes
		/// "Farm 3".
		/// </summary>
		public void PickUniqueName() {
			string originalName = Name;
			int index = 2;
			while (BlueprintNameExists(recipe, this)) {
				Name = originalName + " " + index;
				index++;
			}
		}
		/// <summary>
		/// Skips the given blueprint by reference, so renaming an already listed blueprint does not
		/// collide with itself.
		/// </summary>
		public static bool BlueprintNameExists(Recipe recipe, Blueprint ignoreThis) {
			List<Blueprint> blueprintAllList = Crafting.GetAllBlueprints(recipe);
			foreach (Blueprint blue in blueprintAllList) {
				if(blue == ignoreThis) {
					continue;
				}
				if(blue.Name == ignoreThis.Name) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The action string goes through ParseActionList, so follow-ups are added automatically.
		/// </summary>
		public void AddUnitCrafter(int x, int y, string actionsString, UnitCrafter.Tool tool) {
			AddUnitCrafter(new Pathfinding.Pos(x, y), ParseActionList(actionsString), tool);
		}

		public void AddUnitCrafter(Pathfinding.Pos startPos, List<Action> actions, UnitCrafter.Tool tool) {
			AddUnitCrafter(new UnitCrafterBlueprint(startPos, actions, tool));
		}

		public void AddUnitCrafter(UnitCrafterBlueprint unitCrafterBlueprint) {
			workers.Add(unitCrafterBlueprint);
		}

		public Recipe GetRecipe() {
			return recipe;
		}

		public void ClearUnitCrafters() {
			workers.Clear();
		}

		/// <summary>
		/// A deep copy made through the string form: workers and actions are new, the recipe is
		/// found again by name, and fileName is empty.
		/// </summary>
		public Blueprint Clone() {
			return Load(Save());
		}

		/// <summary>
		/// The copy is renamed to be unique, appended to blueprintList, and announced with
		/// Blueprint_Created.
		/// </summary>
		public static void Duplicate(Blueprint blueprint) {
			blueprint.Clone().Save_File();
		}

		/// <summary>
		/// A struct holding a list reference, so copies share one actions list.
		/// </summary>
		public struct UnitCrafterBlueprint {
			public Pathfinding.Pos startPos;
			public List<Action> actions;
			public UnitCrafter.Tool tool;
			
			public UnitCrafterBlueprint(Pathfinding.Pos startPos, List<Action> actions, UnitCrafter.Tool tool = UnitCrafter.Tool.None) {
				this.startPos = startPos;
				this.actions = actions;
				this.tool = tool;
			}
			/// <summary>
			/// The fields are start position, packed action codes and tool name.
			/// </summary>
			public UnitCrafterBlueprint(string save) {
				string[] infoSplit = save.Split(new string[] {"#UCB#"}, System.StringSplitOptions.None);
				startPos = Pathfinding.Pos.Load(infoSplit[0]);
				actions = ParseActionList(infoSplit[1]);
				tool = MyUtils.GetEnumFromString<UnitCrafter.Tool>(infoSplit[2]);
			}

			/// <summary>
			/// Actions are written with an empty separator, so codes sit back to back, as
			/// ParseActionList reads them two characters at a time.
			/// </summary>
			public string Save() {
				string[] infoSplit = {
					startPos.Save(),
					MyUtils.Save_List(actions, (Action act) => ParseAction(act), string.Empty),
					tool + string.Empty,
				};
				return string.Join("#UCB#", infoSplit);
			}

			public static string Save_Static(UnitCrafterBlueprint unitCrafterBlueprint) {
				return unitCrafterBlueprint.Save();
			}

			/// <summary>
			/// An empty entry logs and becomes a tool-less worker at (0,0) with no actions, which
			/// UnitCrafter.Time_Tick skips.
			/// </summary>
			public static UnitCrafterBlueprint Load(string save) {
				if(save == string.Empty) {
					Debug.Log("ERROR: Tried to load empty UnitCrafterBlueprint");
					return new UnitCrafterBlueprint(new Pos(0,0), new List<Action>(), UnitCrafter.Tool.None);
				}
				return new UnitCrafterBlueprint(save);
			}
		}

		/// <summary>
		/// recipe must be non-null here, since its name is the first field.
		/// </summary>
		public string Save() {
			string[] infoSplit = {
				recipe.Name + string.Empty,
				MyUtils.Save_List(workers, new MyUtils.ConvertTo_String<UnitCrafterBlueprint>(UnitCrafterBlueprint.Save_Static), "#UCBARR#"),
				Name
			};
			return string.Join("#BP#", infoSplit);
		}

		/// <summary>
		/// An empty string yields null rather than a blueprint.
		/// </summary>
		public static Blueprint Load(string save) {
			if(save == string.Empty) {
				return null;
			}
			return new Blueprint(save);
		}

		/// <summary>
		/// An empty preset field gives a recipe with no default blueprint.
		/// </summary>
		public static Blueprint Load_PresetRecipe(string save, Recipe recipe) {
			if(save == string.Empty) {
				return null;
			}
			return new Blueprint(save, recipe);
		}

		/// <summary>
		/// Both methods broadcast Blueprint_Created. Save_File also appends to the list, while
		/// Update_File only re-checks the name.
		/// </summary>
		public void Save_File() {
			Crafting.SaveBlueprint(this, false);
			Event_Speaker.Broadcast(Event_Trigger.Blueprint_Created, this);
		}
		public void Update_File() {
			Crafting.SaveBlueprint(this, true);
			Event_Speaker.Broadcast(Event_Trigger.Blueprint_Created, this);
		}
		/// <summary>
		/// The _2 and _3 members are follow-up steps that ParseActionList inserts; they have no
		/// codes of their own.
		/// </summary>
		public enum Action {
			Idle,
			Move_L,
			Move_R,
			Move_U,
			Move_D,
			
			Grab,
			Drop,
			Weld,
			Weld_L,
			Weld_R,
			Weld_U,
			Weld_D,
			Weld_L_2,
			Weld_R_2,
			Weld_U_2,
			Weld_D_2,
			Gather,
			Gather_2,
			Launcher_L,
			Launcher_R,
			Launcher_U,
			Launcher_D,
			Laser_L,
			Laser_R,
			Laser_U,
			Laser_D,
			Laser_L_2,
			Laser_R_2,
			Laser_U_2,
			Laser_D_2,
			Laser_L_3,
			Laser_R_3,
			Laser_U_3,
			Laser_D_3,
			Jetpack_L,
			Jetpack_R,
			Jetpack_U,
			Jetpack_D,
			Clone,
			Shredder,
			Wait,
		}
	}

	/// <summary>
	/// goodsType and speed are parallel arrays, where index i holds the rate for goodsType[i].
	/// </summary>
	public class BlueprintSpeed {
		public GoodsType[] goodsType;
		public float[] speed;
		/// <summary>
		/// The type list is copied, and all speeds start at zero.
		/// </summary>
		public BlueprintSpeed(List<GoodsType> goodsTypeList) {
			this.goodsType = new GoodsType[goodsTypeList.Count];
			for (int i = 0; i < goodsTypeList.Count; i++) {
				this.goodsType[i] = goodsTypeList[i];
			}
			this.speed = new float[goodsTypeList.Count];
		}

		public BlueprintSpeed(GoodsType[] goodsType, float[] speed) {
			this.goodsType = goodsType;
			this.speed = speed;
		}

		/// <summary>
		/// Scales each value and rounds it to a whole number; for example, 4 outputs scaled by 6
		/// give 24.
		/// </summary>
		public void EstimateSpeed(float modifier) {
			for (int i = 0; i < speed.Length; i++) {
				speed[i] = Mathf.RoundToInt(speed[i] * modifier);
			}
		}
		/// <summary>
		/// Scales without rounding.
		/// </summary>
		public void CalculateSpeedPerDay(float modifier) {
			for (int i = 0; i < speed.Length; i++) {
				speed[i] = speed[i] * modifier;
			}
		}

		/// <summary>
		/// Rounds to one decimal, for example 2.46 to 2.5.
		/// </summary>
		public void Round() {
			for (int i = 0; i < speed.Length; i++) {
				speed[i] = (Mathf.Round(speed[i] * 10f)) / 10f;
			}
		}


		/// <summary>
		/// Counts at the first matching index only; types not in the array are ignored.
		/// </summary>
		public void AddType(GoodsType type) {
			for (int i = 0; i < goodsType.Length; i++) {
				if(goodsType[i] == type) {
					speed[i]++;
					break;
				}
			}
		}
		public void SetSpeedZero() {
			for (int i = 0; i < speed.Length; i++) {
				speed[i] = 0f;
			}
		}

		public override string ToString() {
			string str = string.Empty;
			for (int i = 0; i < goodsType.Length; i++) {
				str += goodsType[i] + ": " + speed[i] + "; ";
			}
			return str;
		}

		/// <summary>
		/// Both arrays are copied, so changing the clone's speeds leaves the original unchanged.
		/// </summary>
		public BlueprintSpeed Clone() {
			return new BlueprintSpeed((GoodsType[])goodsType.Clone(), (float[])speed.Clone());
		}
	}

	/// <summary>
	/// Lifecycle: the constructor registers an event listener and, optionally, Update with
	/// TimeManager. Ticks come from Update or ManualUpdate, and DestroySelf unregisters both.
	/// </summary>
	public class BlueprintInstance {
		// Instance created by a Building with a Blueprint as a template
		private Blueprint blueprint;
		public List<UnitCrafter> workers;
		/// <summary>
		/// Goods currently on each cell, or null when the cell is empty; this is separate from the
		/// recipe's slot definitions.
		/// </summary>
		public GoodsType[,] map;
		private Recipe recipe;
		/// <summary>
		/// Ordered pairs of welded cells, cleared when a craft completes.
		/// </summary>
		public List<Weld> welds;

		/// <summary>
		/// Accumulates scaled frame time; each whole timeTotal consumed runs one tick.
		/// </summary>
		private float time;
		/// <summary>
		/// Seconds per tick after the fertility and tier factors.
		/// </summary>
		private float timeTotal;
		private float timeScale = 1f;

		private Building building;

		private bool paused;
		/// <summary>
		/// Counts consecutive ticks on which all craft inputs are present, welded and facing empty
		/// craft outputs; the craft fires when it reaches 2.
		/// </summary>
		private int allGoodsWeldedCounter;

		/// <summary>
		/// True until speedTick first wraps, so early rates are extrapolated from a partial window.
		/// </summary>
		private bool speedTickEstimate;
		private int speedTick;
		private int speedTickMax;
		/// <summary>
		/// Ring buffer with one slot per tick over the last speedTickMax ticks, holding the goods
		/// type produced on that tick.
		/// </summary>
		private GoodsType[] speedOutputs;
		public BlueprintSpeed speed;
		public BlueprintSpeed speedPerDay;
		public BlueprintSpeed speedPerDayRounded;

		/// <summary>
		/// Only the constructor reads it, to scale timeTotal.
		/// </summary>
		private int fertility;

		public MyUtils.DelVoid Time_Tick_Late;
		public delegate bool DelBoolGoodsType(GoodsType goodsType);
		public delegate void DelVoidGoodsType(GoodsType goodsType);
		public DelVoidGoodsType FinalItemBuilt;

		/// <summary>
		/// When set, these delegates replace the building calls, which lets an instance run without
		/// a building.
		/// </summary>
		public MyUtils.DelVoid CustomAllGoodsWelded;
		public DelBoolGoodsType CustomHasGoods;
		public DelBoolGoodsType CustomCanAddGoods;
		public DelVoidGoodsType CustomGrabGoods;
		public DelVoidGoodsType CustomAddGoods;
		public DelVoidGoodsType FinalCraftOutputSpawnedTriggerFunc;

		public delegate bool DelBool();
		/// <summary>
		/// Without this function, IsLastCrafter returns false.
		/// </summary>
		public DelBool IsLastCrafterFunc;

		/// <summary>
		/// Goods pulled into Raw_Input cells from stock; DestroySelf(true) hands them back.
		/// </summary>
		private List<GoodsType> reAddGoodsList;
		/// <summary>
		/// One entry per Raw_CraftInput slot, duplicates kept; used to remove consumed goods from
		/// the refund list.
		/// </summary>
		private List<GoodsType> recipeCraftInputGoods;

		/// <summary>
		/// Stored here and also pushed to each worker, which counts down its own copy.
		/// </summary>
		private int cycleMax;
		private bool isHarvester;

		private int tier;

		public bool useUnscaledDeltaTime;
		private bool isDestroyed;
		/// <summary>
		/// Clones since the last completed craft, capped at 2 by TryCloneAt.
		/// </summary>
		private int cloneCounter;

		/// <summary>
		/// Worker list position becomes each UnitCrafter's index and color.
		/// </summary>
		public BlueprintInstance(Building building, Blueprint blueprint, int fertility, int tier, bool addUpdateFunc = true) {
			this.building = building;
			this.blueprint = blueprint;
			this.fertility = fertility;
			this.tier = tier;
			this.workers = new List<UnitCrafter>();
			this.cloneCounter = 0;
			int index = 0;
			foreach (var unitCrafterBlueprint in blueprint.workers) {
				workers.Add(new UnitCrafter(this, unitCrafterBlueprint, index));
				index++;
			}
			recipe = blueprint.GetRecipe();
			isHarvester = recipe.IsHarvester();
			map = new GoodsType[recipe.mapWidth,recipe.mapHeight];
			welds = new List<Weld>();
			reAddGoodsList = new List<GoodsType>();

			recipeCraftInputGoods = recipe.GetCraftInputGoods();

			speedTickEstimate = true;
			speedTickMax = 300;
			speedOutputs = new GoodsType[speedTickMax];
			speedTick = 0;
			// Tracks Final_Output types. For dWaste it instead tracks distinct Raw_CraftInput
			// types, which is what Time_Tick records when a craft has no output slot.
			speed = new BlueprintSpeed(recipe.GetOutputGoods());
			if(!recipe.ProducesOutput()) {
				speed = new BlueprintSpeed(recipe.GetCraftInputGoods_Single());
			}
			// Starts as all zeros; speedPerDay stays null until the first CalcSpeed, 50 ticks
			// later.
			speedPerDayRounded = speed.Clone();
			Event_Speaker.Add_Listener(Event_Callback, "BlueprintInstance");

			time = 0f;
			// A random start in [-1, 0) delays the first tick by up to one extra scaled second.
			time = UnityEngine.Random.Range(-1f, 0f);

			timeTotal = recipe.timeTotal;
			//fertility affects the time
			switch (fertility) {
			// Fertility 1 slows ticks by 1.2 and 3 speeds them by 0.8; any other value leaves them
			// unchanged.
			case 1: timeTotal *= 1.2f; break;
			default:
			case 0:
			case 2: timeTotal *= 1f; break;
			case 3: timeTotal *= 0.8f; break;
			}
			//tier affects the time
			switch (tier) {
			// Tier factor: 0 gives 1.6, 1 gives 1.2, 2 gives 0.7, 3 gives 0.5, and other tiers
			// change nothing. For example, 0.5 s with fertility 1 and tier 0 gives 0.5 × 1.2 × 1.6
			// = 0.96 s.
			case 0: timeTotal *= 1.6f; break;
			case 1: timeTotal *= 1.2f; break;
			case 2: timeTotal *= 0.7f; break;
			case 3: timeTotal *= 0.5f; break;
			}
			// Without registration the instance only advances through ManualUpdate.
			if(addUpdateFunc) {
				TimeManager.updateFunc += Update;
			}
		}

		/// <summary>
		/// Affects Update only; ManualUpdate ignores time.
		/// </summary>
		public void SetTimeScale(float timeScale) {
			this.timeScale = timeScale;
		}

		/// <summary>
		/// Replaces the value that the constructor derived from fertility and tier.
		/// </summary>
		public void SetTimeTotal(float timeTotal) {
			this.timeTotal = timeTotal;
		}

		/// <summary>
		/// Each worker stops after cycleMax full passes through its actions; 0 keeps workers
		/// running indefinitely.
		/// </summary>
		public void SetLimited(int cycleMax) {
			this.cycleMax = cycleMax;
			foreach (UnitCrafter unit in workers) {
				unit.SetLimited(cycleMax);
			}
		}

		/// <summary>
		/// Runs exactly one tick, regardless of elapsed time, pause or destruction.
		/// </summary>
		public void ManualUpdate() {
			Speed_Tick();
			Time_Tick();
			if (Time_Tick_Late != null) {
				Time_Tick_Late();
			}
		}

		/// <summary>
		/// Catches up with as many ticks as elapsed time allows. For example, with timeTotal 0.2
		/// and a 0.5 s frame there are two ticks and 0.1 s is carried over. timeTotal must be
		/// positive, or the loop cannot end.
		/// </summary>
		private void Update() {
			if(paused) {
				return;
			}
			if(isDestroyed) {
				return;
			}
			if(useUnscaledDeltaTime) {
				time += Time.unscaledDeltaTime * timeScale;	
			} else {
				time += Time.deltaTime * timeScale;	
			}
			while (time > timeTotal) {
				time -= timeTotal;
				Speed_Tick();
				Time_Tick();
				if (Time_Tick_Late != null) {
					Time_Tick_Late();
				}
			}
		}

		public void Pause() {
			paused = true;
		}
		public void Unpause() {
			paused = false;
		}

		public Recipe GetRecipe() {
			return recipe;
		}

		/// <summary>
		/// While paused, demolition events are ignored.
		/// </summary>
		public void Event_Callback(Event_Trigger trigger, object obj) {
			if(paused) {
				return;
			}
			switch (trigger) {
			case Event_Trigger.Building_Demolished:
				if(building != null && obj == building) {
					// This Building is getting destroyed
					DestroySelf(false);
				}
				break;
			}
		}

		/// <summary>
		/// Advances the ring index, wrapping at speedTickMax, and clears that slot before this
		/// tick's outputs are recorded. Every 50th index triggers a recalculation.
		/// </summary>
		private void Speed_Tick() {
			speedTick++;
			if (speedTick >= speedTickMax) {
				speedTickEstimate = false;
				speedTick = 0;
			}
			speedOutputs[speedTick] = null;
			if(speedTick % 50 == 0) {
				CalcSpeed();
			}
		}

		/// <summary>
		/// Counts buffered outputs per type. While estimating, it scales by speedTickMax /
		/// speedTick, so 4 outputs after 50 ticks give 4 × 6 = 24. Per-day rates multiply by
		/// Clock.secondsPerDay divided by the window length, which is 300 × timeTotal seconds.
		/// </summary>
		private void CalcSpeed() {
			BlueprintSpeed speedClone = speed.Clone();
			speedClone.SetSpeedZero();
			foreach (GoodsType goodsType in speedOutputs) {
				if(goodsType != null) {
					speedClone.AddType(goodsType);
				}
			}
			speed = speedClone;

			if(speedTickEstimate) {
				speed.EstimateSpeed((float)speedTickMax / (float)speedTick);
			}

			float windowInSeconds = speedTickMax * timeTotal;
			speedPerDay = speed.Clone();
			speedPerDay.CalculateSpeedPerDay(Clock.secondsPerDay / windowInSeconds);
			speedPerDayRounded = speedPerDay.Clone();
			speedPerDayRounded.Round();
		}
		
		/// <summary>
		/// The flag stops Update and the Time_Tick delivery path. Refunding goods is optional.
		/// </summary>
		public void DestroySelf(bool doReAddGoods) {
			isDestroyed = true;
			Event_Speaker.Remove_Listener(Event_Callback, "BlueprintInstance");
			TimeManager.updateFunc -= Update;

			if(doReAddGoods) {
				ReAddGoods();
			}
		}

		public List<GoodsType> GetReAddGoodsList() {
			return reAddGoodsList;
		}

		/// <summary>
		/// For each Raw_CraftInput slot, removes one matching entry, if present, so goods consumed
		/// by a finished craft are not refunded.
		/// </summary>
		public void RemoveReAddFinalGoods() {
			for (int i = 0; i < recipeCraftInputGoods.Count; i++) {
				reAddGoodsList.Remove(recipeCraftInputGoods[i]);
			}
		}

		/// <summary>
		/// Each refund goes through CustomAddGoods when it is set, otherwise to the building, one
		/// unit at a time.
		/// </summary>
		private void ReAddGoods() {
			for (int i = 0; i < reAddGoodsList.Count; i++) {
				if(CustomAddGoods != null) {
					CustomAddGoods(reAddGoodsList[i]);
				} else {
					building.AddGoods(reAddGoodsList[i], 1);
				}
			}
		}

		public bool IsLastCrafter() {
			if(IsLastCrafterFunc != null) {
				return IsLastCrafterFunc();
			}
			return false;
		}

		/// <summary>
		/// The -5 default means "the current tick". If that slot is taken, the call moves back one
		/// tick at a time and wraps from -1 to the last slot. For example, with 10 taken and 9
		/// free, the output is recorded at 9.
		/// </summary>
		private void AddSpeedOutput(GoodsType goodsType, int tick = -5) {
			if(tick == -5) {
				tick = speedTick;
			}
			if(tick >= speedOutputs.Length) {
				tick = 0;
			}
			if(tick == -1) {
				tick = speedOutputs.Length - 1;
			}
			if(speedOutputs[tick] == null) {
				speedOutputs[tick] = goodsType;
			} else {
				//Go back, until blank spot
				AddSpeedOutput(goodsType, tick - 1);
			}
		}

		/// <summary>
		/// Per tick: deliver finished Final_Output goods, refill empty Raw_Input cells, check and
		/// perform a craft, then let workers act. Workers therefore see the machine's changes from
		/// the same tick.
		/// </summary>
		public void Time_Tick() {
			foreach(Recipe.MapSlotPos pos in recipe.recipeMapPositions) {
				if(pos.mapSlot.type == Recipe.MapSlot.T.Final_Output) {
					if(map[pos.pos.x, pos.pos.y] == pos.mapSlot.goodsType) {
						// With FinalItemBuilt set, delivery always succeeds. Through the building,
						// the cell is cleared only if TryAddGoods accepts the item; otherwise the
						// item stays and the cell remains blocked.
						if (FinalItemBuilt != null) {
							FinalItemBuilt(map[pos.pos.x, pos.pos.y]);
							RemoveReAddFinalGoods();
							// The callback may destroy this instance, so processing stops before
							// the map is touched.
							if(isDestroyed) {
								return;
							}
							map[pos.pos.x, pos.pos.y] = null;
							AddSpeedOutput(pos.mapSlot.goodsType);
						} else {
							if (building.TryAddGoods(pos.mapSlot.goodsType, 1)) {
								GameHandler.CraftedGoods(pos.mapSlot.goodsType);
								GameState.GlobalSupply(pos.mapSlot.goodsType);
								Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.GoodsCrafted, 1);
								if (Scenario_Event.ValidTrigger(Scenario_Event.TriggerType.Goods_Crafted)) {
									Scenario_Event.Trigger(Scenario_Event.TriggerType.Goods_Crafted, new Structs.ObjectArr(building, pos.mapSlot.goodsType, 1));
								}
								RemoveReAddFinalGoods();
								map[pos.pos.x, pos.pos.y] = null;
								AddSpeedOutput(pos.mapSlot.goodsType);
							}
						}
					}
				}
			}
			// When CustomHasGoods is set, CustomGrabGoods is called unchecked, so both delegates
			// must be assigned together.
			foreach(Recipe.MapSlotPos pos in recipe.recipeMapPositions) {
				if(pos.mapSlot.type == Recipe.MapSlot.T.Raw_Input && map[pos.pos.x, pos.pos.y] == null) {

					if(CustomHasGoods != null) {
						if(CustomHasGoods(pos.mapSlot.goodsType)) {
							CustomGrabGoods(pos.mapSlot.goodsType);
							reAddGoodsList.Add(pos.mapSlot.goodsType);
							map[pos.pos.x, pos.pos.y] = pos.mapSlot.goodsType;
						}
					} else if(building.HasGoods(pos.mapSlot.goodsType, 1)) {
						GameState.GlobalDemand(pos.mapSlot.goodsType, 1);
						building.GrabGoods(pos.mapSlot.goodsType, 1);
						reAddGoodsList.Add(pos.mapSlot.goodsType);
						map[pos.pos.x, pos.pos.y] = pos.mapSlot.goodsType;
					}
				}
			}
			// Harvesters never craft. Every Raw_CraftInput cell must hold its type, and every pair
			// of such cells that are orthogonally adjacent must be welded. For example, with slots
			// (1,1), (1,2) and (3,3), only the first two need a weld.
			if(!isHarvester) {
				//All Input goods are present?
				bool allInputGoodsPresent = true;
				for (int i = 0; i < recipe.recipeMapPositions.Count; i++) {
					Recipe.MapSlotPos mapSlotPos = recipe.recipeMapPositions[i];
					if(mapSlotPos.mapSlot.type == Recipe.MapSlot.T.Raw_CraftInput) {
						if(map[mapSlotPos.pos.x, mapSlotPos.pos.y] == mapSlotPos.mapSlot.goodsType) {
							//Has it's goodsType, check for welds
							for (int j = i + 1; j < recipe.recipeMapPositions.Count; j++) {
								// Only later list entries are compared, so each pair is checked
								// once.
								Recipe.MapSlotPos subMapSlotPos = recipe.recipeMapPositions[j];
								if(subMapSlotPos.mapSlot.type == Recipe.MapSlot.T.Raw_CraftInput) {
									if(map[subMapSlotPos.pos.x, subMapSlotPos.pos.y] == subMapSlotPos.mapSlot.goodsType) {
										if(Mathf.Abs(mapSlotPos.pos.x - subMapSlotPos.pos.x) + Mathf.Abs(mapSlotPos.pos.y - subMapSlotPos.pos.y) == 1) {
											//is welded?
											if(!IsWelded(mapSlotPos.pos, subMapSlotPos.pos)) {
												allInputGoodsPresent = false;
												break;
											}
										}
									} else {
										allInputGoodsPresent = false;
										break;
									}
								}
							}
						} else {
							allInputGoodsPresent = false;
							break;
						}
					}
				}
				if(allInputGoodsPresent) {
					//If there are no final craft outputs yet, that's a +1
					bool isEmptyGoodsOutput = true;
					foreach (Recipe.MapSlotPos mapSlotPos in recipe.recipeMapPositions) {
						if(mapSlotPos.mapSlot.type == Recipe.MapSlot.T.Final_CraftOutput) {
							if(map[mapSlotPos.pos.x, mapSlotPos.pos.y] != null) {
								isEmptyGoodsOutput = false;
								break;
							}
						}
					}
					// When all outputs are occupied, the counter neither grows nor resets. Any
					// tick that fails the input check resets it at the else branch.
					if(isEmptyGoodsOutput) {
						allGoodsWeldedCounter++;
						if (allGoodsWeldedCounter >= 2) {
							bool anyOutput = false;
							// Clears the craft inputs, fills every Final_CraftOutput cell with its
							// type, then clears all welds and the counter.
							foreach (Recipe.MapSlotPos pos in recipe.recipeMapPositions) {
								if(pos.mapSlot.type == Recipe.MapSlot.T.Raw_CraftInput) {
									map[pos.pos.x, pos.pos.y] = null;
								}
								if(pos.mapSlot.type == Recipe.MapSlot.T.Final_CraftOutput) {
									GoodsType goodsType = pos.mapSlot.goodsType;
									map[pos.pos.x, pos.pos.y] = goodsType;
									anyOutput = true;

									if(FinalCraftOutputSpawnedTriggerFunc != null) {
										FinalCraftOutputSpawnedTriggerFunc(goodsType);
									}
								}
							}
							ResetAllWelds();
							if(CustomAllGoodsWelded != null) {
								CustomAllGoodsWelded();
							}
							// A craft with no output slot counts each consumed input as a speed
							// output and a disposed-waste stat.
							if(!anyOutput) {
								RemoveReAddFinalGoods();
								foreach(Recipe.MapSlotPos pos in recipe.recipeMapPositions) {
									if(pos.mapSlot.type == Recipe.MapSlot.T.Raw_CraftInput) {
										AddSpeedOutput(pos.mapSlot.goodsType);
										Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.WasteDisposed, 1);
									}
								}
							}
							//Clone Machine fix: When the Machine has input, and clones continously non-stop
							//When welded, the pair has a refresh for allGoodsWelded. But when cloned, no refresh happens
							cloneCounter = 0;
						}
					}
				} else {
					allGoodsWeldedCounter = 0;
				}
			}
			// Workers act in list order, so an earlier worker's move or drop is visible to later
			// ones in the same tick.
			foreach (UnitCrafter unit in workers) {
				unit.Time_Tick();
			}
		}

		/// <summary>
		/// True only for an empty cell defined as Raw_Gather.
		/// </summary>
		public bool CanGatherAt(int x, int y, ref string errorMessage) {
			if(map[x, y] == null) {
				foreach (Recipe.MapSlotPos pos in recipe.recipeMapPositions) {
					if(pos.pos.x == x && pos.pos.y == y && pos.mapSlot.type == Recipe.MapSlot.T.Raw_Gather) {
						return true;
					}
				}
				errorMessage = "Nothing to Gather here!";
				return false;
			}
			errorMessage = "Square is occupied!";
			return false;
		}
		
		/// <summary>
		/// Places the slot's own goods type into the empty gather cell.
		/// </summary>
		public bool TryGatherAt(int x, int y) {
			if(map[x, y] == null) {
				foreach (Recipe.MapSlotPos pos in recipe.recipeMapPositions) {
					if(pos.pos.x == x && pos.pos.y == y && pos.mapSlot.type == Recipe.MapSlot.T.Raw_Gather) {
						map[x, y] = pos.mapSlot.goodsType;
						return true;
					}
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// A cell touched by any weld cannot be grabbed.
		/// </summary>
		public bool TryGrabAt(int x, int y, out GoodsType goodsType) {
			if(map[x, y] != null && !IsWelded(x, y)) {
				goodsType = map[x, y];
				map[x, y] = null;
				return true;
			}
			goodsType = null;
			return false;
		}

		/// <summary>
		/// Returns the first slot at the cell, or null when the recipe defines none there.
		/// </summary>
		public Recipe.MapSlot GetMapSlotAt(int x, int y) {
			foreach (Recipe.MapSlotPos pos in recipe.recipeMapPositions) {
				if(pos.pos.x == x && pos.pos.y == y) {
					return pos.mapSlot;
				}
			}
			return null;
		}

		/// <summary>
		/// Cells without a slot accept anything; slotted cells accept only their own type.
		/// </summary>
		public bool IsCorrectDropType(int x, int y, GoodsType goodsType) {
			Recipe.MapSlot mapSlot = GetMapSlotAt(x, y);
			if(mapSlot == null) {
				//Crafter in the Machine, no recipe defined slot
				return true;
			}
			return mapSlot.goodsType == goodsType;
		}

		/// <summary>
		/// No type check happens here; UnitCrafter checks IsCorrectDropType first only for carts.
		/// </summary>
		public bool TryDropAt(int x, int y, GoodsType goodsType) {
			if(map[x, y] == null) {
				map[x, y] = goodsType;
				return true;
			}
			return false;
		}

		private void ResetAllWelds() {
			welds.Clear();
			allGoodsWeldedCounter = 0;
		}

		/// <summary>
		/// Matches a weld stored in either order.
		/// </summary>
		private bool IsWelded(Pathfinding.Pos posA, Pathfinding.Pos posB) {
			foreach (Weld weld in welds) {
				if(((weld.posA == posA && weld.posB == posB) || (weld.posA == posB && weld.posB == posA))) {
					return true;
				}
			}
			return false;
		}

		private bool IsWelded(int x, int y) {
			Pathfinding.Pos pos = new Pathfinding.Pos(x, y);
			foreach (Weld weld in welds) {
				if(weld.posA == pos || weld.posB == pos) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks bounds, a duplicate weld stored in exactly this (A, B) order, and that both cells
		/// are occupied. Error text is set for each failure case.
		/// </summary>
		public bool CanWeldAt(int x, int y, int dirX, int dirY, ref string errorMessage) {
			Pathfinding.Pos posA = new Pathfinding.Pos(x, y);
			Pathfinding.Pos posB = new Pathfinding.Pos(x + dirX, y + dirY);
			if(!IsInsideBounds(posA) || !IsInsideBounds(posB)) {
				if(!IsInsideBounds(posA)) {
					errorMessage = posA.x + "," + posA.y + " out of bounds!";
				} else {
					errorMessage = posB.x + "," + posB.y + " out of bounds!";
				}
				return false;
			}
			foreach (Weld weld in welds) {
				if(weld.posA == posA && weld.posB == posB) {
					errorMessage = "Position already Welded!";
					return false;
				}
			}
			if (map[posA.x, posA.y] != null && map[posB.x, posB.y] != null) {
				return true;
			}
			if(map[posA.x, posA.y] == null) {
				errorMessage = posA.x + "," + posA.y + " is empty!";
			} else {
				errorMessage = posB.x + "," + posB.y + " is empty!";
			}
			return false;
		}

		/// <summary>
		/// Same checks as CanWeldAt without messages; on success it records the weld.
		/// </summary>
		public bool TryWeldAt(int x, int y, int dirX, int dirY) {
			Pathfinding.Pos posA = new Pathfinding.Pos(x, y);
			Pathfinding.Pos posB = new Pathfinding.Pos(x + dirX, y + dirY);
			if(!IsInsideBounds(posA) || !IsInsideBounds(posB)) {
				return false;
			}
			foreach (Weld weld in welds) {
				if(weld.posA == posA && weld.posB == posB) {
					return false;
				}
			}
			if (map[posA.x, posA.y] != null && map[posB.x, posB.y] != null) {
				welds.Add(new Weld(posA, posB));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Welds whenever B is a Raw_CraftInput slot, even if either cell is empty; an identical
		/// existing weld also counts as success.
		/// </summary>
		public bool ForceWeldAt(int x, int y, int dirX, int dirY) {
			Pathfinding.Pos posA = new Pathfinding.Pos(x, y);
			Pathfinding.Pos posB = new Pathfinding.Pos(x + dirX, y + dirY);
			if(!IsInsideBounds(posA) || !IsInsideBounds(posB)) {
				return false;
			}
			foreach (Weld weld in welds) {
				if(weld.posA == posA && weld.posB == posB) {
					return true;
				}
			}
			foreach(Recipe.MapSlotPos pos in recipe.recipeMapPositions) {
				if(pos.pos.x == posB.x && pos.pos.y == posB.y && pos.mapSlot.type == Recipe.MapSlot.T.Raw_CraftInput) {
					welds.Add(new Weld(posA, posB));
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// A normal weld from A to A+d, then forced welds A+d to A+2d and, only if that succeeds,
		/// A+2d to A+3d. For example, from (1,1) going right this gives (1,1)-(2,1), (2,1)-(3,1)
		/// and (3,1)-(4,1).
		/// </summary>
		public bool TryWeldLaserAt(int x, int y, int dirX, int dirY) {
			if(TryWeldAt(x, y, dirX, dirY)) {
				if(ForceWeldAt(x + dirX, y + dirY, dirX, dirY)) {
					ForceWeldAt(x + dirX * 2, y + dirY * 2, dirX, dirY);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// The target is clamped into the grid, so launching 3 right from x=6 on an 8-wide grid
		/// lands at x=7.
		/// </summary>
		public bool TryLaunch(int x, int y, int dirX, int dirY, GoodsType goodsType, ref string errorMessage) {
			Pathfinding.Pos pos = new Pathfinding.Pos(x, y);
			Pathfinding.Pos posLaunch = new Pathfinding.Pos(x + dirX, y + dirY);
			if(posLaunch.x >= map.GetLength(0)) posLaunch.x = map.GetLength(0) - 1;
			if(posLaunch.y >= map.GetLength(1)) posLaunch.y = map.GetLength(1) - 1;
			if(posLaunch.x < 0) posLaunch.x = 0;
			if(posLaunch.y < 0) posLaunch.y = 0;
			if(map[posLaunch.x, posLaunch.y] == null) {
				map[posLaunch.x, posLaunch.y] = goodsType;
				return true;
			}
			errorMessage = "Target launcher position occupied!";
			return false;
		}

		/// <summary>
		/// Needs an empty Alpha cell and fewer than 2 clones since the last craft. Waste capacity
		/// is checked for one unit. It then adds RoundToInt(wasteSlots × 1.5) Waste, so 2 waste
		/// slots give 3.
		/// </summary>
		public bool TryCloneAt(int x, int y, GoodsType goodsType, ref string errorMessage) {
			if(cloneCounter < 2) {
				if(map[x, y] == null) {
					foreach (Recipe.MapSlotPos pos in recipe.recipeMapPositions) {
						if(pos.pos.x == x && pos.pos.y == y && pos.mapSlot.type == Recipe.MapSlot.T.Alpha) {
							// If the delegate is missing or declines, the building's capacity
							// decides.
							if(CustomCanAddGoods == null || !CustomCanAddGoods(GoodsType.Waste)) {
								if(!building.CanAddGoods(GoodsType.Waste, 1)) {
									errorMessage = "Not enough space to add Waste!";
									return false;
								}
							}
							map[x, y] = goodsType;
							int wasteAmount = Mathf.RoundToInt(recipe.GetWasteAmount() * 1.5f);
							for (int i = 0; i < wasteAmount; i++) {
								if(CustomAddGoods != null) {
									CustomAddGoods(GoodsType.Waste);
								} else {
									building.AddGoods(GoodsType.Waste, 1);
									GameState.GlobalSupply(GoodsType.Waste);
								}
								AddSpeedOutput(GoodsType.Waste);
							}
							cloneCounter++;
							return true;
						}
					}
					errorMessage = "Not on a Alpha square!";
					return false;
				}
				errorMessage = "No space to clone!";
				return false;
			}
			errorMessage = "Maximum 2 uses!";
			return false;
		}

		/// <summary>
		/// Only checks for an Alpha slot; the worker discards what it carries.
		/// </summary>
		public bool TryShredderAt(int x, int y, ref string errorMessage) {
			foreach (Recipe.MapSlotPos pos in recipe.recipeMapPositions) {
				if(pos.pos.x == x && pos.pos.y == y && pos.mapSlot.type == Recipe.MapSlot.T.Alpha) {
					return true;
				}
			}
			errorMessage = "Not on a Alpha square!";
			return false;
		}

		public bool IsInsideBounds(Pathfinding.Pos pos) {
			return IsInsideBounds(pos.x, pos.y);
		}
		/// <summary>
		/// Bounds of the live map, which has the recipe's size at construction.
		/// </summary>
		public bool IsInsideBounds(int x, int y) {
			return (x >= 0 && y >= 0 && x < map.GetLength(0) && y < map.GetLength(1));
		}
		/// <summary>
		/// Ordered pair; the lookups above decide whether order matters.
		/// </summary>
		public struct Weld {
			public Pathfinding.Pos posA;
			public Pathfinding.Pos posB;
			public Weld(Pathfinding.Pos posA, Pathfinding.Pos posB) {
				this.posA = posA;
				this.posB = posB;
			}
		}
	}

	/// <summary>
	/// Runs one action of its list per tick, carries goods and acts on the owning
	/// BlueprintInstance.
	/// </summary>
	public class UnitCrafter {

		private BlueprintInstance blueprintInstance;
		public enum Tool { None, Welder, Gatherer, Cart, Laser, Launcher, Jetpack, Cloner, Shredder }
		public List<Blueprint.Action> actions;
		/// <summary>
		/// Index into actions; -1 means stopped by the cycle limit.
		/// </summary>
		public int currentAction;
		public Pathfinding.Pos startPos;
		public Pathfinding.Pos pos;
		/// <summary>
		/// Only Cart workers use carrying2 and carrying3.
		/// </summary>
		public GoodsType carrying;
		public GoodsType carrying2;
		public GoodsType carrying3;
		public Tool tool;
		public ColorCode colorCode;

		/// <summary>
		/// Remaining full passes, counted down by NextCurrentAction; 0 means unlimited.
		/// </summary>
		public int cycleMax;

		/// <summary>
		/// Status text that each tick overwrites, including failure reasons.
		/// </summary>
		public string currentActionString;

		/// <summary>
		/// Shares the blueprint's actions list, not a copy.
		/// </summary>
		public UnitCrafter(BlueprintInstance blueprintInstance, Blueprint.UnitCrafterBlueprint unitCrafterBlueprint, int index) {
			this.blueprintInstance = blueprintInstance;
			this.tool = unitCrafterBlueprint.tool;
			this.colorCode = GetColorCodeFromIndex(index);
			startPos = unitCrafterBlueprint.startPos;
			pos = startPos;
			actions = unitCrafterBlueprint.actions;
			currentAction = 0;
			currentActionString = "Idle";
		}

		public static Sprite GetToolSprite(Tool tool) {
			switch (tool) {
			default:
			case Tool.None:		return SpriteHolder.i.toolNone;
			case Tool.Gatherer:	return SpriteHolder.i.toolGatherer;
			case Tool.Welder:	return SpriteHolder.i.toolWelder;
			case Tool.Cart:		return SpriteHolder.i.toolCart;
			case Tool.Laser:	return SpriteHolder.i.toolLaser;
			case Tool.Launcher:	return SpriteHolder.i.toolLauncher;
			case Tool.Jetpack:	return SpriteHolder.i.toolJetpack;
			case Tool.Cloner:	return SpriteHolder.i.toolCloner;
			case Tool.Shredder:	return SpriteHolder.i.toolShredder;
			}
		}

		public Color GetColor() {
			return GetColor(colorCode);
		}

		/// <summary>
		/// Valid for indexes 0 to 3 only.
		/// </summary>
		public static Color GetColor(int index) {
			return GetColor(GetColorCodeFromIndex(index));
		}

		public static Color GetColor(ColorCode colorCode) {
			switch(colorCode) {
			default:
			case ColorCode.Green:	return new Color(0f, 1f, 0f);
			case ColorCode.Blue:	return new Color(0f, 0.6039216f, 1f);
			case ColorCode.Yellow:	return new Color(1f, 1f, 0f);
			case ColorCode.Red:		return new Color(1f, 0f, 0f);
			}
		}

		public static int GetIndexFromColorCode(ColorCode colorCode) {
			switch(colorCode) {
			default:
			case ColorCode.Green:	return 0;
			case ColorCode.Blue:	return 1;
			case ColorCode.Yellow:	return 2;
			case ColorCode.Red:		return 3;
			}
		}

		/// <summary>
		/// Indexes above 3 throw IndexOutOfRangeException.
		/// </summary>
		public static ColorCode GetColorCodeFromIndex(int index) {
			ColorCode[] colorCodeList = {
				ColorCode.Green,
				ColorCode.Blue,
				ColorCode.Yellow,
				ColorCode.Red,
			};
			return colorCodeList[index];
		}

		public void SetLimited(int cycleMax) {
			this.cycleMax = cycleMax;
		}

		/// <summary>
		/// On success an action advances the index. On failure a primary action stays to retry next
		/// tick, while a _2 or _3 follow-up steps back one, so the sequence repeats its check. For
		/// example, Weld_R only checks, Weld_R_2 welds, and if that weld fails Weld_R runs again.
		/// </summary>
		public void Time_Tick() {
			if(currentAction == -1 || actions.Count <= 0) {
				return;
			}
			Blueprint.Action action = actions[currentAction];
			currentActionString = Blueprint.ActionToString(action);
			string errorMessage = string.Empty;
			switch (action) {
			case Blueprint.Action.Idle:
				NextCurrentAction();
				break;
			case Blueprint.Action.Move_L:
				pos.x--;
				NextCurrentAction();
				break;
			case Blueprint.Action.Move_R:
				pos.x++;
				NextCurrentAction();
				break;
			case Blueprint.Action.Move_U:
				pos.y++;
				NextCurrentAction();
				break;
			case Blueprint.Action.Move_D:
				pos.y--;
				NextCurrentAction();
				break;
			case Blueprint.Action.Clone:
				// The carried item is kept; the clone is a copy placed on the Alpha cell.
				if(carrying != null && blueprintInstance.TryCloneAt(pos.x, pos.y, carrying, ref errorMessage)) {
					NextCurrentAction();
				} else {
					currentActionString = "Cannot Clone! " + errorMessage;
				}
				break;
			case Blueprint.Action.Shredder:
				if(carrying != null && blueprintInstance.TryShredderAt(pos.x, pos.y, ref errorMessage)) {
					carrying = null;
					NextCurrentAction();
				} else {
					currentActionString = "Cannot Shred! " + errorMessage;
				}
				break;
			case Blueprint.Action.Wait:
				NextCurrentAction();
				break;
			case Blueprint.Action.Gather:
				if(blueprintInstance.CanGatherAt(pos.x, pos.y, ref errorMessage)) {
					NextCurrentAction();
				} else {
					currentActionString = "Cannot Gather! " + errorMessage;
				}
				break;
			// If the gather fails, control returns to Gather so that CanGatherAt re-checks the
			// cell.
			case Blueprint.Action.Gather_2:
				currentActionString = "Gather 2";
				if(blueprintInstance.TryGatherAt(pos.x, pos.y)) {
					NextCurrentAction();
				} else {
					PreviousAction();
					currentActionString = "Cannot Gather!";
				}
				break;
			case Blueprint.Action.Grab:
				if(tool == Tool.Cart) {
					//Fill Cart
					if(carrying == null) {
						// A cart fills carrying, then carrying2, then carrying3.
						if(blueprintInstance.TryGrabAt(pos.x, pos.y, out carrying)) {
							NextCurrentAction();
						} else {
							currentActionString = "Cannot Grab, nothing to grab here!";
						}
					} else if(carrying2 == null) {
						if(blueprintInstance.TryGrabAt(pos.x, pos.y, out carrying2)) {
							NextCurrentAction();
						} else {
							currentActionString = "Cannot Grab, nothing to grab here!";
						}
					} else if(carrying3 == null) {
						if(blueprintInstance.TryGrabAt(pos.x, pos.y, out carrying3)) {
							NextCurrentAction();
						} else {
							currentActionString = "Cannot Grab, nothing to grab here!";
						}
					} else {
						currentActionString = "Cannot Grab any more goods!";
					}
				} else {
					if(carrying == null) {
						if(blueprintInstance.TryGrabAt(pos.x, pos.y, out carrying)) {
							NextCurrentAction();
						} else {
							currentActionString = "Cannot Grab, nothing to grab here!";
						}
					} else {
						currentActionString = "Cannot Grab, already carrying something!";
					}
				}
				break;
			case Blueprint.Action.Drop:
				if(tool == Tool.Cart) {
					//Unload Cart
					bool fitsAnything = false;
					// All three fit flags start false.
					bool fitsA = false;
					bool fitsB = false;
					bool fitsC = fitsA = fitsB = fitsAnything;
					if(carrying != null) {
						fitsA = blueprintInstance.IsCorrectDropType(pos.x, pos.y, carrying);
					}
					if(carrying2 != null) {
						fitsB = blueprintInstance.IsCorrectDropType(pos.x, pos.y, carrying2);
					}
					if(carrying3 != null) {
						fitsC = blueprintInstance.IsCorrectDropType(pos.x, pos.y, carrying3);
					}
					// A drop fills the cell, so after one success any later fitting item fails
					// TryDropAt and the tick ends with the "no space" text. At most one item
					// leaves the cart per tick.
					if(fitsA) {
						if(blueprintInstance.TryDropAt(pos.x, pos.y, carrying)) {
							carrying = null;
							NextCurrentAction();
						} else {
							currentActionString = "Cannot Drop, no space!";
							break;
						}
					}
					if(fitsB) {
						if(blueprintInstance.TryDropAt(pos.x, pos.y, carrying2)) {
							carrying2 = null;
							NextCurrentAction();
						} else {
							currentActionString = "Cannot Drop, no space!";
							break;
						}
					}
					if(fitsC) {
						if(blueprintInstance.TryDropAt(pos.x, pos.y, carrying3)) {
							carrying3 = null;
							NextCurrentAction();
						} else {
							currentActionString = "Cannot Drop, no space!";
							break;
						}
					}
					if(carrying == null && carrying2 == null && carrying3 == null) {
						currentActionString = "Cannot Drop, not carrying anything!";
					}
					// This message replaces the previous line's when nothing fits.
					if(!fitsA && !fitsB && !fitsC) {
						currentActionString = "Cannot Drop here!";
					}
				} else {
					if(carrying != null) {
						if(blueprintInstance.TryDropAt(pos.x, pos.y, carrying)) {
							carrying = null;
							NextCurrentAction();
						} else {
							currentActionString = "Cannot Drop, no space!";
						}
					} else {
						currentActionString = "Cannot Drop, not carrying anything!";
					}
				}
				break;
			// Tries up, left, down, then right and keeps the first success. A failure leaves the
			// index unchanged with no message, and plain Weld has no follow-up step.
			case Blueprint.Action.Weld:
				if (blueprintInstance.TryWeldAt(pos.x, pos.y, 0, 1)) {
					NextCurrentAction();
				} else if (blueprintInstance.TryWeldAt(pos.x, pos.y, -1, 0)) {
					NextCurrentAction();
				} else if (blueprintInstance.TryWeldAt(pos.x, pos.y, 0, -1)) {
					NextCurrentAction();
				} else if (blueprintInstance.TryWeldAt(pos.x, pos.y, 1, 0)) {
					NextCurrentAction();
				}
				break;
			case Blueprint.Action.Jetpack_L:
			case Blueprint.Action.Jetpack_R:
			case Blueprint.Action.Jetpack_U:
			case Blueprint.Action.Jetpack_D:
				// Moves two cells if that stays on the map, otherwise one, otherwise none; the
				// action advances in every case.
				int jpDirX = 0, jpDirY = 0;
				if(action == Blueprint.Action.Jetpack_L)	jpDirX = -1;
				if(action == Blueprint.Action.Jetpack_R)	jpDirX = +1;
				if(action == Blueprint.Action.Jetpack_U)	jpDirY = +1;
				if(action == Blueprint.Action.Jetpack_D)	jpDirY = -1;
				if(blueprintInstance.IsInsideBounds(pos.x + jpDirX * 2, pos.y + jpDirY * 2)) {
					pos.x += jpDirX * 2;
					pos.y += jpDirY * 2;
					NextCurrentAction();
				} else if(blueprintInstance.IsInsideBounds(pos.x + jpDirX * 1, pos.y + jpDirY * 1)) {
					pos.x += jpDirX * 1;
					pos.y += jpDirY * 1;
					NextCurrentAction();
				} else {
					NextCurrentAction();
				}
				break;
			case Blueprint.Action.Launcher_L:
			case Blueprint.Action.Launcher_R:
			case Blueprint.Action.Launcher_U:
			case Blueprint.Action.Launcher_D:
				// Throws the carried item three cells, with the landing cell clamped by TryLaunch.
				int llDirX = 0, llDirY = 0;
				if(action == Blueprint.Action.Launcher_L)	llDirX = -3;
				if(action == Blueprint.Action.Launcher_R)	llDirX = +3;
				if(action == Blueprint.Action.Launcher_U)	llDirY = +3;
				if(action == Blueprint.Action.Launcher_D)	llDirY = -3;
				if(carrying != null && blueprintInstance.TryLaunch(pos.x, pos.y, llDirX, llDirY, carrying, ref errorMessage)) {
					carrying = null;
					NextCurrentAction();
				} else {
					currentActionString = "Cannot use Launcher! " + errorMessage;
				}
				break;
			case Blueprint.Action.Laser_L:
			case Blueprint.Action.Laser_R:
			case Blueprint.Action.Laser_U:
			case Blueprint.Action.Laser_D:
				// The primary laser step only checks; the weld itself happens in the _3 step.
				int lDirX = 0, lDirY = 0;
				if(action == Blueprint.Action.Laser_L)	lDirX = -1;
				if(action == Blueprint.Action.Laser_R)	lDirX = +1;
				if(action == Blueprint.Action.Laser_U)	lDirY = +1;
				if(action == Blueprint.Action.Laser_D)	lDirY = -1;
				if (blueprintInstance.CanWeldAt(pos.x, pos.y, lDirX, lDirY, ref errorMessage)) {
					NextCurrentAction();
				} else {
					currentActionString = "Cannot use Laser! " + errorMessage;
				}
				break;
			case Blueprint.Action.Laser_L_2:
			case Blueprint.Action.Laser_R_2:
			case Blueprint.Action.Laser_U_2:
			case Blueprint.Action.Laser_D_2:
				int l2DirX = 0, l2DirY = 0;
				if(action == Blueprint.Action.Laser_L_2)	{ l2DirX = -1; currentActionString = "Laser Left 2"; }
				if(action == Blueprint.Action.Laser_R_2)	{ l2DirX = +1; currentActionString = "Laser Right 2"; }
				if(action == Blueprint.Action.Laser_U_2)	{ l2DirY = +1; currentActionString = "Laser Up 2"; }
				if(action == Blueprint.Action.Laser_D_2)	{ l2DirY = -1; currentActionString = "Laser Down 2"; }
				if (blueprintInstance.CanWeldAt(pos.x, pos.y, l2DirX, l2DirY, ref errorMessage)) {
					NextCurrentAction();
				} else {
					PreviousAction();
					currentActionString = "Cannot use Laser! " + errorMessage;
				}
				break;
			case Blueprint.Action.Laser_L_3:
			case Blueprint.Action.Laser_R_3:
			case Blueprint.Action.Laser_U_3:
			case Blueprint.Action.Laser_D_3:
				// If the laser weld fails, this steps back to the _2 step, not to the primary.
				int l3DirX = 0, l3DirY = 0;
				if(action == Blueprint.Action.Laser_L_3)	{ l3DirX = -1; currentActionString = "Laser Left 3"; }
				if(action == Blueprint.Action.Laser_R_3)	{ l3DirX = +1; currentActionString = "Laser Right 3"; }
				if(action == Blueprint.Action.Laser_U_3)	{ l3DirY = +1; currentActionString = "Laser Up 3"; }
				if(action == Blueprint.Action.Laser_D_3)	{ l3DirY = -1; currentActionString = "Laser Down 3"; }
				if(blueprintInstance.TryWeldLaserAt(pos.x, pos.y, l3DirX, l3DirY)) {
					NextCurrentAction();
				} else {
					PreviousAction();
					currentActionString = "Cannot use Laser!";
				}
				break;
			case Blueprint.Action.Weld_L:
			case Blueprint.Action.Weld_R:
			case Blueprint.Action.Weld_U:
			case Blueprint.Action.Weld_D:
				// The primary weld step only validates; Weld_*_2 records the weld.
				int wDirX = 0, wDirY = 0;
				if (action == Blueprint.Action.Weld_L) wDirX = -1;
				if (action == Blueprint.Action.Weld_R) wDirX = +1;
				if (action == Blueprint.Action.Weld_U) wDirY = +1;
				if (action == Blueprint.Action.Weld_D) wDirY = -1;
				if (blueprintInstance.CanWeldAt(pos.x, pos.y, wDirX, wDirY, ref errorMessage)) {
					NextCurrentAction();
				} else {
					currentActionString = "Cannot Weld! " + errorMessage;
				}
				break;
			case Blueprint.Action.Weld_L_2:
			case Blueprint.Action.Weld_R_2:
			case Blueprint.Action.Weld_U_2:
			case Blueprint.Action.Weld_D_2:
					
				int w2DirX = 0, w2DirY = 0;
				if(action == Blueprint.Action.Weld_L_2)	{ w2DirX = -1; currentActionString = "Weld Left 2"; }
				if(action == Blueprint.Action.Weld_R_2)	{ w2DirX = +1; currentActionString = "Weld Right 2"; }
				if(action == Blueprint.Action.Weld_U_2)	{ w2DirY = +1; currentActionString = "Weld Up 2"; }
				if(action == Blueprint.Action.Weld_D_2)	{ w2DirY = -1; currentActionString = "Weld Down 2"; }
				if(blueprintInstance.TryWeldAt(pos.x, pos.y, w2DirX, w2DirY)) {
					NextCurrentAction();
				} else {
					PreviousAction();
					currentActionString = "Cannot Weld!";
				}
				break;
			}
		}

		/// <summary>
		/// Wraps to 0 after the last action. Each wrap uses up one cycle when a limit is set. For
		/// example, with cycleMax 2 and three actions the worker stops after six advances.
		/// </summary>
		private void NextCurrentAction() {
			currentAction = (currentAction + 1) % actions.Count;
			if(currentAction == 0 && cycleMax > 0) {
				cycleMax--;
				if(cycleMax <= 0) {
					currentAction = -1;
				}
			}
		}

		/// <summary>
		/// Steps back once, wrapping from the first action to the last.
		/// </summary>
		private void PreviousAction() {
			currentAction -= 1;
			if(currentAction < 0) {
				currentAction = actions.Count - 1;
			}
		}

		public enum ColorCode {
			Green, Blue, Yellow, Red
		}
	}
}

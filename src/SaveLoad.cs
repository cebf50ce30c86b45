/*
 * Serializes game state into one string of sections joined by ":-:" and restores it in phases from
 * the static saveString field. Save writes sections 0 to 18 in a fixed order, from Scenario at 0
 * to GameTimeline at 18. LoadScenario reads sections 0 and 1, LoadFirst reads 2 to 5 and 12 to 18,
 * and Load restores 6 to 11 before invoking LinkReferences, then restores scenario state and
 * Assistant. LoadFirst clears both delegates, so callbacks added before it are dropped.
 */
using UnityEngine;
using System.IO;
using System;

public static class SaveLoad {
	public static MyUtils.DelVoid LinkReferences;
	public static MyUtils.DelVoid FirstUpdateFunc;
	
	public static string saveString;
	public static string saveVersion;

	public static void AutoSave() {
		Save (null);
	}

	public static void Save(string saveName = null) {
		// A scenario named dTutorial is never saved.
		if (Scenario.name == "dTutorial") {
			return;
		}
		
		// This is a local string; saving does not change the static saveString that the loaders
		// read.
		string saveString = string.Empty;
		
		// Save Scenario
		saveString += Scenario.Save ();
		saveString += ":-:";
		
		saveString += GameHandler.Save();
		saveString += ":-:";
		
		saveString += Clock.Save();
		saveString += ":-:";
		
		saveString += SideMessages.SaveAll();
		saveString += ":-:";
		
		saveString += Objectives.Save();
		saveString += ":-:";
		
		saveString += Research.Save();
		saveString += ":-:" + UnitWorkerRoute.SaveAll ();
		saveString += ":-:" + WorkerRoute.SaveAll ();
		saveString += ":-:" + AirshipStorage.SaveAll ();
		saveString += ":-:" + Building.SaveAll ();
		saveString += ":-:" + ShipTrading.SaveAll ();
		saveString += ":-:" + Contract.SaveAll ();
		saveString += ":-:" + MissionHandler.Save ();
		saveString += ":-:" + WorkerHappiness.Save ();
		saveString += ":-:" + Money.Save ();
		saveString += ":-:" + Crafting.SaveBlueprints ();
		saveString += ":-:" + GameStats.Save_Static ();
		saveString += ":-:" + Assistant.Save ();
		saveString += ":-:" + GameTimeline.Save ();
		
		// Default names come from the scenario name and date, with spaces later turned into
		// underscores; for example, name Green Hills on date 12 gives Green_Hills_Day_12.
		if (saveName == null) {
			saveName = Scenario.GetNameString() + "_Day_" + Clock.date;
		}

		Save_Load_Handler.Save (saveName.Replace (" ", "_"), saveString);
	}
	
	public static void LoadScenario() {
		if (saveString == string.Empty) {
			return;
		}
		string[] saveStringSplit;
		saveStringSplit = saveString.Split(new string[] {":-:"}, StringSplitOptions.None);
		// The GameHandler section is read twice, before and after Scenario.Load, with the same
		// text.
		GameHandler.Load (saveStringSplit [1]);
		Scenario.Load(saveStringSplit [0]);
		GameHandler.LoadAfterScenario (saveStringSplit [1]);
	}
	
	public static void LoadFirst() {
		if (saveString == string.Empty) {
			return;
		}
		LinkReferences = null;
        FirstUpdateFunc = null;

		string[] saveStringSplit;
		saveStringSplit = saveString.Split(new string[] {":-:"}, StringSplitOptions.None);

		saveVersion = GameHandler.versionLoaded;
		Debug.Log ("Load File Version: " + saveVersion);

		Clock.Load(saveStringSplit [2]);
		SideMessages.LoadAll(saveStringSplit [3]);
		Research.Load(saveStringSplit [5]);
		Objectives.Load(saveStringSplit [4]);
		MissionHandler.Load (saveStringSplit [12]);
		WorkerHappiness.Load (saveStringSplit [13]);
		Money.Load (saveStringSplit [14]);
		Crafting.LoadBlueprints (saveStringSplit [15]);
		
		//Minor
		MyUtils.StringArrPushIfIndex (16, ref saveStringSplit, string.Empty);
		GameStats.Load (saveStringSplit [16]);
		MyUtils.StringArrPushIfIndex (18, ref saveStringSplit, string.Empty);
		GameTimeline.Load (saveStringSplit [18]);

	}
	
	public static void Load() {
		if (saveString == string.Empty) {
			return;
		}

		string[] saveStringSplit;
		saveStringSplit = saveString.Split(new string[] {":-:"}, StringSplitOptions.None);
		Building.LoadAll (saveStringSplit [9]);
		UnitWorkerRoute.LoadAll (saveStringSplit [6]);
		WorkerRoute.LoadAll (saveStringSplit [7]);
		AirshipStorage.LoadAll (saveStringSplit [8]);
		ShipTrading.LoadAll (saveStringSplit [10]);
		Contract.LoadAll (saveStringSplit [11]);

        // Invoked only after sections 6 to 11 are all loaded and before scenario state is
        // restored.
        if (LinkReferences != null) {
            LinkReferences();
        }
		
		Scenario.Load_State(saveStringSplit[0]);

		//Minor
		MyUtils.StringArrPushIfIndex(17, ref saveStringSplit, string.Empty);
		// Like indices 16 and 18 in LoadFirst, index 17 is given an empty default through
		// StringArrPushIfIndex before it is read.
		Assistant.Load(saveStringSplit[17]);
	}

    /// <summary>
    /// Invokes whatever was added to FirstUpdateFunc since LoadFirst cleared it; does nothing when
    /// no callback was added.
    /// </summary>
    public static void FirstUpdate() {
        if (FirstUpdateFunc != null) {
            FirstUpdateFunc();
        }
    }
}

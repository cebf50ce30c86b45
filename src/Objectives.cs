/*
 * Runs a scenario's objectives as a static ordered sequence. Init borrows the list from
 * Scenario_Info. FirstTick starts the first objective, or clears the window when the assistant is
 * enabled. Activating an objective registers a scenario event with ObjectiveComplete as its
 * callback. A completion shows a side message, records the index in the timeline and moves to the
 * next objective. After the last one, activeObjective is cleared and the win window is shown. Save
 * and Load keep only the index of the active objective.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Objectives {

	public class Single {
		/*
		 * Class represents single objective (common with building events)
		 * */

		public string id;
		public string objectiveText;
		public Scenario_Event.SingleSave scenarioEventSingleSave;
		/// <summary>
		/// When true, Activate asks the new event to check at once whether its condition is already
		/// met.
		/// </summary>
		public bool toggle_checkAlreadyFullfilled;

		public Single(string id, string objectiveText, Scenario_Event.SingleSave scenarioEventSingleSave, bool toggle_checkAlreadyFullfilled) {
			this.id = id;
			this.objectiveText = objectiveText;
			this.scenarioEventSingleSave = scenarioEventSingleSave;
			this.toggle_checkAlreadyFullfilled = toggle_checkAlreadyFullfilled;
		}

		public void Activate() {
			Scenario_Event.Single scenarioEvent = Scenario_Event.AddEvent(scenarioEventSingleSave, ObjectiveComplete);
			if (toggle_checkAlreadyFullfilled) {
				scenarioEvent.CheckAlreadyFullfilled();
			}
		}

		public string Save() {
			// A missing event is saved as an empty string, and Load turns an empty field back into
			// null.
			string scenarioEventSingleSave_string = scenarioEventSingleSave == null ? string.Empty : scenarioEventSingleSave.Save();

			string[] stringArray = new string[4] {
				string.Empty + id,
				objectiveText,
				scenarioEventSingleSave_string,
				toggle_checkAlreadyFullfilled ? "1" : "0",
			};

			// Load reads the fields by position 0 to 3, so this order must stay in step with it.
			return string.Join("#OBJECTIVESINGLE#", stringArray);
		}

		public static string Save_Static(Single single) {
			return single.Save();
		}

		public static Single Load(string save) {
			string[] saveArray = MyUtils.SplitString(save, "#OBJECTIVESINGLE#");
			string _id = saveArray[0];
			string _objectiveText = saveArray[1];
			Scenario_Event.SingleSave _scenarioEventSingleSave = saveArray[2] == string.Empty ? null : Scenario_Event.SingleSave.Load(saveArray[2]);
			// Any value other than "1" reads as false.
			bool _toogle_checkAlreadyFullfilled = saveArray[3] == "1";

			Single single = new Single(_id, _objectiveText, _scenarioEventSingleSave, _toogle_checkAlreadyFullfilled);
			return single;
		}
	}

	/// <summary>
	/// Init must run before the other static methods, because they use this list without checking
	/// it. It is the same list object that Scenario_Info holds.
	/// </summary>
	public static List<Single> objectiveList;
	public static Single activeObjective;



	public static bool AllObjectivesDone() {
		// This is also true before FirstTick or Load has set an objective.
		return activeObjective == null;
	}

	public static void Init() {
		objectiveList = Scenario_Info.sObjectives.objectiveList;
	}

	public static void FirstTick() {
		if (objectiveList.Count > 0 && !Assistant.IsEnabled()) {
			SetObjective(objectiveList[0]);
		}
		// With the assistant enabled, no objective is set and this clears the objective window, so
		// AllObjectivesDone is true from the start.
		if (Assistant.IsEnabled()) { 
			SetObjective(null);
		}
	}

	public static string GetTotalObjectivesCount() {
		return objectiveList.Count.ToString();
	}

	/// <summary>
	/// Reads activeObjective without a null check, so it relies on an objective being active when
	/// its event completes.
	/// </summary>
	public static void ObjectiveComplete(bool silent) {
		SideMessages.Add_Message(SideMessages.Thumb.Objective, "Objective Complete: " + activeObjective.objectiveText, false, null);
		UnityEngine.Debug.Log("Objective Complete: " + activeObjective.objectiveText);
		GameTimeline.ObjectiveCompleted(objectiveList.IndexOf(activeObjective));
		NextObjective();
	}

	public static void NextObjective() {
		if (activeObjective == null) { 
			return;
		}

		// IndexOf compares by reference, because Single does not override Equals. With three
		// objectives, index 2 meets the condition 2 >= 2, so the player wins.
		int currObjectiveId = objectiveList.IndexOf(activeObjective);
		if (currObjectiveId >= objectiveList.Count - 1) {
			UnityEngine.Debug.Log("No More Objectives");
			SetObjective(null);
            Window_YouWin.Show();
        }
		else {
			SetObjective(objectiveList[currObjectiveId + 1]);
		}
	}

	public static void SetObjective(Single newObjective) {
		activeObjective = newObjective;
		if (activeObjective == null) {
			Window_Objectives.HideObjective();
		}
		else {
			Window_Objectives.ShowObjective(activeObjective.objectiveText);
			activeObjective.Activate();
		}

	}

	public static string Save() {
		// With no active objective, IndexOf returns -1 and "-1" is saved. Load treats any index
		// out of range as no objective.
		int currentObjectiveId = objectiveList.IndexOf(activeObjective);

		string[] stringArray = new string[1] {
            string.Empty + currentObjectiveId.ToString(),
        };

		return string.Join("#OBJECTIVES#", stringArray);
	}

	public static void Load(string save) {
		string[] saveArray = save.Split(new string[] { "#OBJECTIVES#" }, StringSplitOptions.None);

		int currentObjectiveId = int.Parse(saveArray[0]);

		// Loading activates the objective again, which registers a new scenario event for it.
		if (currentObjectiveId >= 0 && currentObjectiveId < objectiveList.Count) {
			SetObjective(objectiveList[currentObjectiveId]);
		}
		else {
			SetObjective(null);
		}
	}
}

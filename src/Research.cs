using System.Collections.Generic;
using myNameSpace;

/// <summary>
/// Research progress over the scenario's research list. A lab researches one Single by crafting
/// its blueprint goods; once it holds blueprintAmount of them the research is completed.
/// </summary>
public static class Research {

	public class Single {

		public string Name;
		public string NameReadable;
		// The blueprint goods the lab crafts for this research, e.g. Blueprint Tier 1.
		public GoodsType goodsType;
		public int blueprintAmount;
		public int researcherCount;
		// Completed silently on the first tick of a new game.
		public bool unlockDefault;

		public bool completed;

		// Window_Lab writes the research into its text as it is.
		public override string ToString() {
			return NameReadable;
		}

		public Single(string Name, string NameReadable, GoodsType goodsType, int blueprintAmount, int researcherCount, bool unlockDefault) {
			this.Name = Name;
			this.NameReadable = NameReadable;
			this.goodsType = goodsType;
			this.blueprintAmount = blueprintAmount;
			this.researcherCount = researcherCount;
			this.unlockDefault = unlockDefault;
			completed = false;
		}

		/// <summary>
		/// The scenario's definition only; progress is saved by Research.Save.
		/// </summary>
		public string Save() {
			string[] stringArray = new string[] {
				Name,
				NameReadable,
				goodsType.Save(),
				string.Empty + blueprintAmount,
				string.Empty + researcherCount,
				unlockDefault ? "1" : "0",
			};
			return string.Join("#RESEARCHSINGLE#", stringArray);
		}

		public static Single Load(string save) {
			string[] saveArray = MyUtils.SplitString(save, "#RESEARCHSINGLE#");
			return new Single(saveArray[0], saveArray[1], GoodsType.Load(saveArray[2]), int.Parse(saveArray[3]), int.Parse(saveArray[4]), saveArray[5] == "1");
		}
	}

	// The same Singles as Scenario_Info.sResearch, so the sandbox's blueprintAmount applies here.
	public static List<Single> researchList;

	public static void Init() {
		researchList = Scenario_Info.sResearch.researchList;
		foreach (Single single in researchList) {
			single.completed = false;
		}
	}

	public static void UnlockDefaults() {
		foreach (Single single in researchList) {
			if (single.unlockDefault) {
				ResearchCompleted(single, true);
			}
		}
	}

	/// <summary>
	/// Buildings, routes, ships and airships can leave tier t once research "sTier(t+2)" is done:
	/// sTier2 allows tier 0 to 1, sTier3 1 to 2, sTier4 2 to 3.
	/// </summary>
	public static bool CanUpgrade(int tier) {
		return IsUnlocked("sTier" + (tier + 2));
	}

	public static bool IsUnlocked(string researchName) {
		Single single = GetResearchSingle(researchName);
		return single != null && single.completed;
	}

	public static Single GetResearchSingle(string researchName) {
		foreach (Single single in researchList) {
			if (single.Name == researchName) {
				return single;
			}
		}
		return null;
	}

	/// <summary>
	/// Unknown names, such as an event field not filled in yet, read as themselves.
	/// </summary>
	public static string GetResearchNameReadable(string researchName) {
		Single single = GetResearchSingle(researchName);
		return single == null ? researchName : single.NameReadable;
	}

	public static Crafting.Recipe GetRecipe(Single research) {
		return Crafting.GetRecipe(research.goodsType);
	}

	/// <summary>
	/// A new Goods on every call; the lab lowers its amt in place.
	/// </summary>
	public static Goods GetResearchGoodsCost(Single research) {
		return new Goods(research.goodsType, research.blueprintAmount);
	}

	public static int GetRequiredResearcherCount(Single research) {
		return research.researcherCount;
	}

	public static void ResearchCompleted(Single research, bool silent) {
		research.completed = true;
		// Main, Construction and every Lab upgrade on sTier2, sTier3 and sTier4.
		Event_Speaker.Broadcast(Event_Trigger.ResearchCompleted, research);
		Scenario_Event.Trigger(Scenario_Event.TriggerType.Research_Completed, research, silent);
		if (!silent) {
			// "sTier2" gives "ResearchTier2"; other names are ignored by the timeline.
			GameTimeline.Trigger("Research" + research.Name.Substring(1));
			SideMessages.Add_Message(SideMessages.Thumb.Research, "Research Complete: " + research.NameReadable, false, null);
		}
	}

	/// <summary>
	/// Research's share of the player level: 100 for each completed research.
	/// </summary>
	public static int CalcLevel() {
		int total = 0;
		foreach (Single single in researchList) {
			if (single.completed) {
				total += 100;
			}
		}
		return total;
	}

	public static string Save() {
		List<string> completedList = new List<string>();
		foreach (Single single in researchList) {
			if (single.completed) {
				completedList.Add(single.Name);
			}
		}
		return MyUtils.Save_List(completedList, delegate (string researchName) { return researchName; }, "#RESEARCHCOMPLETED#");
	}

	/// <summary>
	/// Runs before the buildings are loaded, so they are rebuilt at the researched tiers.
	/// </summary>
	public static void Load(string save) {
		List<string> completedList = MyUtils.Load_List(save, delegate (string researchName) { return researchName; }, "#RESEARCHCOMPLETED#");
		foreach (string researchName in completedList) {
			GetResearchSingle(researchName).completed = true;
		}
	}
}

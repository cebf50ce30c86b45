using System.Collections.Generic;

/// <summary>
/// The tutorial of the three tutorial scenarios: a list of steps, each shown as a side message and
/// completed by one trigger. An action that a later step teaches (a building type, routes,
/// colonizing) stays locked until the tutorial reaches that step. Disabled, every Can* gate is open
/// and nothing is forced.
/// </summary>
public static class Assistant {

	public enum Type {
		Welcome,
		Tutorial_2,
		Tutorial_3,
	}

	public enum TriggerType {
		Building_Built,
		Building_Upgrade,
		Goods_Added,
		Worker_Spawned,
		Route_Setup,
		Route_Upgrade,
		Window_Lab_Show,
		Main_Crafting_Started,
		Main_Crafting_Complete,
		Token_Added,
		Colonize,
		Contract_Grabbed,
		Contract_GoodsDelivered,
		Mission_Completed,
	}

	private class Step {
		public string text;
		public TriggerType triggerType;
		// The building type this step teaches; Building_Built only counts for this type.
		public Building.Type? buildingType;

		public Step(string text, TriggerType triggerType, Building.Type? buildingType = null) {
			this.text = text;
			this.triggerType = triggerType;
			this.buildingType = buildingType;
		}
	}

	private static bool enabled;
	private static Type type;
	private static List<Step> stepList;
	// -1 until FirstTick or Load, so the default and the loaded buildings are built unrestricted.
	private static int stepIndex;

	public static void Init(Type type) {
		Assistant.type = type;
		enabled = true;
		stepIndex = -1;
		stepList = new List<Step>();
		switch (type) {
			case Type.Welcome:
				stepList.Add(new Step("Welcome! Build a Crafter.", TriggerType.Building_Built, Building.Type.Crafter));
				stepList.Add(new Step("Drag a Worker Route from the Crafter to the Storage.", TriggerType.Route_Setup));
				stepList.Add(new Step("Your Workers carry the goods to the Storage.", TriggerType.Goods_Added));
				stepList.Add(new Step("Build a Worker House, Workers will move in.", TriggerType.Worker_Spawned, Building.Type.House));
				stepList.Add(new Step("Upgrade a Building.", TriggerType.Building_Upgrade));
				stepList.Add(new Step("Upgrade a Worker Route.", TriggerType.Route_Upgrade));
				break;
			case Type.Tutorial_2:
				stepList.Add(new Step("Build a Lab.", TriggerType.Building_Built, Building.Type.Lab));
				stepList.Add(new Step("Open the Lab and pick a Research.", TriggerType.Window_Lab_Show));
				stepList.Add(new Step("Open the Main building and start crafting.", TriggerType.Main_Crafting_Started));
				stepList.Add(new Step("Wait for the Main building to finish crafting.", TriggerType.Main_Crafting_Complete));
				stepList.Add(new Step("Craft a Token in the Main building.", TriggerType.Token_Added));
				stepList.Add(new Step("Spend your Token to colonize an island.", TriggerType.Colonize));
				break;
			case Type.Tutorial_3:
				stepList.Add(new Step("Grab a Contract.", TriggerType.Contract_Grabbed));
				stepList.Add(new Step("Deliver goods for your Contract.", TriggerType.Contract_GoodsDelivered));
				stepList.Add(new Step("Complete a Mission Contract.", TriggerType.Mission_Completed));
				break;
		}
	}

	public static void Disable() {
		enabled = false;
	}

	public static bool IsEnabled() {
		return enabled;
	}

	public static void FirstTick() {
		if (!enabled) {
			return;
		}
		SetStep(0);
	}

	private static void SetStep(int index) {
		stepIndex = index;
		// The 2-argument form replaces the previous step's message.
		if (stepIndex < stepList.Count) {
			SideMessages.Add_Message(SideMessages.Thumb.Assistant, stepList[stepIndex].text);
		} else {
			SideMessages.Add_Message(SideMessages.Thumb.Assistant, "Tutorial complete!");
		}
	}

	private static bool IsRunning() {
		return enabled && stepIndex >= 0 && stepIndex < stepList.Count;
	}

	public static bool ValidTrigger(TriggerType triggerType) {
		return IsRunning() && stepList[stepIndex].triggerType == triggerType;
	}

	public static void Trigger(TriggerType triggerType, object obj = null) {
		if (!ValidTrigger(triggerType)) {
			return;
		}
		Step step = stepList[stepIndex];
		if (triggerType == TriggerType.Building_Built && ((Building)obj).type != step.buildingType) {
			return;
		}
		if (triggerType == TriggerType.Goods_Added && !(((Structs.ObjectArr)obj).obj[0] is Building_Storage)) {
			return;
		}
		SetStep(stepIndex + 1);
	}

	/// <summary>
	/// False while a later step teaches what the predicate matches.
	/// </summary>
	private static bool ReachedStepFor(System.Predicate<Step> teaches) {
		if (!IsRunning()) {
			return true;
		}
		int index = stepList.FindIndex(teaches);
		return index == -1 || stepIndex >= index;
	}

	public static bool CanBuild(Building.Type buildingType) {
		return ReachedStepFor(delegate (Step step) { return step.buildingType == buildingType; });
	}

	public static bool CanSetupRoute(Building from, Building to, List<Goods> goods, out string reason) {
		bool canSetupRoute = ReachedStepFor(delegate (Step step) { return step.triggerType == TriggerType.Route_Setup; });
		reason = canSetupRoute ? null : stepList[stepIndex].text;
		return canSetupRoute;
	}

	public static bool CanColonizeIsland() {
		return ReachedStepFor(delegate (Step step) { return step.triggerType == TriggerType.Colonize; });
	}

	/// <summary>
	/// Maintenance is only charged in the money tutorial.
	/// </summary>
	public static bool CanHaveMoneyNet() {
		return !enabled || type == Type.Tutorial_3;
	}

	// The blueprint tutorial has the player make the blueprints; the other tutorials hand out the
	// default ones so crafters work at once.
	public static bool CanAutoLoadDefaultBlueprint() {
		return !enabled || type != Type.Tutorial_2;
	}

	public static bool CanShowDefaultBlueprintButton(Crafting.Recipe recipe) {
		return !enabled || type != Type.Tutorial_2;
	}

	public static bool ShouldActivateDefaultBlueprint(Crafting.Recipe recipe) {
		return enabled && type != Type.Tutorial_2;
	}

	public static string Save() {
		return enabled ? string.Empty + stepIndex : string.Empty;
	}

	/// <summary>
	/// Runs after the buildings are loaded. An empty save (no tutorial, or an old save) keeps what
	/// Init set.
	/// </summary>
	public static void Load(string save) {
		if (save == string.Empty || !enabled) {
			return;
		}
		SetStep(int.Parse(save));
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// Blueprint editor: up to four unit crafters, one per colour, each with a start position, a tool
/// and a program of actions. Changes go to a working copy; Save writes it to a new blueprint, or
/// back into the one being edited.
/// </summary>
public class Window_BlueprintMaker : MonoBehaviour {
	private static Window_BlueprintMaker instance;
	public Transform pfWindow_BlueprintMaker_ActionItem;

	private Crafting.Recipe recipe;
	private Crafting.Blueprint blueprint;
	// Null while making a new blueprint.
	private Crafting.Blueprint editBlueprint;
	private int selected;
	// Moves left, right, up and down, in the order of Move_L and Jetpack_L; y grows upward.
	private static readonly Pathfinding.Pos[] steps = { new Pathfinding.Pos(-1, 0), new Pathfinding.Pos(1, 0), new Pathfinding.Pos(0, 1), new Pathfinding.Pos(0, -1) };

	private void Awake() {
		instance = this;
		Window_Storage.SetupSceneWindow(transform, () => gameObject.SetActive(false));

		// One button per action code; Idle and the follow-up phases have none and are skipped.
		Transform container = transform.Find("Program").Find("Actions");
		int index = 0;
		foreach (Crafting.Blueprint.Action action in Enum.GetValues(typeof(Crafting.Blueprint.Action))) {
			string code = Crafting.Blueprint.ParseAction(action);
			if (code == string.Empty) continue;
			Transform actionTrans = Instantiate(pfWindow_BlueprintMaker_ActionItem);
			actionTrans.SetParent(container, false);
			actionTrans.name = code;
			actionTrans.localPosition = new Vector3(100 * (index % 4), -20 * (index / 4));
			actionTrans.Find("Text").GetComponent<Text>().text = Crafting.Blueprint.ActionToString(action);
			actionTrans.GetComponent<Button_UI>().ClickFunc = () => {
				SetCrafter(blueprint.workers[selected].startPos, Codes(blueprint.workers[selected]) + code, blueprint.workers[selected].tool);
			};
			index++;
		}
		transform.Find("Program").Find("UndoBtn").GetComponent<Button_UI>().ClickFunc = () => {
			string codes = Codes(blueprint.workers[selected]);
			SetCrafter(blueprint.workers[selected].startPos, codes.Substring(0, Math.Max(0, codes.Length - 2)), blueprint.workers[selected].tool);
		};
		// Moves the start.
		string[] directions = { "L", "R", "U", "D" };
		for (int i = 0; i < directions.Length; i++) {
			Pathfinding.Pos step = steps[i];
			transform.Find("Program").Find("Start" + directions[i] + "Btn").GetComponent<Button_UI>().ClickFunc = () => {
				Pathfinding.Pos startPos = blueprint.workers[selected].startPos + step;
				if (recipe.IsInsideBounds(startPos)) { SetCrafter(startPos, Codes(blueprint.workers[selected]), blueprint.workers[selected].tool); }
			};
		}
		transform.Find("AddCrafterBtn").GetComponent<Button_UI>().ClickFunc = () => {
			blueprint.AddUnitCrafter(0, 0, string.Empty, Crafting.UnitCrafter.Tool.None);
			selected = blueprint.workers.Count - 1;
			Refresh();
		};
		transform.Find("ClearBtn").GetComponent<Button_UI>().ClickFunc = () => {
			blueprint.ClearUnitCrafters();
			Refresh();
		};
		transform.Find("SaveBtn").GetComponent<Button_UI>().ClickFunc = () => {
			if (!IsClosed()) { Tooltip_UI_Warning.ShowWarning("Each Worker must end where it started!", 1.5f); return; }
			blueprint.Name = transform.Find("NameInput").GetComponent<InputField>().text;
			if (editBlueprint == null) { blueprint.Save_File(); }
			else {
				editBlueprint.Name = blueprint.Name;
				editBlueprint.ClearUnitCrafters();
				foreach (Crafting.Blueprint.UnitCrafterBlueprint crafter in blueprint.workers) { editBlueprint.AddUnitCrafter(crafter); }
				editBlueprint.Update_File();
				// Buildings running it rebuild their instance on this.
				Event_Speaker.Broadcast(Event_Trigger.Blueprint_Changed, editBlueprint);
			}
			gameObject.SetActive(false);
		};
		// Saves the working copy as a new blueprint and leaves the edited one as it was.
		transform.Find("DuplicateBtn").GetComponent<Button_UI>().ClickFunc = () => {
			if (!IsClosed()) { Tooltip_UI_Warning.ShowWarning("Each Worker must end where it started!", 1.5f); return; }
			blueprint.Name = transform.Find("NameInput").GetComponent<InputField>().text;
			Crafting.Blueprint.Duplicate(blueprint);
			gameObject.SetActive(false);
		};
		gameObject.SetActive(false);
	}

	private void Show_Instance(Crafting.Recipe recipe, Crafting.Blueprint editBlueprint) {
		gameObject.SetActive(true);
		this.recipe = recipe;
		this.editBlueprint = editBlueprint;
		blueprint = new Crafting.Blueprint(recipe, editBlueprint == null ? string.Empty : editBlueprint.Name);
		if (editBlueprint != null) {
			foreach (Crafting.Blueprint.UnitCrafterBlueprint crafter in editBlueprint.workers) { blueprint.AddUnitCrafter(crafter); }
		}
		selected = 0;
		transform.Find("Title").GetComponent<Text>().text = (editBlueprint == null ? "NEW BLUEPRINT: " : "EDIT BLUEPRINT: ") + recipe.NameReadable;
		transform.Find("NameInput").GetComponent<InputField>().text = blueprint.Name;
		transform.Find("DuplicateBtn").gameObject.SetActive(editBlueprint != null);
		Refresh();
		Window_Handler.SendToTop(transform);
	}

	/// <summary>
	/// Redraws the crafter slots, named after their colours, and the blueprint's speed.
	/// </summary>
	private void Refresh() {
		List<Crafting.Blueprint.UnitCrafterBlueprint> crafters = blueprint.workers;
		foreach (Crafting.UnitCrafter.ColorCode colorCode in Enum.GetValues(typeof(Crafting.UnitCrafter.ColorCode))) {
			int index = Crafting.UnitCrafter.GetIndexFromColorCode(colorCode);
			Transform crafterTrans = transform.Find("Crafters").Find(colorCode.ToString());
			crafterTrans.gameObject.SetActive(index < crafters.Count);
			if (index >= crafters.Count) continue;
			Crafting.Blueprint.UnitCrafterBlueprint crafter = crafters[index];
			crafterTrans.Find("Color").GetComponent<Image>().color = Crafting.UnitCrafter.GetColor(colorCode);
			crafterTrans.Find("Selected").gameObject.SetActive(index == selected);
			crafterTrans.Find("Tool").GetComponent<Image>().sprite = Crafting.UnitCrafter.GetToolSprite(crafter.tool);
			crafterTrans.Find("Pos").GetComponent<Text>().text = crafter.startPos.Save();
			crafterTrans.Find("Actions").GetComponent<Text>().text = string.Join(", ", crafter.actions.FindAll(a => Crafting.Blueprint.ParseAction(a) != string.Empty).ConvertAll(Crafting.Blueprint.ActionToString).ToArray());
			crafterTrans.Find("Button").GetComponent<Button_UI>().ClickFunc = () => {
				selected = index;
				Refresh();
			};
			crafterTrans.Find("ToolBtn").GetComponent<Button_UI>().ClickFunc = () => {
				selected = index;
				SetCrafter(crafter.startPos, Codes(crafter), (Crafting.UnitCrafter.Tool)(((int)crafter.tool + 1) % Enum.GetValues(typeof(Crafting.UnitCrafter.Tool)).Length));
			};
			crafterTrans.Find("DeleteBtn").GetComponent<Button_UI>().ClickFunc = () => {
				crafters.RemoveAt(index);
				selected = 0;
				Refresh();
			};
		}
		// The program controls act on the selected crafter, so they need one.
		transform.Find("Program").gameObject.SetActive(crafters.Count > 0);
		transform.Find("AddCrafterBtn").gameObject.SetActive(crafters.Count < Enum.GetValues(typeof(Crafting.UnitCrafter.ColorCode)).Length);
		// The speed runs the program round and round, so it needs each walk to come back.
		Window_Crafter.ShowSpeed(transform.Find("Speed"), IsClosed() ? Crafting.GetBlueprintSpeed(blueprint) : null);
	}

	private void SetCrafter(Pathfinding.Pos startPos, string codes, Crafting.UnitCrafter.Tool tool) {
		Crafting.Blueprint.UnitCrafterBlueprint crafter = new Crafting.Blueprint.UnitCrafterBlueprint(startPos, Crafting.Blueprint.ParseActionList(codes), tool);
		if (WalkEnd(crafter) == null) { Tooltip_UI_Warning.ShowWarning("Workers cannot leave the Grid!", 1.5f); return; }
		blueprint.workers[selected] = crafter;
		Refresh();
	}

	private bool IsClosed() {
		return blueprint.workers.TrueForAll(crafter => WalkEnd(crafter) == crafter.startPos);
	}

	/// <summary>
	/// Where the crafter's program leaves it, or null if its walk leaves the recipe's grid. A jetpack
	/// jumps two cells, or one at the edge, as UnitCrafter does.
	/// </summary>
	private Pathfinding.Pos? WalkEnd(Crafting.Blueprint.UnitCrafterBlueprint crafter) {
		Pathfinding.Pos pos = crafter.startPos;
		foreach (Crafting.Blueprint.Action action in crafter.actions) {
			int move = action - Crafting.Blueprint.Action.Move_L, jump = action - Crafting.Blueprint.Action.Jetpack_L;
			if (move >= 0 && move < 4) { pos += steps[move]; }
			else if (jump >= 0 && jump < 4) {
				if (recipe.IsInsideBounds(pos + steps[jump] + steps[jump])) { pos += steps[jump] + steps[jump]; }
				else if (recipe.IsInsideBounds(pos + steps[jump])) { pos += steps[jump]; }
			}
			if (!recipe.IsInsideBounds(pos)) return null;
		}
		return pos;
	}

	/// <summary>
	/// The program as two-letter codes; the follow-up phases have none, as in the saves.
	/// </summary>
	private static string Codes(Crafting.Blueprint.UnitCrafterBlueprint crafter) {
		return string.Concat(crafter.actions.ConvertAll(Crafting.Blueprint.ParseAction).ToArray());
	}

	/// <summary>
	/// Makes a new blueprint for the recipe, or edits the given one.
	/// </summary>
	public static void Show(Crafting.Recipe recipe, Crafting.Blueprint blueprint = null) {
		instance.Show_Instance(recipe, blueprint);
	}

	public static void Edit(Crafting.Blueprint blueprint) {
		Show(blueprint.recipe, blueprint);
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the close-up crafter views that the InnerCrafter camera draws over crafters, labs, waste
/// disposals and the Main building's crafter slots. Show replaces a view that is already shown.
/// </summary>
public static class InnerCrafter_Handler {

	/// <summary>
	/// The render layer of the InnerCrafter camera: the first user layer.
	/// </summary>
	public static int layer;
	public static Transform pfUnitCrafter;

	private static Transform pfInnerCrafter;
	private static Dictionary<Building, InnerCrafter> innerCrafterDic;
	private static InnerCrafter[] innerCrafterMainArr;

	public static void Init_Static() {
		layer = 8;
		pfUnitCrafter = Resource_Loader.Load("pfUnitCrafter", null);
		pfInnerCrafter = Resource_Loader.Load("pfInnerCrafter", null);
		innerCrafterDic = new Dictionary<Building, InnerCrafter>();
		innerCrafterMainArr = new InnerCrafter[6];
	}

	/// <summary>
	/// The recipe map is scaled to the building's footprint. A building without a recipe shows
	/// nothing.
	/// </summary>
	public static void Show(Building building) {
		Crafting.Recipe recipe = building.GetRecipe();
		if (recipe == null) return;
		Hide(building);
		// Map cell (0,0) is drawn centred on the view's position, and cells are 10 units wide.
		float scale = (float)building.GetWidth() / recipe.mapWidth;
		Vector3 position = building.GetPosition() + new Vector3(5f * scale - 5f, 5f * scale - 5f);
		InnerCrafter innerCrafter = Spawn(position, new Vector3(scale, scale, 1f));
		innerCrafterDic[building] = innerCrafter;
		innerCrafter.Show(building);
	}

	public static void Hide(Building building) {
		InnerCrafter innerCrafter;
		if (innerCrafterDic.TryGetValue(building, out innerCrafter)) {
			innerCrafterDic.Remove(building);
			// A blueprint instance that outlives the view must stop redrawing it.
			if (building.GetBlueprintInstance() != null) {
				building.GetBlueprintInstance().Time_Tick_Late = null;
			}
			innerCrafter.Hide();
			Object.Destroy(innerCrafter.gameObject);
		}
	}

	public static void ShowMain(int slotIndex) {
		HideMain(slotIndex);
		innerCrafterMainArr[slotIndex] = Spawn(Building_Main.instance.GetInnerCrafterPosition(slotIndex), Building_Main.instance.GetInnerCrafterScale(slotIndex));
		innerCrafterMainArr[slotIndex].ShowMain(slotIndex);
	}

	public static void HideMain(int slotIndex) {
		if (innerCrafterMainArr[slotIndex] != null) {
			innerCrafterMainArr[slotIndex].Hide();
			Object.Destroy(innerCrafterMainArr[slotIndex].gameObject);
			innerCrafterMainArr[slotIndex] = null;
		}
	}

	private static InnerCrafter Spawn(Vector3 position, Vector3 scale) {
		Transform innerCrafterTransform = Object.Instantiate(pfInnerCrafter, position, Quaternion.identity);
		innerCrafterTransform.localScale = scale;
		return innerCrafterTransform.GetComponent<InnerCrafter>();
	}
}

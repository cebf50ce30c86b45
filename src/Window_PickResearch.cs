/*
 * On every Show, drops the previous rows and builds one row per uncompleted research for the given
 * lab. Each row's button holds that lab and that research, so a click sets the lab's research and
 * hides the window.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the research not yet completed; picking one sets it as the lab's research.
/// </summary>
public class Window_PickResearch : MonoBehaviour {
	private static Window_PickResearch instance;
	public Transform pfWindow_PickResearch_Item;

	private void Awake() {
		instance = this;
		// Closing only hides the window; Show rebuilds the list anyway.
		Window_Storage.SetupSceneWindow(transform, () => gameObject.SetActive(false));
		gameObject.SetActive(false);
	}

	private void Show_Instance(Building_Lab lab) {
		gameObject.SetActive(true);
		Transform container = transform.Find("Container").Find("Container");
		foreach (Transform child in container) { Destroy(child.gameObject); }
		int count = 0;
		foreach (Research.Single research in Research.researchList) {
			if (research.completed) continue;
			Transform researchTrans = Instantiate(pfWindow_PickResearch_Item);
			researchTrans.SetParent(container, false);
			// count grows only for rows that are shown, so completed research leaves no gap: the
			// third uncompleted one sits at -80.
			researchTrans.localPosition = new Vector3(0, -40 * count, 0);
			researchTrans.name = research.Name;
			researchTrans.Find("Name").GetComponent<Text>().text = research.NameReadable;
			researchTrans.Find("Sprite").GetComponent<Image>().sprite = Goods.GetSprite(research.goodsType);
			researchTrans.Find("Amount").GetComponent<Text>().text = "" + research.blueprintAmount;
			researchTrans.Find("Researchers").GetComponent<Text>().text = "" + Research.GetRequiredResearcherCount(research);
			// research and lab are captured per row; foreach gives each iteration its own
			// variable.
			researchTrans.Find("Button").GetComponent<Button_UI>().ClickFunc = () => {
				lab.SetResearchType(research);
				gameObject.SetActive(false);
			};
			count++;
		}
		// Rows are 40 high; the scrollbar appears from the sixth on.
		container.GetComponent<RectTransform>().sizeDelta = new Vector3(295, 40 * count);
		transform.Find("Scrollbar").gameObject.SetActive(count > 5);
	}

	public static void Show(Building_Lab lab) {
		instance.Show_Instance(lab);
	}

	public static void SendToTop() {
		Window_Handler.SendToTop(instance.transform);
	}
}

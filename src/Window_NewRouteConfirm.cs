using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks before a dragged route with several goods is built. One window at a time: another Show
/// replaces the route waiting in it.
/// </summary>
public class Window_NewRouteConfirm : MonoBehaviour {

	private static Window_NewRouteConfirm instance;
	public static Transform pfWindow_NewRouteConfirm {
		get { return GameHandler.instance.pfWindow_NewRouteConfirm; }
	}

	/// <summary>
	/// Forgets the window of the previous scene.
	/// </summary>
	public static void Init_Static() {
		instance = null;
	}

	private Building from;
	private Building to;
	private List<Goods> goodsList;

	private void MyAwake() {
		Window_Storage.SetupWindow(transform, Hide_Instance);
		transform.Find("CancelBtn").GetComponent<Button_UI>().ClickFunc = Hide_Instance;
		transform.Find("ConfirmBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
			// As GameHandler builds a route that needs no confirmation.
			new WorkerRoute(from, to, goodsList, WorkerRoute.Type.Normal, true, true, WorkerRoute.Tier.Worker);
			Hide_Instance();
		};
	}

	private void Show_Instance(Building from, Building to, List<Goods> goodsList) {
		this.from = from;
		this.to = to;
		this.goodsList = goodsList;
		transform.Find("From").GetComponent<Text>().text = from.Name;
		transform.Find("To").GetComponent<Text>().text = to.Name;
		Window_NewRoute.ShowGoodsSlots(transform, goodsList, null);
	}

	public static void Show(Building from, Building to, List<Goods> goods) {
		if (instance == null) {
			instance = Instantiate(pfWindow_NewRouteConfirm).gameObject.GetComponent<Window_NewRouteConfirm>();
			instance.MyAwake();
		}
		instance.Show_Instance(from, to, goods);
		Window_Handler.SendToTop(instance.transform);
	}

	private void Hide_Instance() {
		instance = null;
		Destroy(gameObject);
	}
}

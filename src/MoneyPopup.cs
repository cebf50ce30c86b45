using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup that rises and is destroyed after 1.5 seconds, paused or not: the day's net in the UI,
/// and Overlay_Delivery's payments in the world.
/// </summary>
public class MoneyPopup : MonoBehaviour {

    private float speed;
    private float timer = 1.5f;

    public static void SpawnPopup(Vector2 anchoredPosition, int amount) {
        RectTransform popup = (RectTransform)Instantiate(GameHandler.instance.pfMoneyPopup_UI);
        popup.SetParent(UICanvas.uiCanvas.transform, false);
        popup.anchoredPosition = anchoredPosition;
        Text text = popup.Find("Text").GetComponent<Text>();
        text.text = amount.ToString("+0;-0;0");
        text.color = amount < 0 ? new Color(1f, .25f, .25f) : new Color(.25f, 1f, .25f);
        Rise(popup, 20f);
    }

    /// <summary>
    /// speed is in the popup's local units per second.
    /// </summary>
    public static void Rise(Transform popup, float speed) {
        popup.gameObject.AddComponent<MoneyPopup>().speed = speed;
    }

    private void Update() {
        transform.localPosition += new Vector3(0, speed * Time.unscaledDeltaTime);
        timer -= Time.unscaledDeltaTime;
        if (timer <= 0) { Destroy(gameObject); }
    }
}

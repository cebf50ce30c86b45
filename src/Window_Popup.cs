using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scenario story popup. The text is typed out over writeTime seconds of real time, so it also
/// runs while the popup holds the clock paused.
/// </summary>
public class Window_Popup : MonoBehaviour {

    private static Window_Popup instance;

    private Text text;
    private string fullText;
    private float writeTime;
    private float shownTime;
    private bool pausedClock;

    private void Awake() {
        instance = this;
        text = transform.Find("Text").GetComponent<Text>();
        transform.Find("CloseBtn").GetComponent<Button_UI>().ClickFunc = () => {
            transform.Find("CloseBtn").GetComponent<Button_UI>().Manual_OnPointerExit();
            gameObject.SetActive(false);
            if (pausedClock) {
                pausedClock = false;
                Clock.Unpause();
            }
        };
        gameObject.SetActive(false);
    }

    private void Update() {
        shownTime += Time.unscaledDeltaTime;
        // Past writeTime (or with a writeTime of 0) the ratio stops at the whole text.
        text.text = fullText.Substring(0, Mathf.RoundToInt(fullText.Length * Mathf.Min(1f, shownTime / writeTime)));
    }

    public static void Show(string title, string text, int width, int height, bool pause, float writeTime) {
        instance.Show_Instance(title, text, width, height, pause, writeTime);
    }
    private void Show_Instance(string title, string text, int width, int height, bool pause, float writeTime) {
        gameObject.SetActive(true);
        transform.Find("BG").GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        UICanvas.Center(transform, width, height);
        Window_Handler.SendToTop(transform);
        transform.Find("Title").GetComponent<Text>().text = title;
        fullText = text;
        this.text.text = string.Empty;
        this.writeTime = writeTime;
        shownTime = 0f;
        if (pause) {
            // A locked pause: the speed keys can't resume the clock, only the close button.
            Clock.Pause();
            pausedClock = true;
        }
    }
}

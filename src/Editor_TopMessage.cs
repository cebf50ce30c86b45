using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hint line of the active editor mouse mode, shown by GameHandler.SetEditorMouseMode.
/// </summary>
public class Editor_TopMessage : MonoBehaviour {

    private static Editor_TopMessage instance;

    private void Awake() {
        instance = this;
        Hide();
    }

    public static void Show(string text) {
        instance.gameObject.SetActive(true);
        instance.transform.Find("Text").GetComponent<Text>().text = text;
    }

    public static void Hide() {
        instance.gameObject.SetActive(false);
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The current objective, shown on the game canvas until Objectives clears it.
/// </summary>
public class Window_Objectives : MonoBehaviour {

    private static Window_Objectives instance;

    private void Awake() {
        instance = this;
        gameObject.SetActive(false);
    }

    public static void ShowObjective(string objectiveText) {
        instance.gameObject.SetActive(true);
        instance.transform.Find("Text").GetComponent<Text>().text = objectiveText;
    }

    public static void HideObjective() {
        instance.gameObject.SetActive(false);
    }
}

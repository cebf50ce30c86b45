using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Yes/No question in front of the other windows. One object on each canvas that has
/// Window_Options; it starts hidden.
/// </summary>
public class Question_Dialog : MonoBehaviour {

    private static Question_Dialog instance;

    private void Awake() {
        instance = this;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The dialog hides before the answer's delegate runs, so the delegate may show it again.
    /// onNo may be null.
    /// </summary>
    public static void Show(string question, MyUtils.DelVoid onYes, MyUtils.DelVoid onNo = null) {
        Transform dialog = instance.transform;
        dialog.gameObject.SetActive(true);
        dialog.Find("Text").GetComponent<Text>().text = question;
        dialog.Find("YesBtn").GetComponent<Button_UI>().ClickFunc = () => {
            Hide();
            onYes();
        };
        dialog.Find("NoBtn").GetComponent<Button_UI>().ClickFunc = () => {
            Hide();
            if (onNo != null) onNo();
        };
        Window_Handler.SendToTop(dialog);
    }

    public static void Hide() {
        instance.gameObject.SetActive(false);
    }
}

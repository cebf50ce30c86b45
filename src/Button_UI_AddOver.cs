/*
 * Shows the child named Over while the pointer is over this Button_UI and hides it when the
 * pointer leaves.
 */
using UnityEngine;

public class Button_UI_AddOver : MonoBehaviour {
    private void Awake() {
        GameObject over = transform.Find("Over").gameObject;
        GetComponent<Button_UI>().MouseOverOnceFunc += () => over.SetActive(true);
        GetComponent<Button_UI>().MouseOutOnceFunc += () => over.SetActive(false);
    }
}

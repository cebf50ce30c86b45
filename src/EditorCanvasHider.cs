/*
 * Switches between editor and game interfaces when this canvas wakes. In editor mode it collapses
 * the named gameplay panels; otherwise it disables the sibling EditorCanvas.
 */
using UnityEngine;
using UnityEngine.UI;


public class EditorCanvasHider : MonoBehaviour {
  void Awake() {

    if (GameHandler.isInEditorMode) {
      // Zero scale hides a panel but keeps it active. Find returns null for a missing child name,
      // which would throw here.
      transform.Find("Buttons_Left").localScale = Vector3.zero;
      transform.Find("TopLeftBar").localScale = Vector3.zero;
      transform.Find("TopBar").localScale = Vector3.zero;
      transform.Find("Buttons_Right").localScale = Vector3.zero;

      transform.Find("LeftBar").localScale = Vector3.zero;

      transform.Find("Window_Objectives").localScale = Vector3.zero;
      transform.Find("Window_MiniContractList").localScale = Vector3.zero;

    } else {
      transform.parent.Find("EditorCanvas").GetComponent<Canvas>().enabled = false;
    }
  }
}

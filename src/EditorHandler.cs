/*
 * Holds editor zoom bounds, camera fields and a shared static scenario name; Awake does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorHandler : MonoBehaviour {
  private const int minZoom = 300;
  private const int maxZoom = 40;

  private float orthoTarget;
  private bool firstUpdate;

  public static string scenarioName;

  void Awake() {
  }
}

/*
 * Draws nothing but reports a hit for every raycast, so its area catches pointer input.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Events;
using UnityEngine.EventSystems;

using UnityEngine.UI;

public class Touchable : Graphic {


  public override bool Raycast(Vector2 sp, Camera eventCamera) {
    return true;
  }

  /// <summary>
  /// The empty override produces no vertices, so nothing is rendered.
  /// </summary>
  protected override void OnFillVBO(List<UIVertex> vbo) {

  }

}

/*
 * Same code as Touchable: it renders nothing, yet Raycast returns true for every point.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Events;
using UnityEngine.EventSystems;

using UnityEngine.UI;

public class Untouchable : Graphic {

  public override bool Raycast(Vector2 sp, Camera eventCamera) {
    return true;
  }

  /// <summary>
  /// No vertices are produced, so the graphic stays invisible.
  /// </summary>
  protected override void OnFillVBO(List<UIVertex> vbo) {

  }

}

/*
 * Copies the inspector's sorting layer name and order onto this object's MeshRenderer on Awake,
 * also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetSpriteSorting : MonoBehaviour {

    public string sortingLayerName;
    public int sortingOrder;

    void Awake() {
        Refresh();
    }

    void Refresh() {
        transform.GetComponent<MeshRenderer>().sortingLayerName = sortingLayerName;
        transform.GetComponent<MeshRenderer>().sortingOrder = sortingOrder;
    }
}

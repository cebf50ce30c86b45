/*
 * Keeps whichever GameObject carries this component alive across scene loads.
 */
using UnityEngine;

public class Dont_Destroy_On_Load : MonoBehaviour {

  void Awake() {
    DontDestroyOnLoad(transform.gameObject);
  }

}

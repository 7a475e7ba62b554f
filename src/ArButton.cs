/*
 * Deactivates its own GameObject as soon as it wakes, so it starts hidden.
 */
using UnityEngine;

public class ArButton : MonoBehaviour {

    private void Awake() {
        this.gameObject.SetActive(false);
    }

}

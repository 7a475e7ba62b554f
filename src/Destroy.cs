using UnityEngine;

public class Destroy : MonoBehaviour {
	// Use this for initialization
	void Awake () {
		// Destroys the object it is attached to as soon as it wakes.
		Destroy(gameObject);
	}
}

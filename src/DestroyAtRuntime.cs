using UnityEngine;

public class DestroyAtRuntime : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Removes the object on the first frame it runs.
		Destroy(gameObject);
	}
}

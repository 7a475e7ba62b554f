using UnityEngine;

public class DestroyOnDevice : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Always destroys the object on Start; nothing here checks the platform.
		Destroy(gameObject);
	}
}

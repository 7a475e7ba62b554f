/*
 * Removes its object on enable whenever offline mode is reported.
 */
using UnityEngine;

public class DestroyInOfflineMode : MonoBehaviour {

	void OnEnable () {
		if(NetworkManagerTorrinex.IsInOfflineMode()) {
			Destroy(gameObject);
		}
	}
}

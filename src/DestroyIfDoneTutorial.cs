/*
 * Removes its object on enable once the didTutorial key exists.
 */
using UnityEngine;

public class DestroyIfDoneTutorial : MonoBehaviour {
	void OnEnable() {
		if(PlayerPrefs.HasKey("didTutorial")) {
			Destroy(gameObject);
		}
	}
}

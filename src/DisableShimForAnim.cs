/*
 * Offers a public method that deactivates its own game object.
 */
using UnityEngine;

public class DisableShimForAnim : MonoBehaviour {

	public void Disable() {
		gameObject.SetActive(false);
	}
}

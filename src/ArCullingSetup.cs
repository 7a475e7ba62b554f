using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArCullingSetup : MonoBehaviour {
	[SerializeField] private Camera arCamera;
	private Matrix4x4 cullingMatrix;
	private bool cullingMatrixSet;

	// Each frame before rendering; OnPreCull would stop with the camera that Start removes.
	private void LateUpdate() {
		if (cullingMatrixSet) {
			// Pinning the culling matrix keeps culling from following later changes to arCamera's
			// projection.
			arCamera.cullingMatrix = cullingMatrix;
		}
	}

	/// <summary>
	/// Waits for the AR camera to settle, captures its culling matrix, then removes this camera.
	/// </summary>
	private IEnumerator Start() {
		yield return Util.WaitForSeconds(3.0f, 0.1f);
		cullingMatrix = gameObject.GetComponent<Camera>().cullingMatrix;
		cullingMatrixSet = true;
		Destroy(this.GetComponent<Camera>());
	}
}

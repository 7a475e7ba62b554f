using UnityEngine;

public class CullingTest : MonoBehaviour {
	[SerializeField] private bool screwUpCulling;

	/// <summary>
	/// Runs just before the camera culls, so the matrix set here covers this frame.
	/// </summary>
	void OnPreCull () {
		// An orthographic box 99999 units wide and deep, set back half its depth, so in practice
		// nothing is culled.
		if(screwUpCulling) {
			// create a culling matrix that is effectively infinitely large, but has the same position
			// as the camera (so no culling is done)
			GetComponent<Camera>().cullingMatrix = Matrix4x4.Ortho(-99999, 99999, -99999, 99999, 0.001f, 99999) *
				Matrix4x4.Translate(Vector3.forward * -99999 / 2f);
		}
		else {
			GetComponent<Camera>().ResetCullingMatrix();
		}
	}
}

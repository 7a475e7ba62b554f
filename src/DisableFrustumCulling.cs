using UnityEngine;

public class DisableFrustumCulling : MonoBehaviour {

	private Camera cam;
	private bool started;
	private Matrix4x4 cullingMatrix = Matrix4x4.identity;
	private Vector3 preCullPosition;
	private Quaternion preCullOrientation;
	
	// Use this for initialization
	void Start () {
		cam = GetComponent<Camera>();
	}

	void OnPreCull() {
		// The real pose is saved so OnPreRender can put it back before drawing.
		preCullPosition = transform.position;
		preCullOrientation = transform.rotation;

		// move the guy so it will cull
		transform.position = Vector3.up * 100;
		// Culling happens from 100 units up looking down, while rendering still uses the saved
		// pose.
		transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);
	}

	void OnPreRender() {
		// put camera back, so the change is only temporary
		transform.position = preCullPosition;
		transform.rotation = preCullOrientation;
	}
}

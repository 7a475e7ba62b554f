/*
 * Once this client joins a Photon room, it spawns a networked camera marker and copies this
 * object's position and rotation onto it each frame.
 */
using UnityEngine;

public class CameraMarkerMaker : Photon.PunBehaviour {
	Transform markerTransform;

	public override void OnJoinedRoom() {
		base.OnJoinedRoom ();
		var g = PhotonNetwork.Instantiate ("NetworkedCameraMarker", transform.position, transform.rotation, 0);
		markerTransform = g.transform;
	}

	void Update() {
		// match my transform to the networked marker transform
		if (markerTransform != null) {
			markerTransform.position = transform.position;
			markerTransform.rotation = transform.rotation;
		}
	}
}

/*
 * Spawns a sphere of calibration targets around the viewer and reports when all of them have been
 * cleared. SetUpNodes places the targets once in Start. LateUpdate keeps the guide centred under
 * the camera horizontally. DoneLoop polls until every target is inactive, and after that IsDone
 * returns true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ARCalibrationGuide : MonoBehaviour {

	[SerializeField] private GameObject nodeProto;
	[SerializeField] private float radius;
	[SerializeField] private float minSpacing;
	private bool isDone;

	private Camera _camera;
	private Camera camera {
		get {
			if (_camera == null) {
				_camera = Camera.main;
			}
			return _camera;
		}
	}

	private List<GameObject> nodes = new List<GameObject>();

	private void Start() {
		SetUpNodes();

		StartCoroutine(DoneLoop());
	}

	private void LateUpdate() {
		transform.position = new Vector3(camera.transform.position.x, transform.position.y, camera.transform.position.z);
	}

	private IEnumerator DoneLoop() {
		while(!isDone) {
			yield return Util.WaitForSeconds(1.0f, 0.1f);
			bool finish = true;
			foreach (var node in nodes) {
				if (node.activeSelf) {
					finish = false;
					break;
				}
			}

			if (finish) {
				isDone = true;
			}
		}
	}

	private void SetUpNodes() {
		Vector3 point;
		float circumference = 2.0f * Mathf.PI * radius;
		// The ring count comes from the full circumference. Radius 1 and minSpacing 0.5 give about
		// 6.28, so countX is 12 and rings fall every 15 degrees, from 0 (straight up) to 180
		// (straight down).
		int countX = Mathf.FloorToInt(circumference / minSpacing);
		float spacingX = 180.0f / countX;

		for(float angleY = 0.0f; angleY <= 180.0f; angleY += spacingX) {
			point = Vector3.up * radius;
			point = Quaternion.Euler(angleY, 0.0f, 0.0f) * point;

			// Scale according to angle
			point.y = 0.0f;

			// With y zeroed, point.magnitude is the ring's own radius, which is radius times the
			// sine of angleY, so rings near the poles get fewer targets. At angleY 0 it is 0, so
			// countZ is 0, spacingZ is infinite and the inner loop places a single target.
			float ringCircumference = 2.0f * Mathf.PI * point.magnitude;
			int countZ = Mathf.FloorToInt(ringCircumference / minSpacing);
			float spacingZ = 180.0f / countZ;

			for(float angleZ = 0.0f; angleZ < 360.0f; angleZ += spacingZ) {
				point = Vector3.up * radius;
				point = Quaternion.Euler(angleY, 0.0f, 0.0f) * point;
				point = Quaternion.Euler(0.0f, angleZ, 0.0f) * point;

				GameObject newNode = Instantiate(nodeProto, transform);
				newNode.SetActive(true);
				newNode.transform.position = transform.position + point;
				newNode.transform.rotation = Quaternion.LookRotation(-point);

				nodes.Add(newNode);
			} // z
		} // x
	}

	public bool IsDone() {
		return isDone;
	}

}

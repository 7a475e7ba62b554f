/*
 * A calibration target that fills its Image while the camera looks at it and deactivates itself
 * once full, which is the state ARCalibrationGuide polls for.
 */
using UnityEngine;
using UnityEngine.UI;

public class ARCalibrationNode : MonoBehaviour {

	[SerializeField] private float maxAngle;
	[SerializeField] private Image fillImage;


	private Camera _camera;
	private Camera camera {
		get {
			if (_camera == null) {
				_camera = Camera.main;
			}
			return _camera;
		}
	}

	private float startTime;
	private bool lookingAt = false;

	// Start is called before the first frame update
	void Start() {
		startTime = Time.time;
	}

	// Update is called once per frame
	void Update() {
		if (Time.time < startTime + 3.0f) {
			return;
		}
		// The node faces the guide's centre, so its negative forward matches the camera's forward
		// when the viewer looks at it from there. Input is ignored for the first three seconds.
		lookingAt = Vector3.Angle(camera.transform.forward, -transform.forward) <= maxAngle;

		if (lookingAt) {
			// At 2 per second it fills from empty in half a second. MoveTowards lands exactly on
			// 1, which the equality check below relies on; looking away decays the fill by Lerp
			// instead.
			fillImage.fillAmount = Mathf.MoveTowards(fillImage.fillAmount, 1.0f, 2.0f * Time.deltaTime);
		} else {
			fillImage.fillAmount = Mathf.Lerp(fillImage.fillAmount, 0.0f, 3.0f * Time.deltaTime);
		}

		if (fillImage.fillAmount == 1.0f) {
			this.gameObject.SetActive(false);
		}
	}
}

/*
 * Shakes a camera transform around its resting local pose for a set time, using Perlin noise
 * scaled by strength and faded by a settle curve. Awake records the resting pose, so
 * cameraTransform must be assigned before then. Both Shake and the coroutine do nothing in AR
 * mode.
 */
using UnityEngine;
using System.Collections;

public class CameraShake : MonoBehaviour {
    [SerializeField] Transform cameraTransform;

	[SerializeField] float maxLocalTranslation;
	[SerializeField] float maxLocalRotation;

	[SerializeField] AnimationCurve settleCurve;

	private Vector3 defaultPosition;
	private Quaternion defaultRotation;

	void Awake() {
		defaultPosition = cameraTransform.localPosition;
		defaultRotation = cameraTransform.localRotation;
	}

	public void Shake(float strength, float duration) {
		if (GameController.arMode) {
			return;
		}
		StartCoroutine (shake (strength, duration));
	}

	private IEnumerator shake(float strength, float duration) {
		if (GameController.arMode) {
			yield break;
		}
		// Strength is clamped to 0..1 and scales the configured maxima; e.g. strength 0.5 with
		// maxLocalTranslation 0.2 allows up to ±0.1 units.
		var maxPosition = Mathf.Lerp (0f, maxLocalTranslation, Mathf.Clamp01 (strength));
		var maxAngle = Mathf.Lerp (0f, maxLocalRotation, Mathf.Clamp01 (strength));
		var startTime = Time.time;
		var endTime = Time.time + duration;
		// Random offsets give each axis, and each shake, its own noise track.
		Vector3 perlinPositionOffsets = new Vector3 (Random.Range (0f, 100f), Random.Range (0f, 100f), Random.Range (0f, 100f));
		Vector3 perlinRotationOffsets = new Vector3 (Random.Range (0f, 100f), Random.Range (0f, 100f), Random.Range (0f, 100f));
        // A zero or negative duration skips the loop and only resets the pose.
        while (Time.time < endTime) {
			// Progress through the shake, from 0 to 1, selects the fade multiplier from the curve.
			var settleMultiplier = settleCurve.Evaluate (Mathf.InverseLerp (startTime, endTime, Time.time));

			// PerlinNoise gives about 0..1, which is mapped to ±max; multiplying time by 20 sets
			// how fast the noise changes.
			cameraTransform.localPosition = defaultPosition +
				new Vector3 (
					settleMultiplier * Mathf.Lerp (-maxPosition, maxPosition, Mathf.PerlinNoise (perlinPositionOffsets.x + Time.time * 20f, 0f)),
					settleMultiplier * Mathf.Lerp (-maxPosition, maxPosition, Mathf.PerlinNoise (perlinPositionOffsets.y + Time.time * 20f, 0f)),
					settleMultiplier * Mathf.Lerp (-maxPosition, maxPosition, Mathf.PerlinNoise (perlinPositionOffsets.z + Time.time * 20f, 0f))
				);
			// The noise rotation is applied on top of the resting rotation, not in place of it.
			cameraTransform.localRotation = Quaternion.Euler(
 					settleMultiplier * Mathf.Lerp (-maxAngle, maxAngle, Mathf.PerlinNoise (perlinRotationOffsets.x + Time.time * 20f, 0f)),
					settleMultiplier * Mathf.Lerp (-maxAngle, maxAngle, Mathf.PerlinNoise (perlinRotationOffsets.y + Time.time * 20f, 0f)),
					settleMultiplier * Mathf.Lerp (-maxAngle, maxAngle, Mathf.PerlinNoise (perlinRotationOffsets.z + Time.time * 20f, 0f))
				) * defaultRotation;

			yield return null;
		}

		// ensure reset to default
		cameraTransform.localPosition = defaultPosition;
		cameraTransform.localRotation = defaultRotation;
	}
}

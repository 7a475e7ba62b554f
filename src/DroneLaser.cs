/*
 * Draws a fading laser beam between two points. Show lays every line renderer from start to end at
 * its stored width, aims and plays the muzzle flash particles, and returns the object to the pool
 * after timeToLive. Update then shrinks the widths toward zero.
 */
using UnityEngine;

public class DroneLaser : MonoBehaviour {
	[SerializeField] LineRenderer[] lineRenderers;
	[SerializeField] float timeToLive;
	[SerializeField] GameObject muzzleFlash;

	private float[] defaultWidths;

	private void Awake() {
		defaultWidths = new float[lineRenderers.Length];
		for(int i=0; i<lineRenderers.Length; i++) {
			defaultWidths[i] = lineRenderers[i].widthMultiplier;
		}
	}

	public void Show(Vector3 startPoint, Vector3 endPoint) {
		for(int i=0; i<lineRenderers.Length; i++) {
			lineRenderers[i].positionCount = 2;
			lineRenderers[i].SetPosition(0, startPoint);
			lineRenderers[i].SetPosition(1, endPoint);
			lineRenderers[i].widthMultiplier = defaultWidths[i];
		}

		muzzleFlash.transform.position = startPoint;
		muzzleFlash.transform.rotation = Quaternion.LookRotation(endPoint - startPoint);
		foreach(ParticleSystem ps in muzzleFlash.GetComponentsInChildren<ParticleSystem>()) {
			ps.Play();
		}

		ObjectPoolManager.DestroyPooled(gameObject, timeToLive);
	}

	private void Update() {
		for(int i=0; i<lineRenderers.Length; i++) {
			// Widths drop by 1 per second, so a width of 0.5 vanishes after half a second.
			lineRenderers[i].widthMultiplier = Mathf.MoveTowards(lineRenderers[i].widthMultiplier, 0, 1 * Time.deltaTime);
		}
	}
}

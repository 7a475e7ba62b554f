/*
 * Keeps one persistent instance that holds the last captured texture, plus static flags for
 * whether any capture, and whether a good one, has been taken. The static methods go through the
 * instance set in Awake, and return null or do nothing before it exists.
 */
using UnityEngine;

public class CaptureManager : MonoBehaviour {
	static CaptureManager cm;

	static bool hasCapture, hasGoodCapture;

	// store this for repeated use if needed
	[SerializeField] Texture2D lastCapture;

	void Awake() {
		DontDestroyOnLoad (gameObject);
		cm = this;
		Reset ();
	}

	public static void Reset() {
		hasCapture = hasGoodCapture = false;
	}

	public static void Captured() {
		hasCapture = true;
	}

	public static void CapturedGood() {
		hasCapture = hasGoodCapture = true;
	}

	public static bool HasCapture() {
		return hasCapture;
	}

	public static bool HasGoodCapture() {
		return hasGoodCapture;
	}

	public static Texture2D LastCapture() {
		return cm != null ? cm.lastCapture : null;
	}

	public static void SaveCapture(RenderTexture target) {
		if (cm == null || target == null) {
			return;
		}

		// reset capture texture
		if (cm.lastCapture != null) {
			Destroy (cm.lastCapture);
		}
		cm.lastCapture = new Texture2D (target.width, target.height, TextureFormat.ARGB32, true);
		Rect r = new Rect (0, 0, target.width, target.height);
		// ReadPixels copies from the active render texture, so target is made active before the
		// read; Apply then uploads the copied pixels.
		RenderTexture.active = target;
		cm.lastCapture.ReadPixels (r, 0, 0, true);
		cm.lastCapture.Apply ();
		RenderTexture.active = null;
	}
}

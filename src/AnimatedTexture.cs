/*
 * Plays a sprite-sheet animation at 30 frames per second on the renderer's main texture while
 * scrolling it horizontally.
 */
using UnityEngine;

public class AnimatedTexture : MonoBehaviour {

	[SerializeField] private Transform scaleObject;
	[SerializeField] private int uvAnimationTileX = 2;
	[SerializeField] private int uvAnimationTileY = 2;
	[SerializeField] private float scrollSpeed = 1.0f;
	private float framesPerSecond = 30.0f;

	void Update() {
		// For a 2 by 2 sheet at time 1.1 s, frame 33 % 4 = 1 gives column 1 and row 0. Offset x is
		// then 0.5 plus the scroll, and y is 1 - 0.5 - 0 = 0.5. Rows count down from the top
		// because the UV origin is at the bottom left.
		int index = (int)(Time.time * framesPerSecond);
		index = index % (uvAnimationTileX * uvAnimationTileY);

		Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);

		float scale = scaleObject.transform.localScale.x;

		int wArea = index % uvAnimationTileX;
		int hArea = index / uvAnimationTileX;
		var offset = new Vector2(wArea * size.x + Time.time * scrollSpeed, 1.0f - size.y - hArea * size.y);


		// Horizontal tiling is multiplied by scaleObject's x scale, so the tiling grows with that
		// object's width.
		var s = new Vector2(size.x * scale, size.y);
		gameObject.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
		gameObject.GetComponent<Renderer>().material.SetTextureScale("_MainTex", s);
	}
}

/*
 * Sizes a ring to a radius and hides it when the radius is zero or negative, while keeping its
 * line width and texture tiling in step.
 */
using UnityEngine;

public class SafeAreaLine : MonoBehaviour {

    [SerializeField]
    public int segments = 36;

    public void SetRadius(float radius) {
        if (radius <= 0f) {
            transform.localScale = Vector3.zero;
        } else {
            transform.localScale = Vector3.one * radius;
            // The tiling follows the rounded radius: radius 4 gives 0.5 and a line width of 0.2.
            float textureScale = 0.125f * Mathf.Round(radius);
            float width = 0.8f / radius;
            LineRenderer lineRenderer = GetComponentInChildren<LineRenderer>();
            // This writes to the shared material, so every renderer using it gets this tiling.
            lineRenderer.sharedMaterial.SetTextureScale("_MainTex", new Vector2(textureScale, 1f));
            lineRenderer.startWidth = lineRenderer.endWidth = width;
        }
    }

}

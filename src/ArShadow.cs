/*
 * Projects a shadow for a connected renderer by mapping the renderer's position through the
 * published virtual-to-AR matrix. The projector points along the mapped down direction and is
 * pulled back by a vertical offset. A dynamic shadow is repositioned every frame, while a static
 * one keeps the pose set on connection. The shadow destroys itself once its renderer is gone.
 */
using UnityEngine;

public class ArShadow : MonoBehaviour
{
    [SerializeField]
    private Projector projector;
    [SerializeField]
    private float verticalOffset = 0.5f; // bias shadow down (lerp to ar plane)

    [SerializeField]
    private Renderer connectedRenderer;

    private const float referenceShadowSize = 0.05f; // scaling factor for shadows

    public void ConnectRenderer(Renderer r, bool dynamic, float size)
    {
        if (r == null)
            return;

        connectedRenderer = r;
        this.dynamic = dynamic;

        // MultiplyPoint3x4 applies only the affine part of the matrix, which is enough for the
        // rotation, scale and translation it holds.
        transform.position = ArPlaySurface.matrix.MultiplyPoint3x4(connectedRenderer.transform.position);
        transform.rotation = Quaternion.LookRotation(ArPlaySurface.matrix.MultiplyVector(Vector3.down));

        // Forward is the projection direction, so subtracting moves the projector verticalOffset
        // back, away from the surface.
        transform.position -= transform.forward * verticalOffset;

        // For example, a size of 10 gives an orthographic size of 0.5.
        projector.orthographicSize = size * referenceShadowSize;
    }

    bool dynamic = false;

    private void LateUpdate()
    {
        // destroy if owner destroyed or otherwise missing
        if (connectedRenderer == null)
        {
            Destroy(gameObject);
            return;
        }

        // sync enabling / disabling
        if (projector.enabled != connectedRenderer.enabled)
            projector.enabled = connectedRenderer.enabled;

        // move shadows
        if (dynamic)
        {
            transform.position = ArPlaySurface.matrix.MultiplyPoint3x4(connectedRenderer.transform.position);
            transform.rotation = Quaternion.LookRotation(ArPlaySurface.matrix.MultiplyVector(Vector3.down));

            transform.position -= transform.forward * verticalOffset;
        }
    }
}

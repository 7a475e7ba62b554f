using UnityEngine;

/// <summary>
/// The arena in virtual space. Once placement is final it gives the matrix from its own basis to the
/// placed basis, and moves its bases (objects drawn without the AR shader) into AR space.
/// </summary>
public class StaticPlaySurface : MonoBehaviour
{
    // The virtual basis: the origin corner and the ends of the forward and right edges.
    [SerializeField]
    private Transform origin;
    [SerializeField]
    private Transform forward;
    [SerializeField]
    private Transform right;
    [SerializeField]
    private Transform[] bases;

    public Matrix4x4 GetMatrix(Transform origin, Transform forward, Transform right)
    {
        return Basis(origin, forward, right) * Basis(this.origin, this.forward, this.right).inverse;
    }

    // Position at the origin, facing along the forward edge, scaled by the length of the right edge.
    private static Matrix4x4 Basis(Transform origin, Transform forward, Transform right)
    {
        Vector3 toForward = forward.position - origin.position;
        Vector3 toRight = right.position - origin.position;
        return Matrix4x4.TRS(origin.position, Quaternion.LookRotation(toForward, Vector3.Cross(toForward, toRight)), Vector3.one * toRight.magnitude);
    }

    public void MoveBases(Matrix4x4 virtualToAr)
    {
        foreach (Transform b in bases)
        {
            b.position = virtualToAr.MultiplyPoint3x4(b.position);
            b.rotation = Quaternion.LookRotation(virtualToAr.MultiplyVector(b.forward), virtualToAr.MultiplyVector(b.up));
            b.localScale *= virtualToAr.MultiplyVector(Vector3.right).magnitude;
        }
    }
}

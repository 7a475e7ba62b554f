// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// The fixed play surface used when AR tracking is not placing the arena.
/// </summary>
public class StaticPlaySurface : MonoBehaviour
{
    public Matrix4x4 GetMatrix(Transform origin, Transform forward, Transform right) { throw new System.NotImplementedException("SKELETON"); }

    public void MoveBases(Matrix4x4 virtualToAr) { throw new System.NotImplementedException("SKELETON"); }
}

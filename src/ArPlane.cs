// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// Shows one detected AR plane.
/// </summary>
public class ArPlane : MonoBehaviour
{
    public static bool showPlanes = true;
}

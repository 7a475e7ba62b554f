// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// Follows the observed player; Instance is null while no player is followed.
/// </summary>
public class FollowPlayer : MonoBehaviour
{
    public static FollowPlayer Instance() { throw new System.NotImplementedException("SKELETON"); }
}

// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// Briefly reveals players who fire.
/// </summary>
public class VisibilityController : MonoBehaviour
{
    public static void AddFlash(NetworkedPlayer player, Vector3 position, float delay, float duration) { throw new System.NotImplementedException("SKELETON"); }
}

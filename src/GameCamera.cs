// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// The in-match camera that follows the observed player.
/// </summary>
public class GameCamera : MonoBehaviour
{
    public static Camera Instance() { throw new System.NotImplementedException("SKELETON"); }

    public void TearDown() { throw new System.NotImplementedException("SKELETON"); }
}

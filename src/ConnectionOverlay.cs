// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// The connecting / loading overlay.
/// </summary>
public class ConnectionOverlay : MonoBehaviour
{
    public static ConnectionOverlay Instance() { throw new System.NotImplementedException("SKELETON"); }

    public void HideAll() { throw new System.NotImplementedException("SKELETON"); }
}

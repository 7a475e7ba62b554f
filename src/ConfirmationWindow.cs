// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// A one-button message window.
/// </summary>
public class ConfirmationWindow : MonoBehaviour
{
    public static ConfirmationWindow Instance() { throw new System.NotImplementedException("SKELETON"); }

    public void Open(string message) { throw new System.NotImplementedException("SKELETON"); }
}

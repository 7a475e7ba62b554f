// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// Turns AR mode on and off.
/// </summary>
public class ArModeButton : MonoBehaviour
{
    public void OnPressed() { throw new System.NotImplementedException("SKELETON"); }
}

// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// The AR match UI: placement prompt and quit.
/// </summary>
public class ArUIController : MonoBehaviour
{
    public static ArUIController Instance
    {
        get { throw new System.NotImplementedException("SKELETON"); }
    }

    public bool IsWaitingForPlacement() { throw new System.NotImplementedException("SKELETON"); }

    public void OnQuitPressed() { throw new System.NotImplementedException("SKELETON"); }
}

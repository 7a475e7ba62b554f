// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// Leaves AR mode.
/// </summary>
public class ArModeController : MonoBehaviour
{
    public static ArModeController Instance
    {
        get { throw new System.NotImplementedException("SKELETON"); }
    }

    public void QuitArMode() { throw new System.NotImplementedException("SKELETON"); }
}

// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// What the device back key does on a screen.
/// </summary>
public class BackButton : MonoBehaviour
{
    public virtual void Press() { throw new System.NotImplementedException("SKELETON"); }
}

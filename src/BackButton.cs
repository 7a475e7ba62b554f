using UnityEngine;

/// <summary>
/// What the device back key does on a screen. This build has no back key, so only the screen's
/// own button calls Press.
/// </summary>
public class BackButton : MonoBehaviour
{
    public virtual void Press()
    {
    }
}

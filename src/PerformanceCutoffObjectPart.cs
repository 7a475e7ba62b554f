using UnityEngine;

public class PerformanceCutoffObjectPart : MonoBehaviour
{
    /// <summary>
    /// Must Be set.
    /// </summary>
    PerformanceCutoffObject parent;

    /// <summary>
    /// Also finds a PerformanceCutoffObject on this same object. If none is found, the visibility
    /// callbacks do nothing.
    /// </summary>
    void Awake()
    {
        parent = GetComponentInParent<PerformanceCutoffObject>();
    } 

    /// <summary>
    /// Applies a pending quality switch as soon as visibility changes, without waiting for Update.
    /// </summary>
    void OnBecameVisible()
    {
        if( parent != null )
        {
            parent.UpdateQualityLevel();
        }
    }

    /// <summary>
    /// OnBecameInvisible is called when the renderer is no longer visible by any camera.
    /// </summary>
    void OnBecameInvisible()
    {
        if (parent != null)
        {
            parent.UpdateQualityLevel();
        }
    }
}

/*
 * Swaps child objects between low and high quality sets. All instances follow the shared static
 * useLowQualityObjects flag. Each instance caches the mode it last applied and toggles its
 * children only when the flag differs. This check runs every Update and also when
 * PerformanceCutoffObjectPart calls it on visibility changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class PerformanceCutoffObject : MonoBehaviour
{
    public static bool useLowQualityObjects = true;
    private bool usingLowQualityObjects = true;

    List<GameObject> parts_low = new List<GameObject>(), parts_high = new List<GameObject>();
    
    void Awake()
    {
        // Only direct children are enumerated. Any child whose name contains "_low" is low
        // quality, and every other child is high quality.
        foreach(Transform t in transform)
        {
            if( t == transform) { continue; }

            if(t.name.Contains("_low"))
            {
                parts_low.Add(t.gameObject);
            }
            else
            {
                parts_high.Add(t.gameObject);
            }
        }

        foreach( GameObject go in parts_low)
        {
            go.SetActive( true );
        }

        foreach( GameObject go in parts_high )
        {
            go.SetActive( false);
        }

        // Starts in low mode whatever the static flag says, so a false flag is applied on the
        // first Update.
        usingLowQualityObjects = true;
    }

    void Update()
    {
        UpdateQualityLevel();
    }

    /// <summary>
    /// Check the qual level. If it is different, swap them out!
    /// </summary>
    public void UpdateQualityLevel()
    {
        if( usingLowQualityObjects != useLowQualityObjects)
        {
            foreach(GameObject go in parts_low)
            {
                go.SetActive( useLowQualityObjects);
            }

            foreach( GameObject go in parts_high)
            {
                go.SetActive( ! useLowQualityObjects );
            }

            usingLowQualityObjects = useLowQualityObjects;
        }
    }
}

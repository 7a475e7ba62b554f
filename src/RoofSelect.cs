/*
 * Disables every collider on this object and its children when the scene starts.
 */
using UnityEngine;

public class RoofSelect : MonoBehaviour
{
    void Start()
    {
        Collider[] cols = GetComponentsInChildren<Collider>();
        foreach(var col in cols)
        {
            col.enabled = false;
        }
    }
}

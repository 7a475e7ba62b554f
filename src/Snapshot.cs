/*
 * Records this object's direct children so that subclasses can hide and show them as a group, and
 * forces all child lights on.
 */
using System.Collections.Generic;
using UnityEngine;

public class Snapshot : MonoBehaviour
{

    /// <summary>
    /// This stays empty until CollectContents runs, so Hide and Show do nothing before that.
    /// </summary>
    private List<Transform> contents = new List<Transform>();

    protected void CollectContents() {
        // Iterating a Transform visits only direct children; calling this again appends them a
        // second time.
        foreach (Transform t in transform) {
            if (t != transform) {
                contents.Add(t);
            }
        }

        // Searches all descendants, inactive ones included, and turns each light and its object
        // on.
        Light[] lights = GetComponentsInChildren<Light>(true);
        foreach (Light light in lights) {
            light.gameObject.SetActive(true);
            light.enabled = true;
        }
    }

    protected void HideContents() {
        foreach (Transform t in contents) {
            t.gameObject.SetActive(false);
        }
    }

    protected void ShowContents() {
        foreach (Transform t in contents) {
            t.gameObject.SetActive(true);
        }
    }
    
}

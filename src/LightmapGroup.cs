/*
 * Serialized holder for an integer index and a scale that defaults to -1.
 */
using UnityEngine;

public class LightmapGroup : MonoBehaviour {
    public int index;
    public float scale = -1f;
}

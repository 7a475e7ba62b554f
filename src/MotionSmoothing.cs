/*
 * Copies a Slider's value into a static field, first in Awake, then on each change.
 */
using UnityEngine;
using UnityEngine.UI;

public class MotionSmoothing : MonoBehaviour {

    public static float value;

    void Awake()
    {
        value = GetComponent<Slider>().value;
    }

    public void OnValueChange(float val)
    {
        value = val;
    }
}

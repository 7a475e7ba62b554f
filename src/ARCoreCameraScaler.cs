/*
 * Writes the tracked camera's local position back through TransformPoint every frame.
 * TransformPoint and InverseTransformPoint return their input unchanged, and SetOffset stores its
 * argument scaled by 30 in a shared static field.
 */
using UnityEngine;
using UnityEngine.SpatialTracking;


[RequireComponent(typeof(TrackedPoseDriver))]

public class ArCoreCameraScaler : MonoBehaviour {

    public static void SetOffset(Vector3 untransformedOffset) {
        offset = untransformedOffset * 30.0f;
    }

    // Update is called once per frame
    void Update() {
        transform.localPosition = TransformPoint(transform.localPosition);
    }

    private static Vector3 offset = Vector3.zero;

    public static Vector3 TransformPoint(Vector3 pt) {
        return pt;
    }
    public static Vector3 InverseTransformPoint(Vector3 pt) {
        return pt;
    }

}

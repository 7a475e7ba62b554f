/*
 * Drives the ARCore session each frame. It watches for session errors and quits through
 * ArUIController after an Android toast. It keeps the screen awake only while tracking, and spawns
 * one plane-visualizer prefab, parented here, for each plane reported as new.
 */
using UnityEngine;
using GoogleARCore;
using GoogleARCore.Examples.Common;
using System.Collections.Generic;

public class ARCoreController : MonoBehaviour {
    [SerializeField] private GameObject TrackedPlanePrefab;
    private bool m_IsQuitting = false;
    private List<DetectedPlane> m_NewPlanes = new List<DetectedPlane>();
    private List<DetectedPlane> m_AllPlanes = new List<DetectedPlane>();
    private float enabledTime;

    private void OnEnable() {
        m_IsQuitting = false;

        enabledTime = Time.time;
    }

    public void Update() {

        // Errors are checked only once a second has passed since OnEnable; before that, a
        // non-tracking status only takes the early return below.
        if (Time.time > enabledTime + 1.0f) {
            _QuitOnConnectionErrors();
        }

        if (Session.Status != SessionStatus.Tracking) {
            // While not tracking, the screen may sleep after 15 seconds and an error is logged
            // every frame.
            Screen.sleepTimeout = 15;
            Util.LogErrorFormat("Session status is {0}", Session.Status);
            return;

        } else {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        // The New filter returns only planes first detected this frame, so a plane gets a
        // visualizer once rather than every frame.
        Session.GetTrackables<DetectedPlane>(m_NewPlanes, TrackableQueryFilter.New);

        for(int i = 0; i < m_NewPlanes.Count; i++) {
            GameObject planeObject = Instantiate(TrackedPlanePrefab, Vector3.zero, Quaternion.identity, this.transform);
            DetectedPlaneVisualizer visualizer = planeObject.GetComponent<DetectedPlaneVisualizer>();
            visualizer.Initialize(m_NewPlanes[i]);
        }
    }

    private void _QuitOnConnectionErrors() {
        // m_IsQuitting limits the toast and quit to once per enable; OnEnable clears it.
        if (m_IsQuitting)  {
            return;
        }

        // The permission case is tested before the general IsError check so that it gets its own
        // message.
        if (Session.Status == SessionStatus.ErrorPermissionNotGranted) {
            _ShowAndroidToastMessage("Camera permission is needed to run this application.");
            m_IsQuitting = true;

            ArUIController.Instance.OnQuitPressed();
        }
        else if (Session.Status.IsError()) {
            _ShowAndroidToastMessage("ARCore encountered a problem connecting.  Please start the app again.");
            m_IsQuitting = true;
            ArUIController.Instance.OnQuitPressed();
        }
    }

    private void _ShowAndroidToastMessage(string message) {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        if (unityActivity != null) {
            AndroidJavaClass toastClass = new AndroidJavaClass("android.widget.Toast");
            unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
                // makeText has to run on the Android UI thread; a duration of 0 is
                // Toast.LENGTH_SHORT.
                AndroidJavaObject toastObject = toastClass.CallStatic<AndroidJavaObject>("makeText", unityActivity, message, 0);
                toastObject.Call("show");
            }));
        }
    }
}

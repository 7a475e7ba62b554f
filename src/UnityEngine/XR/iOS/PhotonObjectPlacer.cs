/*
 * Hit-tests from the screen centre against detected AR planes. It moves m_HitTransform to the
 * first hit's pose, then network-instantiates "NetworkedARMarker" at that pose. Place is throttled
 * to one successful placement per 0.2 seconds. HitTestWithResultType reports whether a hit was
 * found, and Place walks result types in priority order until one succeeds.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine.XR.iOS {
    public class PhotonObjectPlacer : MonoBehaviour
    {
          public Transform    m_HitTransform;
          private float       nextPlacementTime;
          public float        maxRayDistance          = 30.0f;
          public LayerMask    collisionLayer          = 1 << 10;  //ARKitPlane layer

          private bool HitTestWithResultType (ARPoint point, ARHitTestResultType resultTypes)
          {
                List<ARHitTestResult> hitResults = UnityARSessionNativeInterface.GetARSessionNativeInterface ().HitTest (point, resultTypes);
                if (hitResults.Count > 0) {
                      // Only the first hit is used, because the loop returns on its first pass.
                      foreach (var hitResult in hitResults) {
                            Util.Log ("Got hit!");
                            m_HitTransform.position = UnityARMatrixOps.GetPosition (hitResult.worldTransform);
                            m_HitTransform.rotation = UnityARMatrixOps.GetRotation (hitResult.worldTransform);
                            Util.Log (string.Format ("x:{0:0.######} y:{1:0.######} z:{2:0.######}", m_HitTransform.position.x, m_HitTransform.position.y, m_HitTransform.position.z));
                            return true;
                      }
                }
                return false;
          }

          public void Place()
          {
                // nextPlacementTime starts at zero, so the first call is never throttled.
                if (m_HitTransform != null && Time.time >= nextPlacementTime)
                {
                      // The screen centre becomes viewport (0.5, 0.5). On a 1080×1920 screen,
                      // (540, 960) maps there. This gives the normalised coordinates that ARPoint
                      // is filled with.
                      var screenPosition = Camera.main.ScreenToViewportPoint(new Vector2 (Screen.width/2, Screen.height/2));
                      ARPoint point = new ARPoint {
                            x = screenPosition.x,
                            y = screenPosition.y
                      };

                      // prioritize reults types
                      ARHitTestResultType[] resultTypes = {
                          ARHitTestResultType.ARHitTestResultTypeExistingPlaneUsingExtent,
                      };

                      // Earlier entries in the array win, and further types would only be tried
                      // after a miss.
                      foreach (ARHitTestResultType resultType in resultTypes)
                      {
                          if (HitTestWithResultType (point, resultType))
                          {
                                PhotonNetwork.Instantiate("NetworkedARMarker", m_HitTransform.position, m_HitTransform.rotation, 0); //this is the marker that the beacon sits on
                                // A placement at 5.0 seconds blocks calls until 5.2 seconds.
                                // Misses do not start the delay.
                                nextPlacementTime = Time.time + 0.2f;

                                return;
                          }
                      }
                }
          }
    }
}

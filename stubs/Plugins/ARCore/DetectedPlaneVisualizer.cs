// Stand-in for GoogleARCore's example DetectedPlaneVisualizer (draws a detected plane; there are none).
using UnityEngine;

namespace GoogleARCore.Examples.Common
{
    public class DetectedPlaneVisualizer : MonoBehaviour
    {
        public void Initialize(DetectedPlane plane)
        {
        }
    }
}

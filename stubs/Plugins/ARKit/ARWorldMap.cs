// Stand-in for the Unity ARKit plugin: ARWorldMap (a device without AR never produces one).
namespace UnityEngine.XR.iOS
{
    public class ARWorldMap
    {
        private ARWorldMap()
        {
        }

        public Vector3 center
        {
            get { return Vector3.zero; }
        }

        public Vector3 extent
        {
            get { return Vector3.zero; }
        }

        public byte[] SerializeToByteArray()
        {
            return new byte[0];
        }
    }
}

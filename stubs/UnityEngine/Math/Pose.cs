// Stand-in for Unity: UnityEngine.Pose (a position and a rotation, as AR hits report them).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;
    }
}

// Stand-in for the Unity ARKit plugin: UnityARMatrixOps (pose of a hit-test matrix).
namespace UnityEngine.XR.iOS
{
    public static class UnityARMatrixOps
    {
        public static Vector3 GetPosition(Matrix4x4 matrix)
        {
            return new Vector3(matrix.m03, matrix.m13, matrix.m23);
        }

        public static Quaternion GetRotation(Matrix4x4 matrix)
        {
            return Quaternion.LookRotation(matrix.MultiplyVector(Vector3.forward), matrix.MultiplyVector(Vector3.up));
        }
    }
}

using UnityEngine;

namespace Host
{
    // The AR prefabs that PhotonNetwork instantiates: each player's ArClient (ArMatchManager) and the marker that
    // stands for a player's camera once a room is joined in the AR scene (CameraMarkerMaker). The ARKit placer's
    // NetworkedARMarker needs a hit test, which never finds anything on this device.
    public static partial class Prefabs
    {
        static partial void RegisterAr()
        {
            Resources.Register("ArClient", () =>
            {
                GameObject go = Build.Object("ArClient");
                go.AddComponent<PhotonView>();
                go.AddComponent<ArClient>();
                return go;
            });
            Resources.Register("NetworkedCameraMarker", () =>
            {
                GameObject go = Build.Object("NetworkedCameraMarker");
                go.AddComponent<PhotonView>();
                go.AddComponent<MeshRenderer>();
                return go;
            });
        }
    }
}

// Stand-in for Photon PUN classic: ConnectionState (PhotonNetwork.connectionState).
public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    InitializingApplication
}

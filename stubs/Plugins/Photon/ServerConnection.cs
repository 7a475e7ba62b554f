// Stand-in for Photon PUN classic: ServerConnection (PhotonNetwork.Server).
public enum ServerConnection
{
    MasterServer,
    GameServer,
    NameServer
}

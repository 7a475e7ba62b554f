// Stand-in for Photon PUN classic: ClientState (PhotonNetwork.connectionStateDetailed), the states this stand-in goes through.
public enum ClientState
{
    PeerCreated,
    ConnectingToMasterserver,
    ConnectedToMaster,
    JoinedLobby,
    Joining,
    Joined,
    Leaving,
    Disconnected
}

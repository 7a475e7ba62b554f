// Stand-in for Photon PUN classic: PhotonTargets (who receives an RPC).
public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered
}

/*
 * Reconnects the network through NetworkManagerTorrinex when clicked, and shows a connecting
 * prompt. Both prompts are hidden once the master server is reached or a lobby is joined.
 */
using Photon;
using UnityEngine;

public class PhotonConnectButton : PunBehaviour
{
    [SerializeField]
    private GameObject connectivityPrompt = null;
    [SerializeField]
    private GameObject connectingPrompt = null;

    public void OnClick()
    {
        NetworkManagerTorrinex.Instance().Disconnect();
        NetworkManagerTorrinex.Instance().Connect();
        connectingPrompt.SetActive(true);
    }

    public override void OnConnectedToMaster()
    {
        connectivityPrompt.SetActive(false);
        connectingPrompt.SetActive(false);
    }

    public override void OnJoinedLobby()
    {
        connectivityPrompt.SetActive(false);
        connectingPrompt.SetActive(false);
    }
}

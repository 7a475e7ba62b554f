// Stand-in for Photon PUN classic: PhotonHandler (the hidden per-frame object that delivers online-mode callbacks).
using UnityEngine;

internal sealed class PhotonHandler : MonoBehaviour
{
    private void Update()
    {
        PhotonNetwork.RunPending();
    }
}

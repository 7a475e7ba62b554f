/*
 * A rotating networked pickup that only the master client may award. The local player's trigger
 * sends RequestUse to the master. The master applies the pickup type to every copy of that player,
 * destroys the pickup for all, and asks the arena to spawn another.
 */
using UnityEngine;

public class Pickup : Photon.MonoBehaviour
{
    public string prefabPath;
    [SerializeField]
    private PickupType pickupType;
    [SerializeField]
    private GameObject spawnEffect;

    private bool used;

    private void OnTriggerEnter(Collider c)
    {
        NetworkedPlayer np;
        if (ColliderDictionaryManager.Instance.TryGet(c, out np))
        {
            // Only the client that owns the touching player sends a request, so each touch yields
            // one request.
            if (np != null && np.photonView.isMine)
            {
                photonView.RPC("RequestUse", PhotonTargets.MasterClient, np.photonView.viewID);
                PhotonNetwork.SendOutgoingCommands();
            }
        }
    }

    void Start()
    {
        if (spawnEffect != null)
        {
            Instantiate(spawnEffect, transform.position, transform.rotation);
        }
    }

    void Update()
    {
        // Spins at 90 degrees per second.
        transform.Rotate(Vector3.up, 90.0f * Time.deltaTime);
    }

    [PunRPC]
    void Destroy()
    {
        if (photonView.isMine)
        {
            // The owner removes the networked object, and other clients destroy their local copy.
            PhotonNetwork.Destroy(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    [PunRPC]
    void RequestUse(int playerId)
    {
        // Several players can request the same pickup before the destroy arrives, so used lets
        // only the first one be applied.
        if (used) { return; }
        if (!PhotonNetwork.isMasterClient) { return; }

        PhotonView pv = PhotonView.Find( playerId );
        if (pv != null)
        {
            pv.RPC("ApplyPickup", PhotonTargets.All, (int)pickupType);
            // Buffered, so clients joining later also remove the pickup.
            photonView.RPC("Destroy", PhotonTargets.AllBuffered);
            used = true;

            Arena.Current().photonView.RPC("SpawnNewPickup", PhotonTargets.All);

            PhotonNetwork.SendOutgoingCommands();
        }
    }

    public static void KillAllPickups()
    {
        var allPickups = FindObjectsOfType<Pickup>();
        foreach (var p in allPickups)
        {
            // Only owned pickups send the Destroy RPC, so each pickup is removed once.
            if (p.photonView.isMine)
            {
                p.photonView.RPC("Destroy", PhotonTargets.All);
            }
        }
    }
}

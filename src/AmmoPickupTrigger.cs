/*
 * An ammo pickup zone that gives ammo to the local player once per visit. Enters and exits are
 * counted per NetworkedPlayer. A player whose several colliders overlap the trigger gets ammo only
 * on the first enter, and again only after every contact has left. Enable and Disable move the
 * trigger into or out of place instead of deactivating it.
 */
using System.Collections;
using System.Collections.Generic;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

public class AmmoPickupTrigger : WorldPickupTrigger {

    [SerializeField] AmmoPickup ammoPickup;

    /// <summary>
    /// Counts how many of each local player's colliders are currently inside the trigger; an entry
    /// exists only while its count is at least one.
    /// </summary>
    Dictionary<NetworkedPlayer,int> playerContacts = new Dictionary<NetworkedPlayer,int>();

    protected override void OnTriggerEnter(Collider other) {
        // Find NetworkPlayer
        NetworkedPlayer np;
        if (ColliderDictionaryManager.Instance.TryGet<NetworkedPlayer>(other, out np)) {
            // Only players whose photonView is owned by this client are counted, so each client
            // grants ammo only to its own player.
            if (np != null && np.photonView.isMine) {
                if(playerContacts.ContainsKey(np)) {
                    playerContacts[np] = playerContacts[np]+1;
                } else {
                    playerContacts.Add(np, 1);
                    np.TryGetAmmo(ammoPickup);
                }
            }
        }
    }

    protected override void OnTriggerExit(Collider other) {
        // Find NetworkPlayer
        NetworkedPlayer np;
        if (ColliderDictionaryManager.Instance.TryGet<NetworkedPlayer>(other, out np)) {
            if (np != null && np.photonView.isMine) {
                // Each exit takes one contact off; the last one removes the entry, so the next
                // enter grants ammo again.
                if (playerContacts.ContainsKey(np) && playerContacts[np] > 1) {
                    playerContacts[np] = playerContacts[np]-1;
                } else {
                    playerContacts.Remove(np);
                }
            }
        }
    }

    public void Enable() {
        this.transform.localPosition = Vector3.zero;
    }

    public void Disable() {
        // Parks the trigger 1000 units off on each local axis while the object stays active.
        this.transform.localPosition = Vector3.one * 1000.0f;
    }
}

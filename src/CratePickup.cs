using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Pickup containing other pickups (ammo, weapons, tasers, etc.)
/// </summary>
public class CratePickup : WorldPickup {
	// flag for what ammo drops we will create if a player requests it
	/// <summary>
	/// Each flag gives its amount once; RequestAmmo clears the flag after handing it out.
	/// </summary>
	[HideInInspector]
	public bool lightAmmo = false, mediumAmmo = false, heavyAmmo = false;

	// numbers for how much ammo each type gives
	public const int lightAmmoDrop = 18;
	public const int mediumAmmoDrop = 8;
	public const int heavyAmmoDrop = 5;

	// the non-ammo pickups contained in this CratePickup
	[HideInInspector]
	public List<WorldPickup> contents = new List<WorldPickup>();

	/// <summary>
	/// Only the master client creates crates, so other clients get null. The crate spawns hidden,
	/// ten units below the origin, until Drop places it.
	/// </summary>
	public static CratePickup Create() {
		if(!PhotonNetwork.isMasterClient) {
			return null;
		}

		// if we are the master client, instantiate a CratePickup
		CratePickup thePickup = PhotonNetwork.InstantiateSceneObject(
			"Prefabs/CratePickup", Vector3.down * 10f, Quaternion.identity, 0, new object[0]
		).GetComponent<CratePickup>();
		if(thePickup != null) {
			thePickup.isHidden = true;
		}
		return thePickup;
	}


	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start() {
		// Marked set up before registering so the Arena sees a ready crate.
		isSetUp = true;

		// register to the Arena
		Arena.Current().RegisterCratePickup(this);

		foreach(MeshRenderer mr in GetComponentsInChildren<MeshRenderer>()) {
			// Swaps each renderer's material for the shared item material made from the original.
			mr.sharedMaterial = PrefabFactory.Instance.ItemMaterial(mr.sharedMaterial);
		}
		DisableShadows();
		MaximizeBoundsForAR();
	}

	/// <summary>
	/// Handles new connections
	/// </summary>
	/// <param name="newPlayer">New player.</param>
	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
		// if this crate is mine, tell the new guy about our contents
		if(photonView.isMine) {
			// Late joiners never got the earlier AddPickup calls, so the owner replays one per
			// content item to just that player.
			foreach(WorldPickup pickup in contents) {
				photonView.RPC("AddPickup", newPlayer, pickup.photonView.viewID);
			}
		}
	}

	/// <summary>
	/// Sets the ammo booleans for this CratePickup
	/// </summary>
	/// <param name="light">If set to <c>true</c> light.</param>
	/// <param name="medium">If set to <c>true</c> medium.</param>
	/// <param name="heavy">If set to <c>true</c> heavy.</param>
	[PunRPC]
	protected void SetAmmo(bool light, bool medium, bool heavy) {
		// Sent to all clients so every copy agrees on which ammo types are left.
		lightAmmo = light;
		mediumAmmo = medium;
		heavyAmmo = heavy;
	}

	/// <summary>
	/// Only the master client decides, so two players asking at once can't both take the same ammo
	/// type. A recipient view that can't be found is ignored.
	/// </summary>
	[PunRPC]
	protected void RequestAmmo(int recipientId, Weapon.Type ammoType) {
		if(!PhotonNetwork.isMasterClient) {
			return;
		}

		PhotonView recipientView = PhotonView.Find(recipientId);
		if(recipientView == null) {
			return;
		}

		// if the player still needs ammo...
		switch(ammoType) {
			case Weapon.Type.LIGHT:
				// Handing out ammo clears that type's flag on every client, so each type drops at
				// most once per crate.
				if(lightAmmo) {	// give them ammo
					recipientView.RPC("GiveAmmo", PhotonTargets.All, (int)ammoType, lightAmmoDrop, transform.position, -1);
					// no more light ammo will drop from here on
					photonView.RPC("SetAmmo", PhotonTargets.All, false, mediumAmmo, heavyAmmo);
				}
				break;

			case Weapon.Type.MEDIUM:
				if(mediumAmmo){	// give the player the ammo
					recipientView.RPC("GiveAmmo", PhotonTargets.All, (int)ammoType, mediumAmmoDrop, transform.position, -1);
					// no more medium ammo here on
					photonView.RPC("SetAmmo", PhotonTargets.All, lightAmmo, false, heavyAmmo);
				}
				break;

			case Weapon.Type.HEAVY:
				if(heavyAmmo) { // give the player the ammo
					recipientView.RPC("GiveAmmo", PhotonTargets.All, (int)ammoType, heavyAmmoDrop, transform.position, -1);
					// no more heavy ammo here on
					photonView.RPC("SetAmmo", PhotonTargets.All, lightAmmo, mediumAmmo, false);
				}
				break;
		}
	}

	/// <summary>
	/// Safe to receive twice: the Contains check keeps duplicates out. Links the item back to this
	/// crate by view id.
	/// </summary>
	[PunRPC]
	public void AddPickup(int photonViewId) {
		PhotonView view = PhotonView.Find(photonViewId);
		if(view != null) {
			WorldPickup pickup = view.GetComponent<WorldPickup>();
			if(pickup != null && !contents.Contains(pickup)) {	// we could have gotten this message twice
				contents.Add(pickup);
				pickup.crateId = photonView.viewID;
			}
		}
	}

	/// <summary>
	/// Drops the item from the local player's interaction before removing it, and ignores repeated
	/// messages.
	/// </summary>
	[PunRPC]
	public void RemovePickup(int photonViewId) {
		PhotonView view = PhotonView.Find(photonViewId);
		if(view != null) {
			WorldPickup pickup = view.GetComponent<WorldPickup>();
			if(pickup != null && contents.Contains(pickup)) {	// we could have gotten this message twice
				pickup.DeregisterWithPlayer(NetworkedPlayer.myPlayer);
				contents.Remove(pickup);
			}
		}
	}

	/// <summary>
	/// Ammo is skipped here because TryGetAmmo has already dealt with the ammo request.
	/// </summary>
	public override void RegisterWithPlayer(NetworkedPlayer player) {
		// only do this for the 'me' player
		if(player != null && player == NetworkedPlayer.myPlayer) {
			// try to get ammo first, so that the player
			// doesn't have to do a separate ammo check
			player.TryGetAmmo(this);

			// register my contents
			foreach(WorldPickup pickup in contents) {
				// skip ammo - handle later
				if(pickup is AmmoPickup) {
					continue;
				}
				pickup.RegisterWithPlayer(player);
			}
		}
	}

	/// <summary>
	/// Like registration, this only acts for the local player and leaves ammo items alone.
	/// </summary>
	public override void DeregisterWithPlayer(NetworkedPlayer player) {
		if(player != null && player == NetworkedPlayer.myPlayer) {
			foreach(WorldPickup pickup in contents) {
				// don't do this to ammo
				if(pickup is AmmoPickup) {
					continue;
				}
				pickup.DeregisterWithPlayer(player);
			}
		}
	}

	/// <summary>
	/// Only a weapon pickup whose descriptor is set and whose type is not NONE counts as a gun.
	/// </summary>
	public bool HasGun() {
		foreach(WorldPickup p in contents) {
			if(p is WeaponPickup && ((WeaponPickup)p).gunDescriptor != null && ((WeaponPickup)p).gunDescriptor.type != Weapon.Type.NONE) {
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// Hides this instance (pickable).
	/// </summary>
	public void Hide() {
		// Only the master client changes hidden state.
		if(PhotonNetwork.isMasterClient) {
			isHidden = true;
		}
	}

	/// <summary>
	/// Drop the CratePickup in the specified position and with the specified orientation.
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="orientation">Orientation.</param>
	/// <param name="isHidden">Whether to hide this CratePickup.</param>
	public override void Drop(Vector3 position, Quaternion orientation, bool isHidden = false) {
		// pass up the bool
		base.Drop(position, orientation, isHidden);

		// only drop ammo if we're not hidden!
		if(PhotonNetwork.isMasterClient && !isHidden) {
			// Ammo contents are placed at the crate's own position and rotation, and only when the
			// crate itself is shown.
			foreach(WorldPickup wp in contents) {
				if(wp is AmmoPickup) {
					wp.Drop(position, orientation, false);
				}
			}
		}
	}
}

/*
 * Networks a health pickup over Photon. The master client spawns it as a scene object and sends
 * the SetUp RPC to every client, so each one registers it with the arena and swaps in item
 * materials. Players who join later get SetUp sent to them too. Pickup requests are handled only
 * on the master, which gives health to the picker and hides the pickup.
 */
using UnityEngine;

public class HealthPickup : WorldPickup
{
	#region "Factory"

	public static HealthPickup Create () {
		if (! PhotonNetwork.isMasterClient) {
			return null;
		}

		// The pickup starts at (0, -10, 0), below the origin.
		HealthPickup newHealthPickup = PhotonNetwork.InstantiateSceneObject("Prefabs/HealthPickup", Vector3.down * 10, Quaternion.identity, 0, new object[0]).GetComponent<HealthPickup>();
		if (newHealthPickup != null) {
			newHealthPickup.photonView.RPC("SetUp", PhotonTargets.All);
			newHealthPickup.isHidden = false;
		}
		return newHealthPickup;
	}

	#endregion "Factory"

	public override void OnPhotonPlayerConnected (PhotonPlayer newPlayer) {
		if (photonView.isMine) {
			// A pickup that is already set up only needs SetUp sent to the newcomer. Otherwise
			// setup is rerun for everyone, but only if the server settings allow it.
			if (isSetUp) {
				photonView.RPC("SetUp", newPlayer);
			} else if (ServerSideSettings.CurrentSettings().lootSetupRecovery_onJoin) {
				photonView.RPC("SetUp", PhotonTargets.All);
			}
		}
	}

	#region "RPCs"

	[PunRPC]
	public void SetUp () {
		Arena.Current().RegisterHealthPickup(this);
		isSetUp = true;
		foreach (MeshRenderer renderer in GetComponentsInChildren<MeshRenderer>()) {
			renderer.sharedMaterial = PrefabFactory.Instance.ItemMaterial(renderer.sharedMaterial);
		}
		DisableShadows();
		MaximizeBoundsForAR();
	}

	[PunRPC]
	void PickUp (int pickerId) {
		if (! PhotonNetwork.isMasterClient) { return; }
		// A hidden pickup is ignored unless crateId is something other than -1.
		if (isHidden && crateId == -1) { return; }
		PhotonView pickerView = PhotonView.Find(pickerId);
		NetworkedPlayer picker;
		if (pickerView != null && NetworkedPlayer.TryGetFromPhotonView(pickerView, out picker) && picker != null) {
			// The viewID tells each receiver which pickup was taken.
			picker.photonView.RPC("GiveHealthPickup", PhotonTargets.All, photonView.viewID);
			isHidden = true;
			Uncrate();
		}
	}

	#endregion "RPCs"

	#region "Methods"

	public override void RegisterWithPlayer (NetworkedPlayer player) {
		// Only the local player keeps the pickup for comparison.
		if (player != null && player == NetworkedPlayer.myPlayer) {
			player.RegisterHealthPickupForComparison(this);
		}
	}

	public override void DeregisterWithPlayer (NetworkedPlayer player) {
		if (player != null && player == NetworkedPlayer.myPlayer) {
			player.DeregisterHealthPickupForComparison(this);
		}
	}

	public override void RecoverSetup () {
		if (photonView.isMine && ! isSetUp) {
			photonView.RPC("SetUp", PhotonTargets.All);
			Drop(scenePosition, sceneOrientation, false);
		}
	}

	#endregion "Methods"
}

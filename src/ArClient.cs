/*
 * Networked AR status for each player, shared through Photon. Each instance registers with
 * ArMatchManager while enabled, and the local player's instance is kept in the static field mine.
 * The ready, scan and sync fields are streamed from the owner to every other client. The master
 * client's instance starts with syncProgress at 1.
 */
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine;

public class ArClient : Photon.PunBehaviour {
	public bool ready = false;
	public bool readyForSync = false;
	public bool doneScanning = false;

	public float syncProgress = 0.0f;

	public static ArClient mine;

	private void OnEnable() {
		if (photonView.owner == PhotonNetwork.player) {
			mine = this;
		}
		name = string.Format("ArClient ({0})", photonView.owner.NickName);
		ArMatchManager.Instance.RegisterClient(this);

		if (photonView.owner == PhotonNetwork.masterClient) {
			syncProgress = 1.0f;
		}
	}

	private void OnDisable() {
		if (ArMatchManager.Instance != null) {
			ArMatchManager.Instance.UnregisterClient(this);
		}
	}

	/// <summary>
	/// Reads must match the write order and types exactly. The owner writes, and every other client
	/// overwrites its own copy.
	/// </summary>
	protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if (stream.isWriting) {
			stream.SendNext(ready);
			stream.SendNext(readyForSync);
			stream.SendNext(doneScanning);
			stream.SendNext(syncProgress);
		} else {
			ready = (bool)stream.ReceiveNext();
			readyForSync = (bool)stream.ReceiveNext();
			doneScanning = (bool)stream.ReceiveNext();
			syncProgress = (float)stream.ReceiveNext();
		}
	}

	/// <summary>
	/// A change here reaches other clients only when it is made on the owner's instance, because
	/// that is the one that writes the stream.
	/// </summary>
	public void ToggleReady() {
		ready = !ready;
	}

	public void ReadyForSync() {
		readyForSync = true;
	}
}

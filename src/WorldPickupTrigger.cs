/*
 * A trigger volume under a pickup that tells its owning IWorldPickup when a NetworkedPlayer's
 * collider enters or leaves. It is turned off by moving it 1000 units away instead of disabling
 * it.
 */
using UnityEngine;

public class WorldPickupTrigger : MonoBehaviour {

	private IWorldPickup wp;

	void Awake() {
		// Takes the first IWorldPickup on this object or a parent. If there is none, trigger
		// events do nothing.
		wp = GetComponentInParent<IWorldPickup>();
	}

	protected virtual void OnTriggerEnter(Collider other) {
		NetworkedPlayer player;
		if (ColliderDictionaryManager.Instance.TryGet<NetworkedPlayer>(other, out player)) {
			if (wp != null && player != null) {
				wp.RegisterWithPlayer(player);
			}
		}
	}

	protected virtual void OnTriggerExit(Collider other) {
		NetworkedPlayer player;
		if (ColliderDictionaryManager.Instance.TryGet<NetworkedPlayer>(other, out player)) {
			if (wp != null && player != null) {
				wp.DeregisterWithPlayer(player);
			}
		}
	}

	public void Enable() {
		transform.localPosition = Vector3.zero;
	}

	public void Disable() {
		transform.localPosition = Vector3.one * 1000f;
	}
}

/*
 * Queues kill reports and shows them one at a time. Update dequeues only while the animator is in
 * the DeathMessage_Idle state, fills the texts, then fires the On trigger.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DeathMessageQueue : MonoBehaviour {
	[SerializeField] private Animator animator;
	[SerializeField] private Text killerText;
	[SerializeField] private Text killeeText;
	[SerializeField] private Text killedText;

	private Queue<KillInfo> queue = new Queue<KillInfo>();

	void Update() {
		if(queue.Count > 0) {
			if(animator.GetCurrentAnimatorStateInfo(0).IsName("DeathMessage_Idle")) {
				KillInfo killInfo = queue.Dequeue();

				// A bounds death puts the victim's name in the killer slot and a fixed phrase in
				// the victim slot.
				if(killInfo.boundsDeath) {
					if(killedText != null) {
						killedText.text = Localizer.String("gr_168", false);
					}
					killerText.text = string.Format(" {0}", killInfo.killeeName);
					killeeText.text = string.Format("{0} ", "outside the play area");

				}
				else {

					if(killedText != null) {
						killedText.text = Localizer.String("gr_168", true);
					}
					killerText.text = string.Format(" {0}", killInfo.killerName);
					killeeText.text = string.Format("{0} ", killInfo.killeeName);
				}


				// Messages naming the local player on either side get a light cyan tint; all
				// others are white.
				if(string.Equals(killInfo.killerName, PhotonNetwork.playerName) ||
					string.Equals(killInfo.killeeName, PhotonNetwork.playerName)) {
					killerText.color = new Color32(204, 255, 255, 255);
					killeeText.color = new Color32(204, 255, 255, 255);
				}
				else {
					killerText.color = Color.white;
					killeeText.color = Color.white;
				}
				animator.SetTrigger("On");
			}
		}
	}

	public void Enqueue(string killerName, string killeeName) {
		// Reports with a null or empty name are dropped rather than queued.
		if(string.IsNullOrEmpty(killerName) || string.IsNullOrEmpty(killeeName)) {
			return;
		}
		queue.Enqueue(new KillInfo(killerName, killeeName));
	}

	public void EnqueueBoundsDeath(string playerName) {
		if(string.IsNullOrEmpty(playerName)) {
			return;
		}
		// The killer name is left empty; the boundsDeath flag, not the name, picks the layout.
		queue.Enqueue(new KillInfo(string.Empty, playerName, true));
	}

	public struct KillInfo {
		public string killerName;
		public string killeeName;
		public bool boundsDeath;

		public KillInfo(string killerName, string killeeName, bool boundsDeath = false) 
		{
			this.killerName = killerName;
			this.killeeName = killeeName;
			this.boundsDeath = boundsDeath;
		}
	}
}

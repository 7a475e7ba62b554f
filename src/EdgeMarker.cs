/*
 * Pins a colored marker to the canvas edge in the direction of another player who is off screen.
 * The marker is parked at the canvas center when that player is on screen, dead or missing, or
 * when there is no observer player.
 */
using UnityEngine;

public class EdgeMarker : MonoBehaviour {
	private NetworkedPlayer player;
	private RectTransform canvasRect;
	private FollowPlayer followPlayer;
	private Vector3 viewportPt;
	private bool outside;
	private Vector3 diff;

	// Use this for initialization
	void Start () {
		canvasRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
		followPlayer = FollowPlayer.Instance();
	}

	public void SetUp(NetworkedPlayer player, Color color) {
		this.player = player;
		GetComponent<UnityEngine.UI.Image>().color = color;
	}
	
	// Update is called once per frame
	void Update () {
		outside = false;
		if(NetworkedPlayer.observerPlayer == null || player == null || player.isDead) {
			transform.localPosition = Vector3.zero;
		}
		else {

			diff = player.transform.position - followPlayer.transform.position;
			// Targets farther than 20 units are replaced by the point 20 units from the followed
			// object toward them, so a player 50 units away is projected as if only 20 away.
			if(diff.magnitude > 20) {
				viewportPt = Camera.main.WorldToViewportPoint(followPlayer.transform.position + diff.normalized * 20);
			}
			else {
				viewportPt = Camera.main.WorldToViewportPoint(player.transform.position);
			}

			if(viewportPt.x < 0 || viewportPt.x > 1) {
				viewportPt.x = Mathf.Clamp01(viewportPt.x);
				outside = true;
			}
			if(viewportPt.y < 0 || viewportPt.y > 1) {
				viewportPt.y = Mathf.Clamp01(viewportPt.y);
				outside = true;
			}

			// Clamped viewport values from 0 to 1 map linearly across the canvas rect from its min
			// to its max edge.
			if(outside) {
				transform.localPosition = new Vector3(
													Mathf.Lerp(canvasRect.rect.xMin, canvasRect.rect.xMax, viewportPt.x),
													Mathf.Lerp(canvasRect.rect.yMin, canvasRect.rect.yMax, viewportPt.y),
													0);
			}
			else {
				transform.localPosition = Vector3.zero;
			}
		}
	}
}

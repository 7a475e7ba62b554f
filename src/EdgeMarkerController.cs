/*
 * Activates and assigns markers by index. Every half second it moves its first child to the end of
 * the sibling list, which cycles the draw order.
 */
using UnityEngine;

public class EdgeMarkerController : MonoBehaviour {
	[SerializeField] private EdgeMarker[] markers;

	private static EdgeMarkerController _instance;

	public static EdgeMarkerController Instance { get { return _instance; } }

	private float nextOrderSwap;

	private void Awake() {
		_instance = this;
	}
	
	// Update is called once per frame
	void Update () {
		if(Time.time > nextOrderSwap) {
			transform.GetChild(0).SetAsLastSibling();
			nextOrderSwap = Time.time + 0.5f;
		}
	}

	public void SetUp(NetworkedPlayer player, int index, Color color) {
		// Null players and indexes past the end of the marker array are ignored.
		if(player == null || index >= markers.Length) {return;}
		markers[index].gameObject.SetActive(true);
		markers[index].SetUp(player, color);
	}
}

/*
 * Holds a start Transform, set in the Inspector, for other scripts to read.
 */
using UnityEngine;

public class NavDoor : MonoBehaviour {
	[SerializeField]
	public Transform startTransform;
}

using UnityEngine;

public class KeepRotating : MonoBehaviour {
    public float degreesPerSecond = 15f;
    [SerializeField]
    private bool locally;

	// Update is called once per frame
	void Update () {
        // Spins about the up axis, in local or world space, at a frame-rate independent speed.
        transform.Rotate(Vector3.up, degreesPerSecond * Time.deltaTime, locally ? Space.Self : Space.World);
	}
}

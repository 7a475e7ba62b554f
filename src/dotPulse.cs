using UnityEngine;

public class dotPulse : MonoBehaviour {
	// Update is called once per frame
	void Update () {
		// InverseLerp maps the sine onto 0 to 1, so the scale pulses between 0 and 1.5 about 1.27
		// times a second.
		transform.localScale = Mathf.InverseLerp(-1, 1, Mathf.Sin(Time.time * 8)) * Vector3.one * 1.5f;
	}
}

using UnityEngine;

public class DragThreshholdSetter : MonoBehaviour {
	void Start() {
		var evSys = GetComponent<UnityEngine.EventSystems.EventSystem>();
		// scale the "jitter" threshold by the screen's pixels per inch, so it covers
		// roughly the same physical distance on every device
		evSys.pixelDragThreshold = Mathf.FloorToInt( 0.015723271f * Screen.dpi );
		// Never less than 5 pixels, even on screens with a low or unknown DPI (Unity reports 0
		// when it doesn't know). At 320 dpi the threshold comes to 5.
		if(evSys.pixelDragThreshold < 5) {
			evSys.pixelDragThreshold = 5;
		}
	}
}

/*
 * Builds an on-screen log. printMessage clones a hidden prototype text with a time prefix, parents
 * it under the content transform and scrolls down. Toggle flips the window, and Clear destroys
 * active entries.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DebugWindow : MonoBehaviour {
	[SerializeField] private GameObject[] objects;
	[SerializeField] private ScrollRect scrollRect;
	[SerializeField] private Transform content;
	[SerializeField] private GameObject window;

	[SerializeField] private Text prototypeMessage;

	private static DebugWindow _instance;

	private void Awake() {
		DestroyImmediate(gameObject);
	}


	IEnumerator Test() {
		while(true) {
			yield return new WaitForSeconds(0.2f);
			printMessage("Test...", Color.white);
		}
	}


	public static void PrintMessage(string message, Color color) {
	}

	private void printMessage(string message, Color color) {
		message = string.Format("{0}: {1}", Util.TimeToString(Time.time, true), message);

		Text text = Instantiate(prototypeMessage);
		text.color = color; 
		text.text = message;
		text.transform.SetParent(content);
		text.gameObject.SetActive(true);

		// A vertical normalized position of 0 is the bottom, so the newest entry stays in view.
		scrollRect.verticalNormalizedPosition = 0;
	}


	public void Toggle() {
		window.SetActive(!window.activeSelf);
	}

	public void Clear() {
		foreach(Transform t in content) {
			if(t == content) {
				continue;
			}
			if(t.gameObject.activeInHierarchy) {
				Destroy(t.gameObject);
			}
		}
	}
}

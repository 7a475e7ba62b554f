/*
 * A shared alert popup: each Awake makes that instance the static alertWindow, so the last one to
 * wake wins and Instance returns null before any has woken. Open fills in the title and body text
 * before showing the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertWindow : MonoBehaviour {
	[SerializeField] private GameObject window;
	[SerializeField] private Text text;
	[SerializeField] private Text titleText;

	public static AlertWindow alertWindow;

	private void Awake() {
		alertWindow = this;
	}

	public static AlertWindow Instance() {
		return alertWindow;
	}

	public void Open(string msg, string titleMsg) {
		titleText.text = titleMsg;
		text.text = msg;
		window.SetActive(true);
	}
}

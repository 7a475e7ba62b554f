/*
 * Forwards calls to the match-over menu for results with sound or a coin refresh.
 */
using UnityEngine;

public class DoResultsShim : MonoBehaviour {
	[SerializeField] private MenuMatchOverMP menu;

	public void DoResults() {
		menu.DoResultsMenu();
		menu.ResultsSound();
	}

	public void DoCoinUIUpdate() {
		menu.UpdateCoinsValueText();
	}
}

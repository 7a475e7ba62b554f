/*
 * Shows a persistent difficulty picker. Show records whether it was opened from the match-over
 * menu. SelectDifficulty stores the choice, hides the canvas, and then either replays through that
 * menu or logs an analytics event and joins a random game.
 */
using UnityEngine;

public class DifficultySelect : MonoBehaviour {
	[SerializeField] private GameObject canvas;
	[SerializeField] private MenuMatchOverMP deathMenu;
	[SerializeField] private GameObject hardLockedButton;
	[SerializeField] private GameObject proLockedButton;

	private bool inDM;
	private static DifficultySelect _instance;

	private void Awake() {
		DontDestroyOnLoad(gameObject);
		_instance = this;
	}

	public static DifficultySelect Instance() {
		return _instance;
	}


	public void Show(bool inDM) {
		SoundManager.PlayMenuSoundStatic(true);
		// The hard lock shows below one unlocked trophy, the pro lock below four.
		hardLockedButton.SetActive(TrophiesManager.trophyUnlocked < 1);
		proLockedButton.SetActive(TrophiesManager.trophyUnlocked < 4);
		this.inDM = inDM;
		canvas.SetActive(true);
	}


	public void Hide() {
		canvas.SetActive(false);
	}

	public void SelectDifficulty(int difficulty) {
		// The button's int is cast straight to the Difficulty enum.
		GameController.difficulty = (Difficulty)difficulty;
		Hide();
		if(inDM) {	// we are clicking "Play Again"
			deathMenu.PlayAgain(null);
		}
		else {	// we are up from the map menu deciding between rooms
			SoundManager.PlaySound2D(GameSound.Menu_TitleSound, 1f);
			var data = new System.Collections.Generic.Dictionary<string, object>();
			data.Add("matchNum", GameController.matchesRun);
			AnalyticsManager.CustomEvent("InitiatedJoinMatch", data);
			NetworkManagerTorrinex.Instance().JoinRandomGame(false);
		}
	}
}

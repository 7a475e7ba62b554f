/*
 * Tracks the player's trophy level against score thresholds and saves it in PlayerPrefs. Awake
 * sets the static instance and loads the level, where -1 means no trophy yet.
 */
using UnityEngine;

public class TrophiesManager : MonoBehaviour {
	[SerializeField]
	int[] trophyScoreReq;

	public static int trophyUnlocked = 0;

	public static TrophiesManager trophiesManager = null;

	public static TrophiesManager Instance(){
		return trophiesManager;
	}

	public bool SubmitXP (int xp){
		// With n thresholds, the top level is n-1.
		if(trophyUnlocked >= trophyScoreReq.Length - 1){
			return false;
		}
		bool returnVal = false;
		for(int i = trophyUnlocked; i < trophyScoreReq.Length - 1; i++){
			// The xp argument is not read; the stored high score is compared. With thresholds
			// [0,100,500], level -1 and a high score of 150, the level rises to 1.
			if(PlayerPrefs.GetInt("highScore", 0) >= trophyScoreReq[i+1]){
				trophyUnlocked += 1;
				returnVal = true;
				Save ();
			}
		}
		return returnVal;
	}

	public int GetTargetXP (int forTrophyLevel){
		// Out-of-range levels return -1, for example the next target once the top trophy is held.
		if(forTrophyLevel < 0 || forTrophyLevel >= trophyScoreReq.Length){
			return -1;
		}
		return trophyScoreReq[forTrophyLevel];
	}

	public int GetCurrentTargetXP (){
		return GetTargetXP(trophyUnlocked + 1);
	}

	public int GetFormerTargetXP (){
		// At level -1 this returns 0 rather than -1.
		if(trophyUnlocked < 0){
			return 0;
		}
		return GetTargetXP(trophyUnlocked);
	}

	void Awake () {
		trophiesManager = this;
		trophyUnlocked = PlayerPrefs.GetInt("trophyUnlocked", -1);
	}

	void OnApplicationPause(bool paused) {
		// Saves only when the app is being paused.
		if (!paused) {
			return;
		}
		Save ();
	}

	void OnApplicationQuit() {
		Save ();
	}

	void Save(){
		PlayerPrefs.SetInt("trophyUnlocked", trophyUnlocked);
		GameController.Save();
	}
}

/*
 * On click, plays the menu switch sound and opens the leaderboard screen.
 */
using UnityEngine;

public class LeaderboardsButton : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	public void OnClick () {
        SoundManager.PlaySound2D(GameSound.Menu_Switch);
        AppAdvisory.social.LeaderboardManager.ShowLeaderboardUI();
    }
}

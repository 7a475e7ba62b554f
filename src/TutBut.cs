/*
 * Handles the tutorial choice. Choosing yes starts the tutorial. Choosing no marks it done and
 * launches the game.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutBut : MonoBehaviour {

	[SerializeField]
	private PerkPrompt perkPrompt;
	[SerializeField]
	private GameObject matchmakingPanel;

	private bool matchmakeOnLaunch = false;

	public void OnPressed (bool doTutorial){
		if(doTutorial){
			NetworkManagerTorrinex.Instance().DoTutorial(false);

			SoundManager.PlaySound2D(GameSound.Menu_TitleSound,1);
        }else{
			GameController.SetDoneTutorial();
			LaunchGame();
		}

	}

	public void MatchmakeOnLaunch (bool val){
		matchmakeOnLaunch = val;
	}

	/// <summary>
	/// Depending on the flag, this opens either the perk prompt or the matchmaking panel.
	/// </summary>
	public void LaunchGame(){
		if(!matchmakeOnLaunch) {
			if(perkPrompt!=null) {
				perkPrompt.TryShowPerk(false);
			}
		} else {
			if(matchmakingPanel!=null) {
				matchmakingPanel.SetActive(true); 
			}
		}
	}
}

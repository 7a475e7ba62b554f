/*
 * Public hooks that pass title sequence events to the start menu, sound, rate prompt and update
 * windows. Both windows start hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleAnim : MonoBehaviour {

    [SerializeField]
    private MenuStart startMenu;

    [SerializeField]
    private GameObject ratePrompt;

    [SerializeField]
    private CanvasGroup alertWindow, updateWindow;

    /// <summary>
    /// Alpha only hides the groups; it leaves them interactable.
    /// </summary>
    void Start(){
        alertWindow.alpha = 0;
        updateWindow.alpha = 0;
    }

	//called from the animation
	public void DoStartStuff(){
		startMenu.DoStartStuff();
	}

	public void ShotgunBang(){
		SoundManager.PlaySound2D(GameSound.Menu_TitleShotgunBang, 1);
	}

	public void RoarAudio(){
	}

	public void PlayMusic(){
		SoundManager.PlayMenuMusic();
	}

	public void RateUsPrompt(){
		ratePrompt.SetActive(true);
	}

	public void AlertWindowOn(){
		alertWindow.alpha = 1;
		updateWindow.alpha = 1;
	}
}

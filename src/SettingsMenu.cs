/*
 * Drives the settings panel. On start it slides to off any toggle whose setting is stored or held
 * as off. Each toggle method flips its setting, slides the toggle and saves. Dismiss closes the
 * info or help subpanel before the panel itself. The remaining methods play menu sounds, restore
 * purchases, show or hide the no-ads button and open web pages.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour {

    [SerializeField]
    GameObject settingsBG, info, help, mainFrame;

    [SerializeField]
    Animation soundToggleAnim, hapticsToggleAnim, aimAssistToggleAnim, inviteToggleAnim;

    [SerializeField]
    GameObject noAdButton;

    void Start () {
        // A missing key reads as 1, so sound and haptics count as on until switched off, and only
        // off states need an animation here.
        if (PlayerPrefs.GetInt("sound", 1) == 0) {
            soundToggleAnim.Play("toggleSlideOff");
            AudioListener.volume = 0f;
        }
        if (PlayerPrefs.GetInt("enabledHaptics", 1) == 0) {
            hapticsToggleAnim.Play("toggleSlideOff");
        }
        if (!GameController.aimAssist) {
            aimAssistToggleAnim.Play("toggleSlideOff");
        }
        if (!GameController.gameInvites) {
            inviteToggleAnim.Play("toggleSlideOff");
        }
    }

    /// <summary>
    /// A tap on a toggle flips its setting, slides the toggle and saves it; sound off mutes the game.
    /// </summary>
    public void ToggleSound () {
        // The on value is the new state: a stored 0 means sound is off now, so this call turns it
        // on.
        bool on = PlayerPrefs.GetInt("sound", 1) == 0;
        PlayerPrefs.SetInt("sound", on ? 1 : 0);
        AudioListener.volume = on ? 1f : 0f;
        SlideToggle(soundToggleAnim, on);
    }

    public void ToggleHaptics () {
        // This flips the GameController flag, whereas Start reads haptics from the enabledHaptics
        // pref.
        GameController.enabledHaptics = !GameController.enabledHaptics;
        SlideToggle(hapticsToggleAnim, GameController.enabledHaptics);
    }

    public void ToggleAimAssist () {
        GameController.aimAssist = !GameController.aimAssist;
        SlideToggle(aimAssistToggleAnim, GameController.aimAssist);
    }

    public void ToggleInvites () {
        GameController.gameInvites = !GameController.gameInvites;
        SlideToggle(inviteToggleAnim, GameController.gameInvites);
    }

    void SlideToggle (Animation toggleAnim, bool on) {
        toggleAnim.Play(on ? "toggleSlideOn" : "toggleSlideOff");
        GameController.Save();
    }

    public void Toggle () {
        settingsBG.SetActive (true);
        SoundManager.PlaySound2D (GameSound.Menu_gunLoad, 1f);
    }

    public void Dismiss () {
        // Closes the innermost open layer first. Info or help goes back to the main frame, and the
        // whole panel closes only when neither is open.
        if (info.activeSelf) {
            info.SetActive (false);
            mainFrame.SetActive (true);
            SoundManager.PlaySound2D (GameSound.Menu_Back, 1f);
        } else if (help.activeSelf) {
            help.SetActive (false);
            mainFrame.SetActive (true);
            SoundManager.PlaySound2D (GameSound.Menu_Back, 1f);
        } else {
            settingsBG.SetActive (false);
            SoundManager.PlaySound2D (GameSound.Menu_Back, 1f);
        }
    }

    //Utility
    public void MenuForward () {
        SoundManager.PlaySound2D (GameSound.Menu_Forward, 1f);
    }

    public void MenuBack () {
        SoundManager.PlaySound2D (GameSound.Menu_Back, 1f);
    }

    public void RestorePurchases () {
        Purchaser.Instance ().RestorePurchases ();
    }

    public void CheckNoAds () {
        // Only a value of exactly 1 hides the button; any other value shows it.
        if (AdController.noAds == 1) {
            noAdButton.SetActive (false);
        } else {
            noAdButton.SetActive (true);
        }
    }

    public void ShowPrivacyPolicy () {
        Application.OpenURL ("https://www.studio.example/privacy");
    }

    public void ShowTOS () {
        Application.OpenURL ("https://www.studio.example/termsofservice");
    }

}

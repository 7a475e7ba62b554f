/*
 * Opens social-media pages in the browser or app, and grants an Instagram prize when the player
 * comes back. OpenInstagramForPrize sets a flag before leaving the game. The next resume or focus
 * callback then unlocks the prize, saves, plays a sound and closes the Instagram window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SocialPrize : MonoBehaviour
{
    [SerializeField] string idFacebook = "000000000000000";
    [SerializeField] string urlTwitter = "https://twitter.example/sample_studio";
    [SerializeField] string urlYoutube = "https://youtube.example/channel/sample_studio";
    [SerializeField] string urlDiscord;
    [SerializeField] string urlReddit;
    [SerializeField] string urlInstagram = "https://instagram.example/sample_studio/";

    [SerializeField] CharacterWheel characterWheel;

    [SerializeField] GameObject instaWindow;

    /// <summary>
    /// Set only by OpenInstagramForPrize; it marks that a prize is waiting for the player's return.
    /// </summary>
    bool gotPressed;
    ClothingPanelEntry entry;

    /// <summary>
    /// Filled in by Awake, so Instance() returns null until this object has woken.
    /// </summary>
    public static SocialPrize socialPrize;

    bool leftApp;

    void Awake() {
        socialPrize = this;
    }

    public static SocialPrize Instance() {
        return socialPrize;
    }

    public void OpenInstagramForPrize() {
        
        gotPressed = true;
        
        Application.OpenURL(urlInstagram);
    }

    void OnApplicationPause (bool pauseStatus) {
        // pauseStatus is false when the app resumes.
        if (!pauseStatus) {
            if (gotPressed) {
                
                // Cleared first, so that whichever of the pause or focus callbacks runs second
                // finds it false and does not grant the prize again.
                gotPressed = false;
                
                ConfirmationWindow.Instance().Open("Prize Unlocked!");

                characterWheel.ProcessInstaUnlock();
                GameController.Save();
                SoundManager.PlaySound2D(GameSound.Menu_Coin_ChaChing, 1.0f);
                instaWindow.SetActive(false);
                leftApp = true;
            }
        }
        
    }

    void OnApplicationFocus(bool focusStatus) {
        // focusStatus is true when the app regains focus; depending on the platform, this can
        // arrive along with the resume callback.
        if (focusStatus) {
            if (gotPressed) {
                
                gotPressed = false;
                
                ConfirmationWindow.Instance().Open("Prize Unlocked!");

                characterWheel.ProcessInstaUnlock();
                GameController.Save();
                SoundManager.PlaySound2D(GameSound.Menu_Coin_ChaChing, 1.0f);

                // Either path closes the Instagram window, whichever grants the prize.
                instaWindow.SetActive(false);

                leftApp = true;
            }
        }
    }

    IEnumerator OpenFacebookPage() {
        // Opening the page is put off by 0.01 seconds instead of happening inside the button call
        // itself.
        yield return new WaitForSeconds(0.01f);
        // The page URL is the Facebook base address followed by idFacebook.
        Application.OpenURL("https://www.facebook.com/" + idFacebook);

    }

    public void OpenFacebook() 
    {
        StartCoroutine(OpenFacebookPage());

    }

    public void OpenTwitter() 
    {
        Application.OpenURL(urlTwitter);
    }

    public void OpenYoutube() 
    {
        Application.OpenURL(urlYoutube);
    }

    public void OpenDiscord()
    {
        Application.OpenURL(urlDiscord);
    }

    public void OpenReddit()
    {
        Application.OpenURL(urlReddit);
    }

    /// <summary>
    /// Unlike OpenInstagramForPrize, this sets no flag, so returning from here grants nothing.
    /// </summary>
    public void OpenInstagram()
    {
        Application.OpenURL(urlInstagram);
    }


}

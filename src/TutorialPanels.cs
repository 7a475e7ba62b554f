/*
 * Shows a sequence of tutorial panels one at a time, using a shared Animation component for fades.
 * OpenTutorialPanels resets to the first panel, NextPanel steps forward and, after the last panel,
 * records the tutorial as seen and opens the start menu. Panel changes are also sent as analytics
 * events.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialPanels : MonoBehaviour {

    [SerializeField] private GameObject[] tutorialPanels = null;

    private Animation anim;
    private int curPanel = 0;
    private bool isOpen = false;

    /// <summary>
    /// Set in Awake so other code can reach the latest instance.
    /// </summary>
    private static TutorialPanels tutPanels;
    public static TutorialPanels Instance()
    {
        return tutPanels;
    }

	void Awake() {
        tutPanels = this;

        anim = GetComponent<Animation>();
	}

    public void OpenTutorialPanels()
    {
        // Repeated open calls are ignored while the panels are already showing.
        if (isOpen)
        {
            return;
        }

        isOpen = true;

        anim.Play("TutorialPanelsFadeIn");
        SoundManager.PlayMenuMusic();
        SoundManager.PlaySound2D(GameSound.Menu_gunLoad);

        AnalyticsManager.CustomEvent("StartedPanelTutorial", null);
        
        //reset panels
        for (int i = 0; i < tutorialPanels.Length; i++)
        {
            tutorialPanels[i].SetActive(i == 0);
        }
    }

    public void NextPanel()
    {
        curPanel++;

        //go back to start menu
        if (curPanel >= tutorialPanels.Length)
        {
            anim.PlayQueued("TutorialPanelsFadeOut");
            PlayerPrefs.SetInt("SawTutorialPanels", 1);
            MenusManager.Instance().OpenMenu(MenuType.START);
            isOpen = false;
            curPanel = 0;

            AnalyticsManager.CustomEvent("FinishedPanelTutorial", null);
        }
        //go to next panel
        else
        {
            anim.Stop();
            anim.Play("TutorialPanelIn");

            //reset panels
            for (int i = 0; i < tutorialPanels.Length; i++)
            {
                tutorialPanels[i].SetActive(i == curPanel);
            }

            AnalyticsManager.CustomEvent("TutorialPanel" + curPanel, null);
        }
    }

    public void DismissPanel()
    {
        // Ignored while any animation is still playing, so a dismissal cannot cut off a fade or
        // panel transition.
        if (anim.isPlaying)
        {
            return;
        }

        anim.Stop();
        anim.Play("TutorialPanelOut");

        SoundManager.PlaySound2D(GameSound.Menu_Forward);
    }
}

/*
 * Shows an intro screen that the player dismisses by holding two buttons together for about three
 * seconds, with a beep for each countdown second. The static hasDoneTutorial flag makes later
 * instances hide themselves at Start.
 */
using UnityEngine;
using UnityEngine.UI;
public class TutorialScreen : MonoBehaviour
{
    [SerializeField] private TutorialButton leftButton = null;
    [SerializeField] private TutorialButton rightButton = null;
    [SerializeField] private Text countdownText = null;
    /// <summary>
    /// Counts down from 4 while both buttons are held, and finishes at 1.
    /// </summary>
    private float timeToHold = 4;

    public static bool hasDoneTutorial = false;

    // first frame the instance is active: a tutorial already done this session is skipped.
    void Start()
    {
        if (hasDoneTutorial)
        {
            DidTutorial();
        }
    }

    void DidTutorial() {
        hasDoneTutorial = true;
        gameObject.SetActive(false);
        UIManager.Instance().ShowGameplayUI();
    }

    void Update()
    {
        bool pressed = leftButton.isPressed && rightButton.isPressed;
        if (pressed)
        {
            // Whole seconds before and after the decrement are compared so the short beep plays
            // once per second. For example, going from 3.02 to 2.99 beeps once and shows "2".
            int secondsBefore = (int)timeToHold;
            timeToHold -= Time.deltaTime;
            int secondsAfter = (int)timeToHold;

            if (timeToHold <= 1)
            {
                //done
                SoundManager.PlaySound2D(GameSound.Tutorial_LongBeep);
                DidTutorial();
            }
            else
            {
                if (secondsAfter != secondsBefore)
                {
                    SoundManager.PlaySound2D(GameSound.Tutorial_ShortBeep);
                }
                countdownText.text = ((int)timeToHold).ToString();
            }
        }
        else
        {
            // Releasing either button restarts the full hold and clears the countdown text.
            timeToHold = 4;
            countdownText.text = string.Empty;
        }
    }
}

/*
 * Runs a timed reward box on the start menu. Update draws the countdown fill from TorrinexTimer
 * and, while the menu is active, shows either the prize button or the time button. OpenBox plays
 * the open animations and starts GiveCoins, which pays the coins, increments the persisted
 * prizeNum and sets the next wait from that count. The opening flag keeps the prize button hidden
 * until that finishes, and Activate and Deactivate switch the menu state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
 
public class RewardBox : MonoBehaviour {
    [SerializeField] private Animator anim;
    [SerializeField] private Animator timeAnim;
    [SerializeField] private Animator availableAnim;
    [SerializeField] private Animator coinAmount;
    [SerializeField] private GameObject availableText;
    [SerializeField] private Button timeButton;
    [SerializeField] private Button prizeButton;
    [SerializeField] private Text timerText;
    [SerializeField] private Image fillTimer;
    [SerializeField] private Text coinPrizeText;

    private int prizeCoins;
    private bool startMenu;
    /// <summary>
    /// Number of boxes opened so far, persisted under prizeNum. It picks which wait length applies,
    /// and every count of 4 or more shares the last one.
    /// </summary>
    private int prizeNum;
    /// <summary>
    /// True from OpenBox until GiveCoins finishes, so Update keeps the prize button hidden during
    /// the opening animation.
    /// </summary>
    private bool opening;

    // Time between box prize timers.
    private const float box1Minutes = 7f;
    private const float box2Minutes = 20f;
    private const float box3Minutes = 60f;
    private const float box4Minutes = 120f;

    private void Start()
    {
        startMenu = true;
        prizeNum = PlayerPrefs.GetInt("prizeNum", 0);
    }

    private void Update()
    {
        // The fill is the elapsed fraction of the current wait. With prizeNum 2 (20 minutes, 1200
        // s) and 300 s left, the fill is 1 - 300/1200 = 0.75. Before any box is opened, the bar
        // stays full.
        if (prizeNum == 0)
        {
            fillTimer.fillAmount = 1f;
        }
        else if (prizeNum == 1)
        {
            fillTimer.fillAmount = Mathf.Clamp01(1f - (TorrinexTimer.Instance().GetTimeLeft() / (box1Minutes * 60f)));
        }
        else if (prizeNum == 2)
        {
            fillTimer.fillAmount = Mathf.Clamp01(1f - (TorrinexTimer.Instance().GetTimeLeft() / (box2Minutes * 60f)));
        }
        else if (prizeNum == 3)
        {
            fillTimer.fillAmount = Mathf.Clamp01(1f - (TorrinexTimer.Instance().GetTimeLeft() / (box3Minutes * 60f)));
        }
        else if (prizeNum >= 4)
        {
            fillTimer.fillAmount = Mathf.Clamp01(1f - (TorrinexTimer.Instance().GetTimeLeft() / (box4Minutes * 60f)));
        }

        if (startMenu)
        {
            if (availableText != null)
            {
                availableText.SetActive(true);
            }

            // The box stays hidden until a match has been run, the menu tutorial status reaches 2
            // and a rewarded video is available.
            if (GameController.matchesRun == 0 || GameController.menuTutorialStatus < 2 || !AdController.Instance().IsRewardedVideoAvailable())
            {
                anim.SetBool("Ready", false);
                availableAnim.SetBool("Ready", false);
                prizeButton.gameObject.SetActive(false);
                timeButton.gameObject.SetActive(false);
            }
            else
            {
                if (TorrinexTimer.Instance().PrizeAvailable())
                {
                    anim.SetBool("Ready", true);
                    availableAnim.SetBool("Ready", true);
                    prizeButton.gameObject.SetActive(!opening);
                    timeButton.gameObject.SetActive(false);
                }
                else
                {
                    anim.SetBool("Ready", false);
                    availableAnim.SetBool("Ready", false);
                    prizeButton.gameObject.SetActive(false);
                    timeButton.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            // Off the start menu, the box is forced into its not-ready state.
            anim.SetBool("Ready", false);
            availableText.SetActive(false);
        }
    }

    public void OpenBox()
    {
        anim.SetTrigger("Open");
        availableAnim.SetTrigger("Open");
        coinAmount.SetTrigger("Open");
        SoundManager.PlaySound2D(GameSound.Menu_DailyPrize, 1f);
        // Random.Range with integer arguments excludes the upper bound, so the prize is 20 to 32
        // coins.
        prizeCoins = Random.Range(20, 33);
        coinPrizeText.text = "+" + prizeCoins;
        opening = true;
        StartCoroutine(GiveCoins());
    }

    IEnumerator GiveCoins()
    {
        yield return new WaitForSeconds(1.75f);
        GameController.GetCoins(prizeCoins);
        prizeNum++;
        PlayerPrefs.SetInt("prizeNum", prizeNum);
        GameController.Save();
        yield return new WaitForSeconds(1f);

        // The count is incremented before the timer is set, so the first box opened starts a 7
        // minute wait and the fourth box onward starts a 120 minute wait.
        if (prizeNum == 1)
        {
            TorrinexTimer.Instance().SetNewPrizeTime(box1Minutes);
        }
        else if (prizeNum == 2)
        {
            TorrinexTimer.Instance().SetNewPrizeTime(box2Minutes);
        }
        else if (prizeNum == 3)
        {
            TorrinexTimer.Instance().SetNewPrizeTime(box3Minutes);
        }
        else if (prizeNum >= 4)
        {
            TorrinexTimer.Instance().SetNewPrizeTime(box4Minutes);
        }

        CurrencyUI.Instance().UpdateUI();
        timeAnim.SetTrigger("Check");
        StartCoroutine(ShowTime());
        prizeButton.gameObject.SetActive(false);
        timeButton.gameObject.SetActive(true);
        anim.SetBool("Ready", false);
        availableAnim.SetBool("Ready", false);
        opening = false;
    }

    public void CheckTime()
    {
        timeButton.gameObject.SetActive(false);
        StartCoroutine(ShowTime());
    }

    IEnumerator ShowTime()
    {
        // Refreshes the countdown text three times over 2.75 seconds, then shows the time button
        // again. CheckTime hides that button first, so it cannot be pressed during the display.
        timerText.text = TorrinexTimer.Instance().GetTimerString();
        yield return new WaitForSeconds(1f);
        timerText.text = TorrinexTimer.Instance().GetTimerString();
        yield return new WaitForSeconds(1f);
        timerText.text = TorrinexTimer.Instance().GetTimerString();
        yield return new WaitForSeconds(.75f);
        timeButton.gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        startMenu = false;
    }

    public void Activate()
    {
        startMenu = true;
    }
}

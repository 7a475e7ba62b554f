using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The UI of one mission slot: the goal, its progress and reward, the time left, and the accept
/// and claim buttons. When the time is up the slot gets a new mission, which the player accepts
/// before it counts.
/// </summary>
public class MissionSlot : MonoBehaviour
{
    // The mission slot index this UI shows.
    public int slot;

    [SerializeField]
    private Text description;
    [SerializeField]
    private Text progress;
    [SerializeField]
    private Image progressFill;
    [SerializeField]
    private Text reward;
    [SerializeField]
    private GameObject coinIcon;
    [SerializeField]
    private GameObject gemIcon;
    [SerializeField]
    private Text timer;
    [SerializeField]
    private GameObject acceptButton;
    [SerializeField]
    private GameObject claimButton;
    [SerializeField]
    private GameObject claimedMark;
    // Which of CurrencyUI's origins the reward coins fly from.
    [SerializeField]
    private int dingerOrigin;

    private MissionsManager.Mission mission;

    /// <summary>
    /// A null mission (no such slot) shows an empty slot.
    /// </summary>
    public void Populate(MissionsManager.Mission mission)
    {
        this.mission = mission;
        bool shown = mission != null;
        acceptButton.SetActive(shown && !mission.started);
        claimButton.SetActive(shown && mission.started && mission.IsCompleted() && !mission.claimed);
        claimedMark.SetActive(shown && mission.claimed);
        coinIcon.SetActive(shown && !mission.isRewardGems);
        gemIcon.SetActive(shown && mission.isRewardGems);
        if (!shown)
        {
            description.text = progress.text = reward.text = timer.text = string.Empty;
            progressFill.fillAmount = 0f;
            return;
        }
        description.text = mission.Stringify();
        progress.text = string.Format("{0}/{1}", mission.goalProgress, mission.goalAmount);
        progressFill.fillAmount = (float)mission.goalProgress / Mathf.Max(1, mission.goalAmount);
        reward.text = "+" + mission.rewardValue;
        UpdateTimer();
    }

    /// <summary>
    /// Shows the time left; once it is up, the slot's next mission replaces this one.
    /// </summary>
    public void UpdateTimer()
    {
        if (mission == null)
        {
            return;
        }
        if (mission.TimeIsUp())
        {
            Populate(MissionsManager.Instance().ReplaceMission(slot));
            return;
        }
        timer.text = Util.TimeToString((float)(mission._endDate - UnbiasedTime.Instance.Now()).TotalSeconds, false);
    }

    // The accept button: progress counts from now on.
    public void Accept()
    {
        if (mission == null || mission.started)
        {
            return;
        }
        mission.Start();
        MissionsManager.Instance().SaveMissions();
        SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
        Populate(mission);
    }

    // The claim button: a completed mission pays its reward once.
    public void Claim()
    {
        if (mission == null || !mission.IsCompleted())
        {
            SoundManager.PlaySound2D(GameSound.Menu_Error, 1f);
            return;
        }
        if (mission.Claim())
        {
            if (mission.isRewardGems)
            {
                SoundManager.PlaySound2D(GameSound.Menu_GemCollect, 1f);
                CurrencyUI.Instance().GiveRewardedGems(mission.rewardValue, dingerOrigin);
            }
            else
            {
                SoundManager.PlaySound2D(GameSound.Menu_Coin_ChaChing, 1f);
                CurrencyUI.Instance().GiveRewardedCoins(mission.rewardValue, dingerOrigin);
            }
            // The slot now waits for its next mission: the player is offered a reminder for it.
            if (PlayerPrefs.GetInt("notificationsAccepted", 0) != 1)
            {
                MissionsManager.Instance().PromptNotifications();
            }
        }
        Populate(mission);
    }
}

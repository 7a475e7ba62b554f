using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-match HUD: player list, countdown, kill feed, ping warning, ammo flashes and riding buttons.
/// </summary>
public class UIManager : Photon.MonoBehaviour
{
    // Pings above this many milliseconds show the bad-connection icon.
    private const int pingWarningThreshold = 300;

    [SerializeField] private GameObject gameplayUI;
    [SerializeField] private GameObject countdownPanel;
    [SerializeField] private Text countdownText;
    [SerializeField] private Image countdownFill;
    [SerializeField] private Text playersLeftText;
    [SerializeField] private MatchInfoEntry scoreboardEntry;
    [SerializeField] private DeathMessageQueue deathMessageQueue;
    [SerializeField] private GameObject pingWarning;
    [SerializeField] private Text levelText;
    // One flash per Weapon.Type, each hiding itself again (ObjectiveMessage).
    [SerializeField] private GameObject[] dryFireFlashes;
    // Riding: a tap on one mounts the dinosaur in reach, on the other gets off.
    [SerializeField] private GameObject rideButton;
    [SerializeField] private GameObject dismountButton;

    private readonly List<MatchInfoEntry> scoreboardRows = new List<MatchInfoEntry>();

    private static UIManager instance;

    public static UIManager Instance()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void HideGameplayUI()
    {
        gameplayUI.SetActive(false);
    }

    public void ShowGameplayUI()
    {
        gameplayUI.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the scoreboard rows from the template row, in the list's order, and shows how
    /// many players are left.
    /// </summary>
    public void RefreshPlayerList(List<ScoreboardEntry> entries)
    {
        foreach (MatchInfoEntry row in scoreboardRows)
        {
            if (row != null)
            {
                Destroy(row.gameObject);
            }
        }
        scoreboardRows.Clear();
        foreach (ScoreboardEntry entry in entries)
        {
            scoreboardRows.Add(scoreboardEntry.MakeCopy(entry));
        }
        playersLeftText.text = entries.Count.ToString();
    }

    /// <summary>
    /// Shows whole seconds left and a fill of the time left; the panel hides at zero.
    /// </summary>
    public void UpdateCountdownTimer(float timeLeft, float totalTime)
    {
        countdownPanel.SetActive(timeLeft > 0f);
        countdownText.text = Mathf.CeilToInt(Mathf.Max(0f, timeLeft)).ToString();
        countdownFill.fillAmount = totalTime > 0f ? Mathf.Clamp01(timeLeft / totalTime) : 0f;
    }

    public void ShowHidePingWarning(int ping)
    {
        pingWarning.SetActive(ping > pingWarningThreshold);
    }

    /// <summary>
    /// The player's level is the trophy tier reached plus one.
    /// </summary>
    public void ChangeLevelText()
    {
        levelText.text = (TrophiesManager.trophyUnlocked + 1).ToString();
    }

    public void ShowDinoButtons(bool canRide, bool riding)
    {
        rideButton.SetActive(canRide);
        dismountButton.SetActive(riding);
    }

    public void RideDino()
    {
        NetworkedPlayer.myPlayer.RidePromptedDinosaur();
    }

    public void DismountDino()
    {
        NetworkedPlayer.myPlayer.DoDinoDismount();
    }

    public void DidDryFire(Weapon.Type type)
    {
        int index = (int)type;
        if (index < dryFireFlashes.Length)
        {
            dryFireFlashes[index].SetActive(false);
            dryFireFlashes[index].SetActive(true);
        }
    }

    [PunRPC]
    protected void ReportKill(string killerName, string killeeName)
    {
        deathMessageQueue.Enqueue(killerName, killeeName);
    }

    [PunRPC]
    protected void ReportBoundsDeath(string playerName)
    {
        deathMessageQueue.EnqueueBoundsDeath(playerName);
    }
}

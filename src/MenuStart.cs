using UnityEngine;

/// <summary>
/// The start menu.
/// </summary>
public class MenuStart : Menu
{
    // Badge telling the player there is enough currency to spend (a costume crate costs 100 coins).
    [SerializeField]
    private GameObject spendNotification;


    // The current timed event: its panel, shown once the event arrives, and the time it has left.
    [SerializeField]
    private GameObject eventPanel;
    [SerializeField]
    private UnityEngine.UI.Text eventTimeText;

    public override void OpenMenu()
    {
        base.OpenMenu();
        CurrencyUI.Instance().UpdateUI();
        JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.START);
        // Without a reply from the events server the event is generated on the device.
        if (EventManager.Instance != null)
        {
            EventManager.Instance.FetchCurrentEventInfo(ShowEvent);
        }
    }

    private void ShowEvent(EventManager.EventInfo info)
    {
        eventPanel.SetActive(true);
        eventTimeText.text = Util.TimeToString((float)info.timeRemaining.TotalSeconds, false);
        // A player who accepted reminders is told when the event ends.
        if (PlayerPrefs.GetInt("notificationsAccepted", 0) == 1)
        {
            EventManager.Instance.DoNotifications();
        }
    }

    /// <summary>
    /// Called by the title animation once the title is shown. The first call also lets friend
    /// invites through, which Menu ignores until one call passes first as true.
    /// </summary>
    public void DoStartStuff()
    {
        StartCoroutine(ProcessDeepLink(true));
    }

    public void CheckSpendNotification()
    {
        spendNotification.SetActive(GameController.numCoins >= PrizePanel.boxCost);
    }
}

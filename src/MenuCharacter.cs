/*
 * Character menu that refreshes the coin display, offers a rewarded video for coins, and advances
 * the menu tutorial: opening at status 1 moves it to 2, and CheckDoTutorial at status 2 moves it
 * to 3, shows the upgrades tutorial and saves.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MenuCharacter : Menu
{
    [SerializeField]
    private LootBoxMenuController lootBox;
    [SerializeField]
    private GameObject vidButton;
    [SerializeField]
    private GameObject tutorialUpgrades;
    [SerializeField]
    private GameObject DisabledPrize;
    [SerializeField]
    private GameObject DisabledRare;
    [SerializeField]
    private GameObject DisabledEpic;
    private static MenuCharacter menuCharacter;

    private void Awake()
    {
        base.Awake();
        // The static reference points at the last character menu to wake.
        menuCharacter = this;
    }

    public static MenuCharacter Instance()
    {
        return menuCharacter;
    }

    public void GiveRewardedCoins(int amount)
    {
        CurrencyUI.Instance().GiveRewardedCoins(amount, 0, 0.0f);
    }

    public override void OpenMenu()
    {
        base.OpenMenu();
        CurrencyUI.Instance().UpdateUI();
        // The video button is shown again on each open whenever a rewarded video is ready.
        vidButton.SetActive(AdController.Instance().IsRewardedVideoAvailable() == true);
        CheckCoins();
        if (GameController.menuTutorialStatus == 1)
            GameController.IncrementMenuTutorialStatus();
        JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.BOTTOM);
    }

    public override void CloseMenu()
    {
        base.CloseMenu();
    }

    public void FinishedRewardedVideo()
    {
        // Grants 20 coins, shows the same number in the localized confirmation, and hides the
        // button until the menu is next opened.
        GiveRewardedCoins(20);
        ConfirmationWindow.Instance().Open(Localizer.String("gr_77", false, new string[] { "20" }));
        vidButton.SetActive(false);
    }

    public void CheckDoTutorial()
    {
        if (GameController.menuTutorialStatus == 2)
        {
            GameController.IncrementMenuTutorialStatus();
            tutorialUpgrades.SetActive(true);
            GameController.Save();
        }
    }

    public void CheckCoins()
    {
    }

    public void PressedOpenPrize()
    {

    }
}

/*
 * Builds the match-over menu at boot. It makes the results panels, the animators, the buttons and
 * the trophy tier objects under the menu's object, then hands each one to the MenuMatchOverMP
 * component by field name through Host.Build.Set. The death-menu animator's states, triggers and
 * timed events are declared here. Build() runs this after BuildCore has filled Menus and
 * MenuComponents, and before BuildNetworking and BuildSharing, which read this menu component and
 * its pictureButton field.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    // The match-over menu's content: the results panels, the death-menu animator (with DoResultsShim),
    // the trophy display and the buttons.
    public static partial class Boot
    {
        // Trophy tiers the results screen can show.
        private const int TrophyTiers = 8;

        static partial void BuildResults()
        {
            // A fresh start of the player has no prize coins waiting (the static outlives a boot in one process).
            MenuMatchOverMP.numPrizeCoins = 0;
            GameObject menuObj = Menus[MenuType.MP_MATCH_OVER];
            // The cast throws unless BuildCore registered a MenuMatchOverMP for this menu type.
            MenuMatchOverMP menu = (MenuMatchOverMP)MenuComponents[MenuType.MP_MATCH_OVER];

            // Results is the lowest layer, so every other window and overlay draws above the
            // results.
            Taps.Layer(menuObj, (int)Layer.Results);
            GameObject panel = Host.Build.Object("ResultsPanel", menuObj);
            GameObject panelAr = Host.Build.Object("ResultsPanelAR", menuObj, false);

            // The death-menu animator, on the menu's own object: results shown (then the picture button, once the
            // snapshots are taken), the rewarded-ad offer, the coins tripled (DoCoinUIUpdate, through DoResultsShim).
            GameObject dm = menu.gameObject;
            RuntimeAnimatorController states = new RuntimeAnimatorController();
            states.State("static", 0.1f);
            // NoTrophy runs 5 s, fires ShowPictureButton at its very end, then falls through to
            // ResultsIdle.
            states.State("NoTrophy", 5f, "ResultsIdle").Event(5f, "ShowPictureButton");
            states.State("ResultsIdle", 0.1f);
            states.State("RewardedAdOffer", 0.1f);
            // At 0.5 s, halfway through the 1 s state, the coin text updates; at 1 s the animator
            // returns to ResultsIdle.
            states.State("GetCoins", 1f, "ResultsIdle").Event(0.5f, "DoCoinUIUpdate");
            // With a null source, each trigger leads to its state from any state.
            states.OnTrigger(null, "static", "static").OnTrigger(null, "NoTrophy", "NoTrophy")
                .OnTrigger(null, "OfferRewardedAd", "RewardedAdOffer").OnTrigger(null, "DismissRewardedAd", "ResultsIdle")
                .OnTrigger(null, "GetCoins", "GetCoins").OnTrigger(null, "Dismiss", "ResultsIdle");
            Animator dmAnimator = Host.Build.Add<Animator>(dm);
            dmAnimator.runtimeAnimatorController = states;
            // The shim sits on the animator's own object, because Unity delivers animation events
            // to components on that object.
            Host.Build.Add<DoResultsShim>(dm, ("menu", menu));

            GameObject picture = Host.Build.Object("PictureButton", menuObj, false);
            RuntimeAnimatorController pictureStates = new RuntimeAnimatorController();
            pictureStates.State("pictureButton_idle", 0.1f);
            pictureStates.State("pictureButton_appear", 0.5f);
            Animator pictureButton = Host.Build.Add<Animator>(picture);
            pictureButton.runtimeAnimatorController = pictureStates;
            Host.Build.Add<Image>(picture);
            Host.Build.Add<Button>(picture);

            GameObject continueButtons = Host.Build.Object("ContinueButtons", menuObj, false);
            Button playAgain = Host.Build.Add<Button>(Host.Build.Object("PlayAgainButton", continueButtons));
            // Play again goes through the perk prompt rather than straight back into matchmaking.
            playAgain.onClick.AddListener(() => PerkPrompt.Instance().TryShowPerk(true));
            Button home = Host.Build.Add<Button>(Host.Build.Object("HomeButton", continueButtons));
            // leaveMatch is set so going home also leaves the current match.
            MenuSwitchButton homeSwitch = Host.Build.Add<MenuSwitchButton>(home.gameObject, ("menuType", MenuType.START), ("leaveMatch", true));
            home.onClick.AddListener(homeSwitch.OnClick);

            GameObject rewardedAd = Host.Build.Object("RewardedAdButton", menuObj, false);
            Host.Build.Add<Button>(rewardedAd).onClick.AddListener(() => AdController.Instance().ShowRewardedVideo());
            // No thanks is a child of the rewarded-ad button, so hiding the offer hides it too.
            Host.Build.Add<Button>(Host.Build.Object("NoThanksButton", rewardedAd)).onClick.AddListener(menu.NoThanksPressed);

            GameObject trophyPanel = Host.Build.Object("Trophies", menuObj);
            GameObject[] trophies = Tier("Trophy", trophyPanel), titles = Tier("TrophyTitle", trophyPanel);
            GameObject[] top = Tier("TopBand", trophyPanel), mid = Tier("MidBand", trophyPanel), bottom = Tier("BottomBand", trophyPanel);
            // A newly won trophy shows with its prize button; taking the prize dismisses the button.
            foreach (GameObject trophy in trophies)
            {
                GameObject prize = Host.Build.Object("TrophyPrizeButton", trophy);
                // The foreach variable is fresh on each pass, so each listener hides only its own
                // trophy's prize button.
                Host.Build.Add<Button>(prize).onClick.AddListener(() => { menu.TrophyPrizeAccepted(); prize.SetActive(false); });
            }

            // The menu takes an array of play-again buttons; here it holds just the one.
            Host.Build.Set(menu, "playAgainButtons", new[] { playAgain });
            Host.Build.Set(menu, "pictureButton", pictureButton);
            Host.Build.Set(menu, "dmAnimator", dmAnimator);
            Host.Build.Set(menu, "continueButtons", continueButtons);
            Host.Build.Set(menu, "rewardedAdButton", rewardedAd);
            Host.Build.Set(menu, "trophies", trophies);
            Host.Build.Set(menu, "trophyTitles", titles);
            Host.Build.Set(menu, "topBands", top);
            Host.Build.Set(menu, "midBands", mid);
            Host.Build.Set(menu, "bottomBands", bottom);
            Host.Build.Set(menu, "trophyKills", Host.Build.Label(trophyPanel, "TrophyKills"));
            // Each Set names a menu field by string, so these strings must match the component's
            // field names as they are spelled there.
            Host.Build.Set(menu, "confettii", Host.Build.Add<ParticleSystem>(Host.Build.Object("Confetti", menuObj)));
            foreach (string field in new[] { "killsLabelText", "rankValueText", "rankTitle", "killCountValueText", "gearValueText", "scoreValueText", "coinsValueText" })
            {
                // Each label is named after the field it fills, e.g. the "rankValueText" label
                // goes into rankValueText.
                Host.Build.Set(menu, field, Host.Build.Label(panel, field));
            }
            Host.Build.Set(menu, "tripleCoinsText", Host.Build.Label(rewardedAd, "TripleCoins"));
            Host.Build.Set(menu, "resultsPanel_NORMAL", panel);
            Host.Build.Set(menu, "resultsPanel_AR", panelAr);
            Host.Build.Set(menu, "resultText_AR", Host.Build.Label(panelAr, "Result"));
            Host.Build.Set(menu, "rewardText_AR", Host.Build.Label(panelAr, "Reward"));
        }

        // One object per trophy tier, shown one at a time by the menu.
        private static GameObject[] Tier(string name, GameObject parent)
        {
            // With TrophyTiers at 8, the objects are named Trophy0 to Trophy7. Trophies, titles
            // and bands share one index per tier.
            GameObject[] tier = new GameObject[TrophyTiers];
            for (int i = 0; i < tier.Length; i++)
            {
                tier[i] = Host.Build.Object(name + i, parent, false);
            }
            return tier;
        }
    }
}

/*
 * Builds and runs the multiplayer match-over screen. Populate turns the local player's rank, kills
 * and equipped gear into a gear percentage, a match score and a coin reward, then records stats,
 * missions, the cumulative high score, snapshots and trophy progress. OpenMenu then uses the
 * coinsCollected and placement values Populate left behind to log analytics, add the coins to the
 * static numPrizeCoins pool, offer a rewarded ad and play the results sound. The pool grows with
 * the ad bonus and trophy prize, and is paid out when the menu closes or the app pauses or quits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.Analytics;

using static Clothing;
using static Weapon;

/// <summary>
/// The latest instance to run Awake is kept in a static field and returned by Instance, which
/// static callers such as adsuccess10 use.
/// </summary>
public class MenuMatchOverMP : Menu {

	[SerializeField] Button[] playAgainButtons;
	[SerializeField] Animator pictureButton;
	[SerializeField] Animator dmAnimator;
	[SerializeField] GameObject continueButtons;
	[SerializeField] GameObject rewardedAdButton;
	[SerializeField] GameObject[] trophies;
	[SerializeField] GameObject[] trophyTitles;
	[SerializeField] GameObject[] topBands;
	[SerializeField] GameObject[] midBands;
	[SerializeField] GameObject[] bottomBands;
	[SerializeField] Text trophyKills;
	[SerializeField] LootBoxMenuController lootBox;
	[SerializeField] Text getCoinsText;
	[SerializeField] ParticleSystem confettii;
	[SerializeField] Text killsLabelText;
	[SerializeField] Text rankValueText;
	[SerializeField] Text rankTitle;
	[SerializeField] Text killCountValueText;
	[SerializeField] Text gearValueText;
	[SerializeField] Text scoreValueText;
	[SerializeField] Text coinsValueText;
	[SerializeField] Text tripleCoinsText;
	[SerializeField] Transform trophyBodyParent;

	[SerializeField] GameObject resultsPanel_NORMAL;
	[SerializeField] GameObject resultsPanel_AR;
	[SerializeField] Text resultText_AR;
	[SerializeField] Text rewardText_AR;
	
	const int pointsPerKill = 10;
	const int pointsPerLevel = 5;
	const int pointsPerCoin = 1;

	static MenuMatchOverMP menu;

	/// <summary>
	/// Makes Populate run once per match; PlayAgain and ClearDonePopulate clear it.
	/// </summary>
	bool donePopulate = false;
	int placement;
	bool newTrophy;
	/// <summary>
	/// Coins earned in the last populated match, also read by the reward and analytics code after
	/// Populate has set it.
	/// </summary>
	public static int coinsCollected = 0;
	int localMatchesRun = 0;
	bool doRewardedVid = false;
	/// <summary>
	/// Coins waiting to be credited. OpenMenu zeroes the pool, then the match reward, ad bonus and
	/// trophy prize are added to it before it is paid out.
	/// </summary>
	public static int numPrizeCoins = 0;

	public void GiveCollectedCoins () {
		numPrizeCoins += coinsCollected;
	}
	public void GiveRewardedCoins (int amount) {
		numPrizeCoins += amount;
	}
	protected override void Awake () {
		base.Awake();
		menu = this;
	}
	public static MenuMatchOverMP Instance () {
		return menu;
	}
	/// <summary>
	/// In AR, puts the picture button on the Default layer and disables its buttons, renderers and
	/// images; it also switches between the AR and normal results panels when each exists.
	/// </summary>
	private void StyleForAR (bool ar) {
		Util.SetLayerRecursively (pictureButton.gameObject, LayerMask.NameToLayer(ar ? "Default" : "UI"));
		foreach (Button b in pictureButton.GetComponentsInChildren<Button>(true))
			b.interactable = !ar;
		foreach (Renderer r in pictureButton.GetComponentsInChildren<Renderer>(true))
			r.enabled = !ar;
		foreach (Image im in pictureButton.GetComponentsInChildren<Image>(true))
			im.enabled = !ar;
		if (resultsPanel_AR != null)
			resultsPanel_AR.SetActive (ar);
		if (resultsPanel_NORMAL != null)
			resultsPanel_NORMAL.SetActive (!ar);
	}
	public void Populate (int rank, int outOf) {
		// Styling runs before the guard below, so a repeated call still updates the AR layout.
		StyleForAR (ArMatchManager.inArMode);
		if (donePopulate || MatchManager.isInTutorial || MatchManager.Instance().GameHasEnded())
			return;
		bool didNotFinish = false;
		ClothingComboDescriptor[] clothingDescriptors = new ClothingComboDescriptor[0];
		WeaponDescriptor[] gunDescriptors = new WeaponDescriptor[0];
		// With a live player object, gear comes from it, and a player that never spawned counts as
		// not finished. Without one, the stored descriptor arrays are used, or empty arrays if
		// they are null.
		if (NetworkedPlayer.myPlayer != null) {
			clothingDescriptors = NetworkedPlayer.myPlayer.ClothingDescriptors();
			gunDescriptors = NetworkedPlayer.myPlayer.GunDescriptors();
			if (!NetworkedPlayer.myPlayer.hasSpawned)
				didNotFinish = true;
		} else {
			if (NetworkedPlayer.myClothingDescriptors != null)
				clothingDescriptors = NetworkedPlayer.myClothingDescriptors;
			if (NetworkedPlayer.myGunDescriptors != null)
				gunDescriptors = NetworkedPlayer.myGunDescriptors;
		}
		int kills = 0;
		ScoreboardEntry myEntry;
		if (MatchManager.Instance().MyScore(out myEntry)) {
			kills = myEntry.kills;
		}

		int totalPoints = 0;
		int myTotalPoints = 0;
		// Each slot, null or not, adds the 30-point maximum to totalPoints, while myTotalPoints
		// gets 10, 20 or 30 by rarity. So an empty slot pulls the gear percentage down.
		foreach (ClothingComboDescriptor cd in clothingDescriptors) {
			if (cd != null) {
				switch (cd.rarity) {
					case Rarity.COMMON:
						myTotalPoints += pointsPerKill;
						break;
					case Rarity.UNCOMMON:
						myTotalPoints += 2 * pointsPerKill;
						break;
					case Rarity.RARE:
						myTotalPoints += 3 * pointsPerKill;
						break;
				}
			}
			totalPoints += 3 * pointsPerKill;
		}
		foreach (WeaponDescriptor wd in gunDescriptors) {
			if (wd != null) {
				switch (wd.rarity) {
					case Rarity.COMMON:
						myTotalPoints += pointsPerKill;
						break;
					case Rarity.UNCOMMON:
						myTotalPoints += 2 * pointsPerKill;
						break;
					case Rarity.RARE:
						myTotalPoints += 3 * pointsPerKill;
						break;
				}
				// A non-melee weapon scores 10 less. A rare gun earns 20 of its 30.
				if (wd.type != Weapon.Type.MELEE)
					myTotalPoints -= pointsPerKill;
			}
			totalPoints += 3 * pointsPerKill;
		}


		
		// RANK
		rankValueText.text = String.Format ("{0}/{1}", rank.ToString(), outOf.ToString());
		rankTitle.text = string.Format ("{0}: {1}", Localizer.String("gr_56"), Util.OrdinalSuffix(rank));

		if (ArMatchManager.inArMode) {
			resultText_AR.text = Localizer.String (rank <= 1 ? "gr_455" : "gr_456");
		}
		// KILLS
		if (NetworkManagerTorrinex.IsInOfflineMode()) {
			switch (GameController.difficulty) {
				case Difficulty.EASY:
					killsLabelText.text = string.Format ("<color=#9FB7CDFF>{0}</color> {1}", Localizer.String("gr_164", true), Localizer.String("gr_79"));
					break;
				case Difficulty.MEDIUM:
					killsLabelText.text = string.Format ("<color=#9FB7CDFF>{0}</color> {1}", Localizer.String("gr_165", true), Localizer.String("gr_79"));
					break;
				case Difficulty.HARD:
					killsLabelText.text = string.Format ("<color=#9FB7CDFF>{0}</color> {1}", Localizer.String("gr_166", true), Localizer.String("gr_79"));
					break;
				case Difficulty.PRO:
					killsLabelText.text = string.Format ("<color=#9FB7CDFF>{0}</color> {1}", Localizer.String("gr_167", true), Localizer.String("gr_79"));
					break;
			}
		} else {
			killsLabelText.text = Localizer.String("gr_79");
		}
		if (didNotFinish) {
			killCountValueText.text = "--";
			gearValueText.text = "--";
		} else {
			killCountValueText.text = string.Format ("{0}", kills.ToString());
			// Example: two clothing slots (common and uncommon) and one rare gun give
			// myTotalPoints 10+20+20=50 of 90. 50/90*100 is 55.6, which CeilToInt rounds up to
			// 56%.
			gearValueText.text = string.Format ("{0}%", totalPoints > 0 ? Mathf.CeilToInt ((float)myTotalPoints / totalPoints * 100f) : 0);
		}
		donePopulate = true;

		// HIGH SCORE
		float killPointsPercent = 100f;
		if (NetworkManagerTorrinex.IsInOfflineMode()) {
			switch (GameController.difficulty) {
				case Difficulty.EASY:
					killPointsPercent = 50f;
					break;
				case Difficulty.HARD:
					killPointsPercent = 150f;
					break;
				case Difficulty.PRO:
					killPointsPercent = 200f;
					break;
			}
		}
		if (didNotFinish) {
			killPointsPercent = 0;
		}
		// InverseLerp clamps each term to 0..1: rank maps 1→1 and outOf→0, and kills count against
		// outOf-1 opponents. Example: online, rank 1 of 4, 3 kills, gear 50/90 gives 100 + 100 +
		// 27.8 = 127.8, which rounds to 128.
		int highScore = Mathf.RoundToInt (100f * Mathf.InverseLerp (outOf, 1f, rank) +
			killPointsPercent * Mathf.InverseLerp (0f, outOf - 1f, kills) +
			50f * Mathf.InverseLerp (0f, totalPoints, myTotalPoints));
		// Offline scores are halved with integer division before being clamped to 5..250. A player
		// who did not finish always ends at 0.
		if (NetworkManagerTorrinex.IsInOfflineMode())
			highScore = highScore/2;
		if (highScore < 5) {
			highScore = 5;
		}
		if (highScore > 250) {
			highScore = 250;
		}
		if (didNotFinish) {
			highScore = 0;
		}

		if (didNotFinish) {
			coinsCollected = 0;
			scoreValueText.text = string.Format ("{0}: {1}", Localizer.String("gr_179", true), "--");
			coinsValueText.text = coinsCollected.ToString ();
		}
		else {
			// COINS COLLECTED
			coinsCollected = Mathf.Max(highScore / (pointsPerKill - GameController.coinMultLevel), 5);
			coinsCollected += rank == 1 ? pointsPerKill : 0;
			coinsCollected = Mathf.Min(coinsCollected, GameController.earnableCoins);
			// In AR the reward is a flat 10 for a win or 5 otherwise, still capped by
			// earnableCoins.
			if (ArMatchManager.inArMode)
				coinsCollected = Mathf.Min (rank <= 1 ? pointsPerKill : 5, GameController.earnableCoins);
			GameController.AddEarnableCoins (-coinsCollected);
			scoreValueText.text = string.Format ("{0}: {1}", Localizer.String("gr_179", true), highScore.ToString ());
			coinsValueText.text = coinsCollected.ToString ();
			if (rewardText_AR != null)
				rewardText_AR.text = coinsValueText.text;
			// STAT TRACKING
			if (NetworkManagerTorrinex.IsInOfflineMode()) {
				// Offline wins only count when there was more than one participant. Online podium
				// places below need at least 3 participants.
				if (rank == 1 && outOf > 1) {
					switch (GameController.difficulty) {
						case Difficulty.EASY:
							GameController.playerStats.offlineEasyWins++;
							break;
						case Difficulty.MEDIUM:
							GameController.playerStats.offlineMediumWins++;
							break;
						case Difficulty.HARD:
							GameController.playerStats.offlineHardWins++;
							break;
						case Difficulty.PRO:
							GameController.playerStats.offlineProWins++;
							break;
					}
				}
				GameController.playerStats.offlineKills += kills;
				GameController.playerStats.offlineMatches += 1;
			} else {
				if (outOf >= 3) {
					switch (rank) {
						case 1:
							GameController.playerStats.onlineFirstPlaces++;
							break;
						case 2:
							GameController.playerStats.onlineSecondPlaces++;
							break;
						case 3:
							GameController.playerStats.onlineThirdPlaces++;
							break;
					}
				}
				GameController.playerStats.onlineKills += kills;
				GameController.playerStats.onlineMatches += 1;
			}
			// The updated stats are saved as JSON under the "playerStats" key, and
			// GameController.Save runs only when serialization produced a non-empty string.
			string statsObject = JsonUtility.ToJson (GameController.playerStats);
			if (!String.IsNullOrEmpty (statsObject)) {
				PlayerPrefs.SetString ("playerStats", statsObject);
				GameController.Save ();
			}
		}

		if (rank == 1 && outOf > 1) {
			if (!NetworkManagerTorrinex.IsInOfflineMode())
				MissionsManager.Instance().ProgressMissions (MissionGoal.WIN_ONLINE, 1);
			else {
				switch (GameController.difficulty) {
					case Difficulty.EASY:
						MissionsManager.Instance().ProgressMissions (MissionGoal.WIN_EASY, 1);

						break;
					case Difficulty.MEDIUM:
						MissionsManager.Instance().ProgressMissions (MissionGoal.WIN_MEDIUM, 1);
						break;
					case Difficulty.HARD:
						MissionsManager.Instance().ProgressMissions (MissionGoal.WIN_HARD, 1);
						break;
					case Difficulty.PRO:
						MissionsManager.Instance().ProgressMissions (MissionGoal.WIN_PRO, 1);
						break;
				}
			}
		}
		// These mission, high-score and snapshot steps also run for a player who did not finish,
		// using 0 for the score and rank.
		MissionsManager.Instance().ProgressMissions (MissionGoal.GEAR_SCORE, myTotalPoints);
		MissionsManager.Instance().ProgressMissions (MissionGoal.XP, highScore);
		// The stored "highScore" is a running total of every match score, and the whole total is
		// reported to the leaderboard.
		int oldHighScore = PlayerPrefs.GetInt ("highScore", 0);
		int totalHighScore = oldHighScore + highScore;
		PlayerPrefs.SetInt ("highScore", totalHighScore);
		AppAdvisory.social.LeaderboardManager.ReportScore (totalHighScore);
		// A snapshot is saved when this rank ties or beats the best one recorded, or when none has
		// been recorded yet (highestRank at or below 0).
		if (rank <= HighScoreSnapshot.highestRank || HighScoreSnapshot.highestRank <= 0) {
			HighScoreSnapshot.Instance().SaveInfo(
				Head.SelectedHeadId(),
				clothingDescriptors, 
				gunDescriptors,
				didNotFinish ? 0 : rank);
		}
		if (!ArMatchManager.inArMode) {
			// The picture snapshots are delayed 3 seconds and skipped in AR, where the picture
			// button is not shown.
			StartCoroutine(WaitThenMakeSnapshot(3, Head.SelectedHeadId(), clothingDescriptors, gunDescriptors, didNotFinish ? 0 : rank));
		}
		placement = didNotFinish ? 0 : rank;

		// Trophies
		trophyKills.text = TrophiesManager.Instance().GetCurrentTargetXP().ToString();
		// SubmitXP returning true means a trophy was unlocked. Each of the five trophy arrays is
		// then shown only at that index, so the other arrays must be at least as long as trophies.
		if (TrophiesManager.Instance().SubmitXP(highScore)) {
			trophyKills.text = TrophiesManager.Instance().GetTargetXP(TrophiesManager.trophyUnlocked).ToString();
			newTrophy = true;
			for (int i = 0; i < trophies.Length; i ++) {
				trophies[i].SetActive(i == TrophiesManager.trophyUnlocked);
				trophyTitles[i].SetActive(i == TrophiesManager.trophyUnlocked);
				topBands[i].SetActive(i == TrophiesManager.trophyUnlocked);
				midBands[i].SetActive(i == TrophiesManager.trophyUnlocked);
				bottomBands[i].SetActive(i == TrophiesManager.trophyUnlocked);
			}
		}
	}
	IEnumerator WaitThenMakeSnapshot (float waitTime, string headId, ClothingComboDescriptor[] clothingDescriptors, WeaponDescriptor[] gunDescriptors, int rank) {
		yield return new WaitForSeconds (waitTime);
		HighScoreSnapshot.Instance().MakeSnapshot(headId, clothingDescriptors, gunDescriptors, rank);
		yield return Util.WaitForSeconds(1f, 0.1f);
		ShareSnapshot.Instance ().MakeSnapshot (headId, clothingDescriptors, gunDescriptors, rank);
	}

	/// <summary>
	/// The pool is reset before DoResultsMenu adds this match's coins. This menu reads
	/// coinsCollected and placement as the latest Populate left them.
	/// </summary>
	public override void OpenMenu () {
		base.OpenMenu ();
		numPrizeCoins = 0;

		foreach (Button b in playAgainButtons) {
			if (b != null) {
				b.enabled = true;
			}
		}
		pictureButton.gameObject.SetActive (false);
		JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.DEATH);
		dmAnimator.SetTrigger ("NoTrophy");
		DoResultsMenu ();
		ResultsSound ();
	}
	// Every way off this screen closes it (START, or the next match's CloseAllMenus), so the
	// prize coins added up here fly to the coin counter then, as MenuCharacter's do.
	public override void CloseMenu () {
		base.CloseMenu ();
		if (numPrizeCoins > 0) {
			CurrencyUI.Instance().GiveRewardedCoins (numPrizeCoins);
			numPrizeCoins = 0;
		}
	}
	// Closing the app on this screen credits at once the prize coins that have not flown yet.
	protected override void OnApplicationPause (bool pauseStatus) {
		base.OnApplicationPause (pauseStatus);
		if (pauseStatus)
			OnApplicationQuit ();
	}
	void OnApplicationQuit () {
		if (numPrizeCoins > 0) {
			GameController.GetCoins (numPrizeCoins);
			numPrizeCoins = 0;
			PlayerPrefs.Save ();
		}
	}
	public static bool noThanksPressed = false;

	/// <summary>
	/// placement is 1 only for a finished first place, so it alone gets the winner sound and
	/// confetti.
	/// </summary>
	public void ResultsSound () {
		if (placement == 1) {
			SoundManager.PlaySound2D(GameSound.Menu_Results_First);
			confettii.Play ();
		} else {
			SoundManager.PlaySound2D(GameSound.Menu_Results_Regular);
		}
	}
	/// <summary>
	/// The analytics event logs the match number before IncrementMatchRun advances it. The ad is
	/// offered only when a rewarded video is ready and coins were earned; otherwise noThanksPressed
	/// is set straight away.
	/// </summary>
	public void DoResultsMenu () {
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add("matchNum", GameController.matchesRun);
		eventData.Add("coins", coinsCollected);
		AnalyticsManager.CustomEvent("FinishedMatch", eventData);
		GameController.IncrementMatchRun();
		localMatchesRun++;

		GiveCollectedCoins ();
		continueButtons.SetActive (true);
		rewardedAdButton.SetActive (false);
		if (AdController.Instance().IsRewardedVideoAvailable() && coinsCollected > 0) {
			doRewardedVid = true;
		} else {
			noThanksPressed = true;
		}
		

		if (doRewardedVid) {
			AnalyticsManager.CustomEvent("OfferedRewardedAd_DM", null);
			dmAnimator.SetTrigger("OfferRewardedAd");
			AdController.vidOffered = true;
			doRewardedVid = false;
			// The offer shows three times the reward, since watching the ad adds double on top of
			// the coins already pooled.
			tripleCoinsText.text = (coinsCollected*3).ToString ();
		}
	}

	public void FinishedRewardedVideo () {
		dmAnimator.SetTrigger("DismissRewardedAd");
		AnalyticsManager.CustomEvent("WatchedRewardedAd_DM", null);
		
		// After the ad, the pool holds 3× coinsCollected, which UpdateCoinsValueText then
		// displays.
		GiveRewardedCoins (coinsCollected * 2);
		dmAnimator.SetTrigger("GetCoins");
		SoundManager.PlaySound2D(GameSound.Menu_Coin_ChaChing);
	}

	public void UpdateCoinsValueText () {
		coinsValueText.text = (coinsCollected*3).ToString ();
		if (rewardText_AR != null)
			rewardText_AR.text = coinsValueText.text;
	}

	public void ShowPictureButton () {
		if (ArMatchManager.inArMode)
			return;
		pictureButton.gameObject.SetActive (true);
		pictureButton.Play ("pictureButton_appear");
	}

	/// <summary>
	/// Clearing donePopulate lets the next match's results populate. A non-empty room name joins
	/// that game; otherwise random matchmaking starts.
	/// </summary>
	public void PlayAgain (string name = null, bool friendGame = false) {
		donePopulate = false;
		dmAnimator.SetTrigger("static");
		MatchManager.Instance().CleanUp();
		SoundManager.PlaySound2D(GameSound.Menu_TitleSound);


		if (!String.IsNullOrEmpty(name)) {
			NetworkManagerTorrinex.Instance().JoinGame(name, false, friendGame);
		} else {
			var eventData = new Dictionary<string, object>();
			eventData.Add("matchNum", GameController.matchesRun);
			AnalyticsManager.CustomEvent("InitiatedJoinMatch", eventData);
			NetworkManagerTorrinex.Instance().JoinRandomGame(false, MatchmakingMode.FillRoom);
		}
	}

	public void TrophyPrizeAccepted () {
		dmAnimator.SetTrigger("Dismiss");
		SoundManager.PlaySound2D(GameSound.Menu_Coin_ChaChing);
		// The 50-coin trophy prize joins the pool and is paid out when the menu closes.
		numPrizeCoins += 50;
	}

	public void ClearDonePopulate () {
		donePopulate = false;
	}

	// Rewarded Ad
	public void NoThanksPressed () {
		dmAnimator.SetTrigger("DismissRewardedAd");
		noThanksPressed = true;
	}

	/// <summary>
	/// Sends rewarded-ad completion to whichever of the match-over or character menus is current.
	/// For any other menu it does nothing.
	/// </summary>
	public void adsuccess10 ()
	{
		if (MenusManager.Instance().GetCurMenuType() == MenuType.MP_MATCH_OVER)
		{
			Instance().FinishedRewardedVideo();
		}
		else if (MenusManager.Instance().GetCurMenuType() == MenuType.CHARACTER)
		{
			MenuCharacter.Instance().FinishedRewardedVideo();
		}
	}
}

/*
 * Runs a single-player tutorial as a numbered step machine on top of the match flow. Player
 * actions (moving, shooting, pickups) and fallback timers both call AdvanceTutorial with the step
 * they expect, and only a call matching the current step moves it on. Odd steps mostly show a
 * prompt and freeze input, while even steps hide it, unfreeze input and start a fallback timer.
 * Later steps scatter loot, spawn bots near the player and end with a summary prompt. The final
 * step leaves the Photon room and either returns to the start menu or joins a random match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Photon;

/// <summary>
/// The static instance is set in Awake. tutorialStep only ever grows, by one per accepted
/// AdvanceTutorial call.
/// </summary>
public class TutorialManager : MatchManager {
	[SerializeField] private GameObject prompt1 = null;
	[SerializeField] private GameObject prompt2 = null;
	[SerializeField] private GameObject prompt3 = null;
	[SerializeField] private GameObject prompt4 = null;
	[SerializeField] private GameObject prompt5 = null;
	[SerializeField] private GameObject prompt5_a = null;
	[SerializeField] private GameObject prompt5_b = null;
    [SerializeField] private GameObject prompt6 = null;

	[SerializeField] private Animator smgAnimator = null;

	[SerializeField] private GameObject playerCounter = null;

	[SerializeField] public Transform startPosition = null;
	[SerializeField] public Transform zoneStartPosition = null;
	[SerializeField] private Transform lootOrigin = null;
	[SerializeField] private Transform lootForward = null;
	[SerializeField] private Transform lootRight = null;

    [SerializeField] private GameObject firstTutObj = null;
    [SerializeField] private GameObject otherTutObj = null;

    /// <summary>
    /// Holds the most recently awoken instance, which Current() returns.
    /// </summary>
    private static TutorialManager tutorialManager;
	private int tutorialStep = 0;

	/// <summary>
	/// The three counters accumulate only while their matching step (2, 4 or 8) is current, and
	/// they are never reset.
	/// </summary>
	private float totalMoveDist = 0;
	private int totalPickups = 0;
	private float totalShootTime = 0;

    private bool playedEndSound = false;

	public static TutorialManager Current() {
		return tutorialManager;
	}

	public void OnDisconnectedFromPhoton() {
		QuitTutorial(false);
	}

	protected virtual void Awake() {
        base.Awake();

        // Input starts frozen and stays frozen until step 2 unfreezes it.
        tutorialManager = this;

		//if they freeze on this step for too long, warp them to the next one
		StartCoroutine(WaitThenDo(6, () =>{
			if (tutorialStep == 0) {
				AdvanceTutorial(0);
			}
		}));

       InputManager.Freeze();
	}

	protected override void Start() {
		base.Start();

		GameController.difficulty = Difficulty.EASY;
	}

	/// <summary>
	/// Left empty so the base class's per-frame match logic does not run during the tutorial.
	/// </summary>
	protected override void Update() {
	}

	private IEnumerator WaitThenDo(float waitTime, System.Action action) {
		yield return new WaitForSeconds(waitTime);

		if (action != null) action.Invoke();
	}

	/// <summary>
	/// Distance accumulates across calls. Once the total passes 20, step 2 ends; for example, calls
	/// of 8, 8 and 5 reach 21 on the third call.
	/// </summary>
	public void PlayerMoved(float dist) {
		if (tutorialStep == 2) {
			totalMoveDist += dist;

			if (totalMoveDist > 20) {
				AdvanceTutorial(2);
			}
		}
	}

	/// <summary>
	/// Shooting time is summed from per-frame deltas, so more than 2 seconds of shooting in total,
	/// not necessarily continuous, ends step 4.
	/// </summary>
	public void PlayerShot(float deltaTime) {
		if (tutorialStep == 4) {
			totalShootTime += deltaTime;

			if (totalShootTime > 2) {
				AdvanceTutorial(4);
			}
		}
	}

	/// <summary>
	/// The 1.5 second delay lets the player see the pickup before the next prompt, and the inner
	/// check avoids acting if the step moved on meanwhile.
	/// </summary>
	public void PlayerPickedUpSMG() {
		if (tutorialStep == 6) {
			StartCoroutine(WaitThenDo(1.5f, () =>{
				if (tutorialStep == 6) {
					AdvanceTutorial(6);
				}
			}));
		}
	}

	/// <summary>
	/// Each call at step 8 counts one pickup, and the advance is scheduled from the second onward.
	/// Extra scheduled timers are harmless because AdvanceTutorial ignores a step that has already
	/// passed.
	/// </summary>
	public void PlayerPickedUpArmor() {
		if (tutorialStep == 8) {
			totalPickups++;

			if (totalPickups >= 2) {
				StartCoroutine(WaitThenDo (1.5f, () => {
					if (tutorialStep == 8) {
						AdvanceTutorial(8);
					}
				}));
			}
		}
	}

	/// <summary>
	/// Becomes true once the bot fight at step 11 begins and stays true afterwards.
	/// </summary>
	public bool ShouldDoPlayZone() {
		return tutorialStep >= 11;
	}

	/// <summary>
	/// Callers pass the step they expect to be current, so duplicate or late triggers (player
	/// action plus fallback timer) are ignored. The switch runs on the new value; for example,
	/// AdvanceTutorial(4) at step 4 sets step 5 and runs its case.
	/// </summary>
	public void AdvanceTutorial(int step) {
		if (tutorialStep != step) return;

        float randOffset = 0;

		tutorialStep++;
		switch (tutorialStep) {
			case 1:
				UIManager.Instance().HideGameplayUI();
				prompt1.SetActive(true);
				break;

			case 2:
				prompt1.SetActive(false);
				SoundManager.PlaySound2D(GameSound.Menu_Forward);
				InputManager.Unfreeze();

				UIManager.Instance().ShowGameplayUI();

				// Fallback: if the player has not moved far enough within 15 seconds, the tutorial
				// moves on anyway.
				StartCoroutine(WaitThenDo(15, () => {
					if (tutorialStep == 2) {
						AdvanceTutorial(2);
					}
				}));
				break;

			case 3:
				prompt2.SetActive(true);

				UIManager.Instance().HideGameplayUI();

				SoundManager.PlaySound2D(GameSound.Menu_Switch);
				InputManager.Freeze();
				break;

			case 4:
				prompt2.SetActive(false);
				SoundManager.PlaySound2D(GameSound.Menu_Forward);
				InputManager.Unfreeze();

				UIManager.Instance().ShowGameplayUI();

				StartCoroutine(WaitThenDo(15, () => {
					if (tutorialStep == 4) {
						AdvanceTutorial(4);
					}
				}));
				break;

			case 5: {
					prompt3.SetActive(true);

					SoundManager.PlaySound2D(GameSound.Menu_Switch);
					InputManager.Freeze();

					UIManager.Instance().HideGameplayUI();

                        // Five light weapons are placed around the player 72 degrees apart, with a
                        // shared random turn of ±90 and ±15 of jitter each. For example, an offset
                        // of 30 gives headings near 30, 102, 174, 246 and 318 at 2–5 units away.
                        randOffset = Random.Range(-90f, 90f);
					for (int i = 0; i < 5; i++) {
						NavMeshHit lootHit;
						// The point is snapped to the nearest mesh position on the SMALL group
						// with an unlimited search radius; if sampling fails, that weapon is
						// simply not created.
						if (NavMeshHandler.SamplePosition(
							    NetworkedPlayer.myPlayer.transform.position +
							    (Quaternion.Euler(0, 72 * i + randOffset + Random.Range(-15f, 15f), 0) * Vector3.forward * Random.Range(2f, 5f)),
								out lootHit,
								float.PositiveInfinity,
								E_NAV_GROUP.SMALL)) {
							WeaponPickup pickup = WeaponPickup.CreateLight();
							// Half of the drops are rolled 180 degrees about the forward axis
							// before a random yaw, which varies how they lie.
							pickup.Drop(lootHit.position + Vector3.up * 1f, (Random.Range(0, 2) == 0 ? Quaternion.Euler(Vector3.forward * 180) : Quaternion.identity) * Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)), false);
						}
					}
				}
				break;

			case 6:
				prompt3.SetActive(false);
				SoundManager.PlaySound2D(GameSound.Menu_Forward);
				InputManager.Unfreeze();

				UIManager.Instance().ShowGameplayUI();

				smgAnimator.SetBool("Tutorial", true);

				StartCoroutine(WaitThenDo(15, () => {
					if (tutorialStep == 6) {
						AdvanceTutorial(6);
					}
				}));
				break;

			case 7: {
					// Weapons still visible from step 5 are deregistered from the local player
					// before being hidden, so they stop counting as nearby pickups.
					WeaponPickup[] weaponPickups = GameObject.FindObjectsOfType<WeaponPickup>();
					foreach (WeaponPickup p in weaponPickups) {
						if (!p.IsHidden()) {
							p.DeregisterWithPlayer(NetworkedPlayer.myPlayer);
							p.gameObject.SetActive(false);
						}
					}

                        randOffset = Random.Range(-90f, 90f);
					for (int i = 0; i < 7; i++) {
						NavMeshHit lootHit;
						if (NavMeshHandler.SamplePosition(
							    NetworkedPlayer.myPlayer.transform.position +
							    (Quaternion.Euler(0, 360/7 * i + randOffset + Random.Range(-10f, 10f), 0) * Vector3.forward * Random.Range(2f, 5f)),
								out lootHit,
								float.PositiveInfinity,
								E_NAV_GROUP.SMALL)) {
							// The COUNT values are passed as the rarity and clothing type
							// arguments.
							ClothingPickup cp = ClothingPickup.CreateRandom(Rarity.COUNT, Clothing.Type.COUNT);
							cp.Drop(lootHit.position + Vector3.up * 1f, Quaternion.Euler(0, Random.Range(0f, 360f), 0), false);
						}
					}

					prompt4.SetActive(true);

					SoundManager.PlaySound2D(GameSound.Menu_Switch);
					InputManager.Freeze();

					smgAnimator.SetBool("Tutorial", false);

					UIManager.Instance().HideGameplayUI();
				}
				break;

			case 8:
				prompt4.SetActive(false);
				SoundManager.PlaySound2D(GameSound.Menu_Forward);
				InputManager.Unfreeze();

				UIManager.Instance().ShowGameplayUI();

				StartCoroutine(WaitThenDo(15, () => {
					if (tutorialStep == 8) {
						AdvanceTutorial(8);
					}
				}));
				break;

			case 9: {
					// Hides every remaining visible world pickup, both clothing and leftover
					// weapons, before the loot-rain step.
					WorldPickup[] pickups = GameObject.FindObjectsOfType<WorldPickup>();
					foreach (WorldPickup p in pickups) {
						if (!p.IsHidden()) {
							p.DeregisterWithPlayer(NetworkedPlayer.myPlayer);
							p.gameObject.SetActive(false);
						}
					}

					prompt5.SetActive(true);
					prompt5_a.SetActive(true);

					SoundManager.PlaySound2D(GameSound.Menu_Switch);
					UIManager.Instance().HideGameplayUI();
					InputManager.Freeze();
				}
				break;

			// Input stays frozen here; only the sub-prompt changes while DropTutorialLoot spreads
			// loot across the arena.
			case 10:
				prompt5_a.SetActive(false);
				prompt5_b.SetActive(true);
				SoundManager.PlaySound2D(GameSound.Menu_Switch);

				StartCoroutine(DropTutorialLoot());
				break;

			case 11: {
					playerCounter.SetActive(true);

					//set the AI spawn nearby
					Vector2 normalizedPlayerPos = Arena.Current().WorldPositionToNormalizedPosition(NetworkedPlayer.myPlayer.transform.position);
					AIPlayer[] aiPlayers = GameObject.FindObjectsOfType<AIPlayer>();
					foreach (AIPlayer ai in aiPlayers) {
						if (ai != null && ai.photonView != null) {
							Vector2 correctedPos;
							ai.SetSpawnPosition(Arena.Current().NormalizedPositionToWalkablePosition(normalizedPlayerPos + new Vector2(Random.Range(0.1f, 0.2f) * (Random.Range(0, 2) == 0 ? -1 : 1), Random.Range(0.1f, 0.2f) * (Random.Range(0, 2) == 0 ? -1 : 1)), out correctedPos, E_NAV_GROUP.SMALL));
							// Inside this branch ai is non-null, so the DoSpawn RPC always goes to
							// the master client.
							ai.photonView.RPC("DoSpawn", ai != null ? PhotonNetwork.masterClient : ai.photonView.owner);
						}
					}

					prompt5.SetActive(false);
					SoundManager.PlaySound2D(GameSound.Menu_Forward);
					UIManager.Instance().ShowGameplayUI();
					InputManager.Unfreeze();

					// The bot fight ends after 180 seconds at most, or earlier through EndMatch or
					// OnAILeft.
					StartCoroutine(WaitThenDo(180, () => {
						if (tutorialStep == 11) {
							AdvanceTutorial(11);
						}
					}));
				}
				break;

			case 12: {
                    foreach (AIPlayer ai in GameObject.FindObjectsOfType<AIPlayer>()) {
                        // Every bot is killed on all clients so none remain active behind the end
                        // prompt.
                        ai.photonView.RPC("Die", PhotonTargets.All, Vector3.zero, 0f);
                    }

					prompt6.SetActive(true);
                    // Picks between the two end-screen variants depending on whether the tutorial
                    // was already completed before this run.
                    if (GameController.HasDoneTutorial()) {
                        firstTutObj.SetActive(false);
                        otherTutObj.SetActive(true);
                    }
                    else {
                        firstTutObj.SetActive(true);
                        otherTutObj.SetActive(false);
                    }

                    // playedEndSound guards against playing the end sound a second time.
                    if (!playedEndSound) {
                        SoundManager.PlaySound2D(GameSound.Gameplay_MatchEnd, 0.5f);
                        playedEndSound = true;
                    }
					UIManager.Instance().HideGameplayUI();
					InputManager.Freeze();
				}
				break;

			case 13: {
					UIManager.Instance().ShowGameplayUI();
					prompt6.SetActive(false);
                    // Read before SetDoneTutorial so it reflects the state before this run; the
                    // result is passed to QuitTutorial as goPlay, so a first run goes straight
                    // into matchmaking.
                    bool firstTut = !GameController.HasDoneTutorial();
					GameController.SetDoneTutorial();

					//increment the missions progression of the tutorial
					MissionsManager.Instance().ProgressMissions(MissionGoal.PLAY_TUTORIAL, 1);

					//quit the tutorial back to the staging area
					QuitTutorial(firstTut);
				}
				break;

			default:
				break;
		}
	}

	protected override void OnApplicationPause(bool pause) {

    }

	protected override void OnApplicationFocus(bool focus) {

    }

	/// <summary>
	/// Match end routes into the tutorial flow. It only takes effect during the bot fight at step
	/// 11.
	/// </summary>
	public override void EndMatch() {
		AdvanceTutorial(11);
    }

	/// <summary>
	/// Tears down the room, pooled objects and every networked player before leaving. With goPlay
	/// false it loads the empty scene and opens the start menu one frame later; otherwise it tries
	/// to join a random match.
	/// </summary>
	public void QuitTutorial(bool goPlay) {
		PhotonNetwork.LeaveRoom(true);

        ObjectPoolManager.Instance.Purge();

        //destroy all tutorial players
        CleanUp();
        NetworkedPlayer[] players = GameObject.FindObjectsOfType<NetworkedPlayer>();
        foreach (NetworkedPlayer p in players) {
            Destroy(p.gameObject);
        }

        if (!goPlay) {
            //load the menu
            Application.LoadLevel("Empty");
            StartCoroutine(WaitThenOpenStartMenu());
        }
        else {
            SoundManager.PlaySound2D(GameSound.Menu_TitleSound);
            StartCoroutine(WaitThenJoinRandomGame());
        }
    }

    #region staging/joining
    private IEnumerator WaitThenJoinRandomGame() {
        // Waits up to 5 seconds for the client to reach the lobby after leaving the room.
        float timeout = Time.time + 5f;
        while (!PhotonNetwork.insideLobby && Time.time < timeout) {
            yield return null;
        }

        //team up or start a new staging game
        if (PhotonNetwork.insideLobby) {
            NetworkManagerTorrinex.Instance().JoinRandomGame(false, MatchmakingMode.FillRoom);

            Dictionary<string, object> dict = new Dictionary<string, object>() { { "matchNum", GameController.matchesRun } };
            AnalyticsManager.CustomEvent("InitiatedJoinMatch", dict);
        }
        else {
            // If the lobby was not reached, it falls back to the empty scene and the start menu,
            // tearing down the game camera first.
            UnityEngine.Camera gameCam = GameCamera.Instance();
            if (gameCam != null) gameCam.GetComponent<GameCamera>().TearDown();

            Application.LoadLevel("Empty");

            MenusManager.Instance().OpenMenu(MenuType.START);
        }
    }

	private IEnumerator WaitThenOpenStartMenu() {
        // Waits one frame after the level load before opening the start menu.
        yield return null;

        MenusManager.Instance().OpenMenu(MenuType.START);
    }
    #endregion

    #region AI
    public override void OnAILeft(AIPlayer aiPlayer) {
		base.OnAILeft(aiPlayer);

		// When the last bot leaves during step 11, the fight ends after 1 second.
		// AdvanceTutorial's own step check prevents a second advance.
		if (tutorialStep == 11 && FindObjectsOfType<AIPlayer>().Length == 0) {
			StartCoroutine(WaitThenDo(1f, () => {
				AdvanceTutorial(11);
			}));
		}
    }

    protected override IEnumerator StartMatch(float waitTime, float totalTime) {
        // The tutorial spawn point replaces the normal match spawn logic.
        NetworkedPlayer.SetMySpawnPosition(startPosition.position);

        // A fixed 3.5 second countdown is shown, with waitTime passed as the timer's second
        // argument, before four bots are created.
        float endWait = Time.time + 3.5f;
        while (Time.time < endWait) {
			//set the timer
			UIManager.Instance().UpdateCountdownTimer(endWait - Time.time, waitTime);

            yield return null;
        }

        CreateAIs(4, false);

        //find any players without a character, spawn them in a staging area
        NetworkedPlayer[] players = FindObjectsOfType<NetworkedPlayer>();
        foreach (NetworkedPlayer player in players) {
            // Bots are excluded by the condition, so each human player's DoSpawn RPC goes to its
            // owner.
            if (player != null && !(player is AIPlayer) && player.photonView != null)
            {
                player.photonView.RPC("DoSpawn", player is AIPlayer ? PhotonNetwork.masterClient : player.photonView.owner);
            }
        }

        // Counts room players plus the bots just created; matchStarted is set only after all
        // spawns are requested.
        totalPlayers = PhotonNetwork.room.PlayerCount + FindObjectsOfType<AIPlayer>().Length;

        matchStarted = true;

	    yield break;
    }
    #endregion

    #region tutorial helper
    private IEnumerator DropTutorialLoot() {
		// One ammo count is chosen for the whole run with weights 1:4:1 for 0, 1 or 2, so each
		// non-heroic weapon gets one ammo drop four times in six runs.
		int numExtraDrops = 50;
		int numAmmos = Util.WeightedChoice<int>(
		   new float[3] { 1, 4, 1 },
		   new int[3] { 0, 1, 2 });
		for (int i = 0; i < numExtraDrops; i++) {
			// Pauses 0.05 seconds at i = 1, 11, 21, 31 and 41, spreading the 50 drops over five
			// short waits.
			if (i % 10 == 1) {
				yield return new WaitForSeconds(0.05f);
			}

			// Rarity and loot type weights come from the current server-side settings, and both
			// are rolled separately for every drop.
			Rarity dropRarity = Util.WeightedChoice<Rarity>(
				new float[3] { ServerSideSettings.CurrentSettings().extra_commonDropRate, ServerSideSettings.CurrentSettings().extra_uncommonDropRate, ServerSideSettings.CurrentSettings().extra_rareDropRate },
				new Rarity[3] { Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE });
			switch (Util.WeightedChoice<LootArea.LootType>(
				new float[3] { ServerSideSettings.CurrentSettings().extra_weaponDropRate, ServerSideSettings.CurrentSettings().extra_clothingDropRate, ServerSideSettings.CurrentSettings().extra_consumableDropRate },
				new LootArea.LootType[3] { LootArea.LootType.WEAPONS, LootArea.LootType.CLOTHING, LootArea.LootType.CONSUMABLES })) {

				case LootArea.LootType.WEAPONS:
					Vector2 weaponDropCorrection = Vector3.zero;
					WeaponPickup weaponPickup = WeaponPickup.CreateRandom(dropRarity);
					// Each drop goes to a uniformly random normalized arena point mapped to a
					// walkable position, raised 0.5 units.
					weaponPickup.Drop(NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0, 1f), Random.Range(0, 1f)), out weaponDropCorrection, false) + Vector3.up * 0.5f, (Random.Range(0, 2) == 0 ? Quaternion.Euler(Vector3.forward * 180) : Quaternion.identity) * Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)), false);
					if (weaponPickup.GetGunType() != Weapon.Type.HEROIC) {
						NavMeshHit ammoHit;
						for (int j = 0; j < numAmmos; j++) {
							Vector3 ammoTarget = weaponPickup.transform.position + Quaternion.Euler(0, Random.Range(0f, 360f), 0) * Vector3.forward * Random.Range(0.7f, 1.5f);
							// If the NavMesh ray from the weapon to the ammo spot is blocked, that
							// ammo is skipped before it is created.
							if (NavMesh.Raycast(weaponPickup.transform.position, ammoTarget, out ammoHit, -1)) {
								continue;
							}
							AmmoPickup dropAmmo = AmmoPickup.Create(weaponPickup.GetGunType(), false);
							dropAmmo.Drop(ammoTarget + Vector3.up * 0.25f, Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)), false);
						}
					}
					break;

				case LootArea.LootType.CLOTHING:
					Vector2 clothingDropCorrection = Vector3.zero;
					ClothingPickup clothingPickup = ClothingPickup.CreateRandom(dropRarity, Clothing.Type.COUNT);
					clothingPickup.Drop(NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0, 1f), Random.Range(0, 1f)), out clothingDropCorrection, false) + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)), false);

					break;

				case LootArea.LootType.CONSUMABLES:
					Vector2 consumableDropCorrection = Vector3.zero;
					// A consumable is either ammo (0) or health (1), weighted by the server
					// settings.
					switch (Util.WeightedChoice<int>(
						new float[2] { ServerSideSettings.CurrentSettings().ammoDropRate, ServerSideSettings.CurrentSettings().healthDropRate },
						new int[2] { 0, 1 })) {

						case 0:
							// Ammo type follows the SMG, shotgun and rifle rates for LIGHT, MEDIUM
							// and HEAVY.
							Weapon.Type ammoType = Util.WeightedChoice<Weapon.Type>(
								new float[3] { ServerSideSettings.CurrentSettings().smgDropRate, ServerSideSettings.CurrentSettings().shotgunDropRate, ServerSideSettings.CurrentSettings().rifleDropRate },
								new Weapon.Type[3] { Weapon.Type.LIGHT, Weapon.Type.MEDIUM, Weapon.Type.HEAVY });
							AmmoPickup ammoPickup = AmmoPickup.Create(ammoType, false);
							ammoPickup.Drop(NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0, 1f), Random.Range(0, 1f)), out consumableDropCorrection, false) + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)), false);
							break;

						case 1:
							HealthPickup healthPickup = HealthPickup.Create();
							healthPickup.Drop(NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0, 1f), Random.Range(0, 1f)), out consumableDropCorrection, false) + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)), false);
							break;
					}
					break;
			}
		}
    }
    #endregion
}

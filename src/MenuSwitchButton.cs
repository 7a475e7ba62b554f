/*
 * Handles a menu button click by taking one of four paths. Going to the start menu while in AR
 * mode quits AR mode instead. A join button starts random matchmaking. A leave-match button tears
 * the match down before opening a menu. Anything else opens the menu directly. Leaving a match
 * hides the match UI, removes players and the match camera, and loads an empty scene. A coroutine
 * then waits one frame before opening the target menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

public class MenuSwitchButton : MonoBehaviour {

    [SerializeField] private MenuType menuType;
    [SerializeField] private bool leaveMatch;

    public void OnClick() {
        // The AR exit returns only when a controller instance exists; otherwise the click falls
        // through to the normal handling below.
        if (menuType == MenuType.START && ArMatchManager.inArMode) {
            ArModeController arMode = ArModeController.Instance;
            if (arMode != null) {
                arMode.QuitArMode();
                return;
            }
        }

        if (menuType == MenuType.MP_JOIN) {
            SoundManager.PlaySound2D(GameSound.Menu_TitleSound, 1.0f);
            
            Dictionary<string, object> data = new Dictionary<string, object> {
                { "matchNum", GameController.matchesRun }
            };
            AnalyticsManager.CustomEvent("InitiatedJoinMatch", data);
            // The return means a join button never runs the leave-match path, even if leaveMatch
            // is set.
            NetworkManagerTorrinex.Instance().JoinRandomGame(false, MatchmakingMode.FillRoom, null);
            return;
        }

        if (leaveMatch) {
            // Hide the in-match UI.
            if (UIManager.Instance() != null) {
                UIManager.Instance().gameObject.SetActive(false);
            }

            MatchManager matchManager = MatchManager.Instance();
            // Without a match manager, player objects are found and destroyed directly so none
            // survive into the menu.
            if(matchManager != null) {
                matchManager.CleanUp();
            } else {
                // Clean up the players
                NetworkedPlayer[] players = FindObjectsOfType<NetworkedPlayer>();
                foreach (NetworkedPlayer player in players) {
                    Destroy(player.gameObject);
                }
            }

            // Tear down the match camera.
            Camera matchCam = GameCamera.Instance();
            if (matchCam != null) {
                matchCam.GetComponent<GameCamera>().TearDown();
            }

            // Load empty scene to clean up the game objects.
            Application.LoadLevel("Empty");

            if (menuType == MenuType.START) {
                // Save a snapshot of the highest scores in this match.
                HighScoreSnapshot.Instance().MakeHighestSnapshot();
            }

            // The menu is opened from a coroutine rather than here, so it happens after the scene
            // load requested above has had a frame to start.
            StartCoroutine(WaitThenOpenMenu(menuType));
            return;
        }
        MenusManager.Instance().OpenMenu(menuType);
    }

    public void SwitchSound() {
        SoundManager.PlaySound2D(GameSound.Menu_Switch, 1.0f);
    }

    private IEnumerator WaitThenOpenMenu(MenuType menuType) {
        yield return null;
        
        // The start menu goes through the animated transition; any other menu opens immediately.
        if (menuType == MenuType.START) {
            MenuTransition.Instance().DoTransition(MenuType.START);
        } else {
            MenusManager.Instance().OpenMenu(menuType);
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Chooses the game mode and starts matchmaking: offline, the difficulty choice comes next.
/// </summary>
public class GameModeSelect : MonoBehaviour
{
    private static GameModeSelect instance;

    private void Awake()
    {
        instance = this;
    }

    public static GameModeSelect Instance()
    {
        return instance;
    }

    /// <summary>
    /// mode is a GameType value: 0 plays solo.
    /// </summary>
    public void SelectGameMode(int mode)
    {
        GameController.SelectedGameType = (GameType)mode;
        if (NetworkManagerTorrinex.IsInOfflineMode())
        {
            DifficultySelect.Instance().Show(false);
            return;
        }
        SoundManager.PlaySound2D(GameSound.Menu_TitleSound, 1f);
        var data = new Dictionary<string, object>();
        data.Add("matchNum", GameController.matchesRun);
        AnalyticsManager.CustomEvent("InitiatedJoinMatch", data);
        NetworkManagerTorrinex.Instance().JoinRandomGame(false);
    }
}

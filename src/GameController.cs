using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's saved progress and settings plus per-session game state. Saved values are read
/// from PlayerPrefs on first use; Save writes them back.
/// </summary>
public static class GameController
{
    // Coins the matches of one day may pay out in total.
    private const int EARNABLE_COINS_PER_DAY = 500;

    // Saved.
    public static int numCoins;
    public static int numGems;
    public static int matchesRun;
    public static int menuTutorialStatus;
    public static Difficulty difficulty;
    public static bool enabledHaptics;
    public static bool aimAssist;
    public static bool gameInvites;
    public static PlayerStats playerStats;
    private static int _earnableCoins;
    private static string earnableCoinsDay;

    // This session only.
    public static int gamesPlayed;
    public static bool arMode;
    public static float arTwistAngle;
    public static GameType SelectedGameType = GameType.SOLO;
    // Device speed score used to pick a new master client; 0 means not measured.
    public static float performanceRating;
    public static int coinMultLevel;
    public static float GlobalWeaponRangeMultiplier = 1f;

    // A friend invite link handed to the app (e.g. "app://invite?friendId=ID&name=NAME"), read
    // once by ParseFriendInvite. The platform layer sets it when the app is opened by a link.
    public static string pendingDeepLink;

    private static readonly HashSet<string> usedNames = new HashSet<string>();

    static GameController()
    {
        Load();
    }

    // The app's start: saved values are read back and this session's state starts over.
    public static void Load()
    {
        gamesPlayed = 0;
        arMode = false;
        SelectedGameType = GameType.SOLO;
        pendingDeepLink = null;
        numCoins = PlayerPrefs.GetInt("numCoins", 0);
        numGems = PlayerPrefs.GetInt("numGems", 0);
        matchesRun = PlayerPrefs.GetInt("matchesRun", 0);
        menuTutorialStatus = PlayerPrefs.GetInt("menuTutorialStatus", 1);
        difficulty = (Difficulty)PlayerPrefs.GetInt("difficulty", (int)Difficulty.EASY);
        enabledHaptics = PlayerPrefs.GetInt("enabledHaptics", 1) != 0;
        aimAssist = PlayerPrefs.GetInt("aimAssist", 1) != 0;
        gameInvites = PlayerPrefs.GetInt("gameInvites", 1) != 0;
        _earnableCoins = PlayerPrefs.GetInt("earnableCoins", EARNABLE_COINS_PER_DAY);
        earnableCoinsDay = PlayerPrefs.GetString("earnableCoinsDay", string.Empty);

        playerStats = null;
        string stats = PlayerPrefs.GetString("playerStats", string.Empty);
        if (!string.IsNullOrEmpty(stats))
        {
            playerStats = JsonUtility.FromJson<PlayerStats>(stats);
        }
        if (playerStats == null)
        {
            playerStats = new PlayerStats();
        }
    }

    public static void Save()
    {
        PlayerPrefs.SetInt("numCoins", numCoins);
        PlayerPrefs.SetInt("numGems", numGems);
        PlayerPrefs.SetInt("matchesRun", matchesRun);
        PlayerPrefs.SetInt("menuTutorialStatus", menuTutorialStatus);
        PlayerPrefs.SetInt("difficulty", (int)difficulty);
        PlayerPrefs.SetInt("enabledHaptics", enabledHaptics ? 1 : 0);
        PlayerPrefs.SetInt("aimAssist", aimAssist ? 1 : 0);
        PlayerPrefs.SetInt("gameInvites", gameInvites ? 1 : 0);
        PlayerPrefs.SetInt("earnableCoins", _earnableCoins);
        PlayerPrefs.SetString("earnableCoinsDay", earnableCoinsDay);
        PlayerPrefs.SetString("playerStats", JsonUtility.ToJson(playerStats));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Adds coins; a negative amount spends them. Coins gained count toward a coins mission.
    /// </summary>
    public static void GetCoins(int amount)
    {
        numCoins += amount;
        PlayerPrefs.SetInt("numCoins", numCoins);
        if (MissionsManager.Instance() != null)
        {
            MissionsManager.Instance().ProgressMissions(MissionGoal.COINS, amount);
        }
    }

    /// <summary>
    /// Adds gems; a negative amount spends them.
    /// </summary>
    public static void GetGems(int amount)
    {
        numGems += amount;
        PlayerPrefs.SetInt("numGems", numGems);
    }

    public static void IncrementMatchRun()
    {
        matchesRun++;
        PlayerPrefs.SetInt("matchesRun", matchesRun);
    }

    public static void IncrementMenuTutorialStatus()
    {
        menuTutorialStatus++;
    }

    public static bool HasDoneTutorial()
    {
        // Only the key's presence counts.
        return PlayerPrefs.HasKey("didTutorial");
    }

    public static void SetDoneTutorial()
    {
        PlayerPrefs.SetInt("didTutorial", 1);
    }

    /// <summary>
    /// The pool of coins matches may still pay out today; it is refilled on a new day.
    /// </summary>
    public static int earnableCoins
    {
        get
        {
            RefillEarnableCoins();
            return _earnableCoins;
        }
    }

    public static void AddEarnableCoins(int amount)
    {
        RefillEarnableCoins();
        _earnableCoins = Mathf.Max(0, _earnableCoins + amount);
        PlayerPrefs.SetInt("earnableCoins", _earnableCoins);
    }

    private static void RefillEarnableCoins()
    {
        string today = UnbiasedTime.Instance.Now().ToString("yyyy-MM-dd");
        if (today != earnableCoinsDay)
        {
            earnableCoinsDay = today;
            _earnableCoins = EARNABLE_COINS_PER_DAY;
            PlayerPrefs.SetInt("earnableCoins", _earnableCoins);
            PlayerPrefs.SetString("earnableCoinsDay", earnableCoinsDay);
        }
    }

    /// <summary>
    /// Short shadows for the close-up menu scenes, longer ones in a match.
    /// </summary>
    public static void SetShadowDistance(bool inMenu)
    {
        QualitySettings.shadowDistance = inMenu ? 15f : 50f;
    }

    /// <summary>
    /// A generated player name. With unique set, no name is handed out twice until
    /// ClearNameConstraints.
    /// </summary>
    public static string RandomName(bool unique)
    {
        string mainWord;
        string descriptor;
        string name = NameGenerator.RandomName(out mainWord, out descriptor);
        // A few retries are enough; a repeat is allowed rather than looping forever.
        for (int i = 0; unique && usedNames.Contains(name) && i < 10; i++)
        {
            name = NameGenerator.RandomName(out mainWord, out descriptor);
        }
        if (unique)
        {
            usedNames.Add(name);
        }
        return name;
    }

    /// <summary>
    /// Starts a new match's name pool: every word and name may be used again.
    /// </summary>
    public static void ClearNameConstraints()
    {
        usedNames.Clear();
        NameGenerator.Reset();
    }

    /// <summary>
    /// Reads and consumes the pending invite link. True when it names a friend id; the display name
    /// may be empty.
    /// </summary>
    public static bool ParseFriendInvite(out string friendId, out string displayName)
    {
        friendId = null;
        displayName = null;
        string link = pendingDeepLink;
        pendingDeepLink = null;
        if (string.IsNullOrEmpty(link))
        {
            return false;
        }

        int query = link.IndexOf('?');
        string[] pairs = link.Substring(query + 1).Split('&');
        foreach (string pair in pairs)
        {
            int eq = pair.IndexOf('=');
            if (eq <= 0)
            {
                continue;
            }
            string key = pair.Substring(0, eq);
            string value = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            if (key == "friendId")
            {
                friendId = value;
            }
            else if (key == "name")
            {
                displayName = value;
            }
        }
        return !string.IsNullOrEmpty(friendId);
    }
}

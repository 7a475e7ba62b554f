using System.Collections.Generic;
using UnityEngine;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The Photon connection and matchmaking manager: online and offline mode, joining games, the
/// tutorial match and friends. A joined room whose "map" property is set loads that level.
/// </summary>
public class NetworkManagerTorrinex : Photon.PunBehaviour
{
    [System.Serializable]
    public class FriendStatus
    {
        public string friendId;
        public string displayName;
        // The room the friend is in, or null; never saved.
        [System.NonSerialized]
        public string roomName;
    }

    [System.Serializable]
    private class FriendList
    {
        public List<FriendStatus> friends = new List<FriendStatus>();
    }

    private static NetworkManagerTorrinex instance;

    [SerializeField]
    private string gameVersion = "1.0";
    // Room size of a match; bots fill what humans leave free (ServerSideSettings.MaxAiPlayers).
    [SerializeField]
    private byte maxPlayers = 12;
    // Seconds between two friend status lookups while in the lobby.
    [SerializeField]
    private float friendPollInterval = 10f;
    // The connection overlay's panel shown from a join request until the match hides it.
    [SerializeField]
    private GameObject connectingPanel;

    private FriendList friendList;
    private float nextFriendPoll;
    // A join asked for before the connection was ready runs once it is.
    private System.Action pendingJoin;
    private string[] expectedUsers;
    // Set while the tutorial's offline room stands in for an online session.
    private bool backOnlineAfterRoom;

    public static NetworkManagerTorrinex Instance()
    {
        return instance;
    }

    public static bool IsInOfflineMode()
    {
        return PhotonNetwork.offlineMode;
    }

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        friendList = JsonUtility.FromJson<FriendList>(PlayerPrefs.GetString("friends", "{}")) ?? new FriendList();
    }

    void Start()
    {
        Connect();
    }

    void Update()
    {
        if (PhotonNetwork.insideLobby && Time.time >= nextFriendPoll)
        {
            UpdateStatus();
        }
    }

    public string GameVersion()
    {
        return gameVersion;
    }

    public void Connect()
    {
        if (PhotonNetwork.offlineMode || PhotonNetwork.connected || PhotonNetwork.connecting)
        {
            return;
        }
        // The user id is what friends look up, so it is kept from one run to the next.
        if (!PlayerPrefs.HasKey("userId"))
        {
            PlayerPrefs.SetString("userId", System.Guid.NewGuid().ToString("N"));
        }
        if (!PlayerPrefs.HasKey("playerName"))
        {
            PlayerPrefs.SetString("playerName", GameController.RandomName(false));
        }
        PhotonNetwork.AuthValues = new AuthenticationValues(PlayerPrefs.GetString("userId"));
        PhotonNetwork.playerName = PlayerPrefs.GetString("playerName");
        PhotonNetwork.ConnectUsingSettings(GameVersion());
    }

    public void Disconnect()
    {
        pendingJoin = null;
        PhotonNetwork.Disconnect();
    }

    public void EnterOfflineMode()
    {
        if (PhotonNetwork.offlineMode)
        {
            return;
        }
        if (PhotonNetwork.connected || PhotonNetwork.connecting)
        {
            Disconnect();
        }
        PhotonNetwork.offlineMode = true;
    }

    public void ExitOfflineMode()
    {
        PhotonNetwork.offlineMode = false;
        Connect();
    }

    /// <summary>
    /// Quick play: joins an open room of the selected game type, creating one when none is found.
    /// Offline, the local room is made at once. The first argument is false at every call site.
    /// </summary>
    public void JoinRandomGame(bool b, MatchmakingMode mode = MatchmakingMode.FillRoom, string[] expectedUsers = null)
    {
        if (!WhenReady(() => JoinRandomGame(b, mode, expectedUsers)))
        {
            return;
        }
        if (PhotonNetwork.offlineMode)
        {
            PhotonNetwork.CreateRoom(null, MatchOptions(LevelManager.HostLevel(), GameController.SelectedGameType, true), null);
            return;
        }
        this.expectedUsers = expectedUsers;
        PhotonHashtable wanted = new PhotonHashtable { { "gameType", (int)GameController.SelectedGameType } };
        PhotonNetwork.JoinRandomRoom(wanted, maxPlayers, mode, null, null, expectedUsers);
    }

    /// <summary>
    /// Joins the named room (from a join prompt or "play again" with a friend); if it can't be
    /// joined, quick play takes over. A friend's room is joined by its name like any other.
    /// </summary>
    public void JoinGame(string roomName, bool b, bool friendGame)
    {
        if (WhenReady(() => JoinGame(roomName, b, friendGame)))
        {
            PhotonNetwork.JoinRoom(roomName);
        }
    }

    /// <summary>
    /// Creates or joins a named game; a private one is left out of the lobby's list.
    /// </summary>
    public void CreateGame(string roomName, bool isPublic)
    {
        if (WhenReady(() => CreateGame(roomName, isPublic)))
        {
            PhotonNetwork.JoinOrCreateRoom(roomName, MatchOptions(LevelManager.HostLevel(), GameController.SelectedGameType, isPublic), null);
        }
    }

    /// <summary>
    /// The tutorial match: a local solo room with map TUTORIAL. A player who was online goes back
    /// online when the tutorial leaves it, so it can go on to matchmaking. The argument is false
    /// at every call site.
    /// </summary>
    public void DoTutorial(bool b)
    {
        backOnlineAfterRoom = !PhotonNetwork.offlineMode;
        EnterOfflineMode();
        connectingPanel.SetActive(true);
        PhotonNetwork.CreateRoom("tutorial", MatchOptions((int)Level.TUTORIAL, GameType.SOLO, false), null);
    }

    /// <summary>
    /// Asks the server where the friends are now (on the master server only; otherwise at the
    /// next visit to the lobby). Changes reach JoinGamePromptController in OnUpdatedFriendList.
    /// </summary>
    public void UpdateStatus()
    {
        nextFriendPoll = Time.time + friendPollInterval;
        if (!PhotonNetwork.insideLobby)
        {
            nextFriendPoll = 0f;
        }
        else if (friendList.friends.Count > 0)
        {
            PhotonNetwork.FindFriends(friendList.friends.ConvertAll(f => f.friendId).ToArray());
        }
    }

    public void AddFriend(string friendId, string displayName)
    {
        FriendStatus status = friendList.friends.Find(f => f.friendId == friendId);
        if (status == null)
        {
            status = new FriendStatus { friendId = friendId };
            friendList.friends.Add(status);
        }
        if (!string.IsNullOrEmpty(displayName))
        {
            status.displayName = displayName;
        }
        PlayerPrefs.SetString("friends", JsonUtility.ToJson(friendList));
        PlayerPrefs.Save();
        nextFriendPoll = 0f;
    }

    public bool IsFriend(string friendId)
    {
        return friendList.friends.Exists(f => f.friendId == friendId);
    }

    public override void OnJoinedLobby()
    {
        RunPendingJoin();
    }

    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        PhotonNetwork.CreateRoom(null, MatchOptions(LevelManager.HostLevel(), GameController.SelectedGameType, true), null, expectedUsers);
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        JoinRandomGame(false);
    }

    public override void OnJoinedRoom()
    {
        object map = PhotonNetwork.room.CustomProperties["map"];
        if (map is int)
        {
            LevelManager.LoadLevel((Level)(int)map);
        }
    }

    public override void OnLeftRoom()
    {
        // A party (LobbyManager) lasts one match.
        PhotonNetwork.player.SetCustomProperties(new PhotonHashtable { { "partyId", null }, { "partySize", null } });
        if (backOnlineAfterRoom)
        {
            backOnlineAfterRoom = false;
            ExitOfflineMode();
        }
    }

    public override void OnUpdatedFriendList()
    {
        JoinGamePromptController prompts = JoinGamePromptController.Instance();
        foreach (FriendInfo info in PhotonNetwork.Friends)
        {
            FriendStatus status = friendList.friends.Find(f => f.friendId == info.UserId);
            string roomName = info.IsInRoom ? info.Room : null;
            if (status == null || status.roomName == roomName)
            {
                continue;
            }
            if (status.roomName != null && prompts != null)
            {
                prompts.KillFriendPrompt(status);
            }
            status.roomName = roomName;
            if (roomName != null && prompts != null)
            {
                // A friend in a game the lobby does not list (a private one) sends a lobby invite.
                bool listed = System.Array.Exists(PhotonNetwork.GetRoomList(), r => r.Name == roomName);
                prompts.DoFriendPrompt(status, listed ? null : roomName);
            }
        }
    }

    // The options of a match room: its size and the properties MatchManager and the join prompts read.
    private RoomOptions MatchOptions(int map, GameType gameType, bool isVisible)
    {
        PhotonHashtable props = new PhotonHashtable
        {
            { "map", map },
            { "gameType", (int)gameType },
            { "creator", PhotonNetwork.playerName },
            { "creatorFriendId", PlayerPrefs.GetString("userId") }
        };
        return new RoomOptions
        {
            MaxPlayers = maxPlayers,
            IsVisible = isVisible,
            CustomRoomProperties = props,
            CustomRoomPropertiesForLobby = new[] { "map", "gameType", "creator", "creatorFriendId" }
        };
    }

    // Shows the overlay; true when ready to join (offline, or online on the master server), otherwise the
    // join waits for the connection.
    private bool WhenReady(System.Action join)
    {
        connectingPanel.SetActive(true);
        if (PhotonNetwork.connectedAndReady && !PhotonNetwork.inRoom)
        {
            pendingJoin = null;
            return true;
        }
        pendingJoin = join;
        Connect();
        return false;
    }

    private void RunPendingJoin()
    {
        System.Action join = pendingJoin;
        pendingJoin = null;
        if (join != null)
        {
            join();
        }
    }
}

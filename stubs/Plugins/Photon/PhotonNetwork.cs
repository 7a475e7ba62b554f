// Stand-in for Photon PUN classic: PhotonNetwork (offline mode for real; online mode against the in-process PhotonServer,
// its callbacks delivered on the next frame, as the network would).
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Runs offline mode entirely in-process and treats online mode as a session with the in-process
/// PhotonServer. Each operation changes local state and queues the server's answer through Later.
/// The PhotonHandler created on first use runs that queue once per frame and drops entries stamped
/// with an older epoch, so a disconnect or a mode change cancels answers still in flight. Unlike
/// PUN, the client never sees other players: in a room, the local player is the only one listed and
/// is always the master.
/// </summary>
public static class PhotonNetwork
{
    private const short GameIdAlreadyExists = 32766;
    private const short GameFull = 32765;
    private const short GameClosed = 32764;
    private const short GameDoesNotExist = 32758;
    private const short NoRandomMatchFound = 32760;

    private static readonly PhotonPlayer[] none = new PhotonPlayer[0];
    private static readonly List<GameObject> instantiated = new List<GameObject>();
    private static readonly Dictionary<int, int> lastViewSubId = new Dictionary<int, int>();
    private static readonly Queue<KeyValuePair<int, Action>> pending = new Queue<KeyValuePair<int, Action>>();

    private static bool offline;
    private static ClientState state;
    private static Room currentRoom;
    private static PhotonPlayer local;
    private static PhotonPlayer[] localList;
    private static int epoch;
    private static bool listUpdatePending;
    private static PhotonHandler handler;

    static PhotonNetwork()
    {
        PhotonServer.Touch();
        InitClient();
    }

    public static bool autoJoinLobby { get; set; }

    public static AuthenticationValues AuthValues { get; set; }

    public static List<FriendInfo> Friends { get; private set; }

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline)
            {
                return;
            }
            if (value && connected)
            {
                Debug.LogError("Can't start offline mode while connected.");
                return;
            }
            ExitRoom();
            epoch++;
            offline = value;
            state = value ? ClientState.ConnectedToMaster : ClientState.PeerCreated;
            if (value)
            {
                Broadcast("OnConnectedToMaster");
            }
        }
    }

    public static bool connected
    {
        get { return offline || (state != ClientState.PeerCreated && state != ClientState.Disconnected && state != ClientState.ConnectingToMasterserver); }
    }

    public static bool connecting
    {
        get { return state == ClientState.ConnectingToMasterserver; }
    }

    public static bool connectedAndReady
    {
        get { return offline || state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby || state == ClientState.Joined; }
    }

    public static ConnectionState connectionState
    {
        get
        {
            if (offline)
            {
                return ConnectionState.Connected;
            }
            switch (state)
            {
                case ClientState.PeerCreated:
                case ClientState.Disconnected:
                    return ConnectionState.Disconnected;
                case ClientState.ConnectingToMasterserver:
                    return ConnectionState.Connecting;
                default:
                    return ConnectionState.Connected;
            }
        }
    }

    public static ClientState connectionStateDetailed
    {
        get
        {
            if (offline)
            {
                return currentRoom != null ? ClientState.Joined : ClientState.ConnectedToMaster;
            }
            return state;
        }
    }

    public static bool insideLobby
    {
        get { return !offline && state == ClientState.JoinedLobby; }
    }

    public static bool inRoom
    {
        get { return currentRoom != null; }
    }

    public static Room room
    {
        get { return currentRoom; }
    }

    public static PhotonPlayer player
    {
        get { return local; }
    }

    // The local client is alone in any room, so it is the master client.
    public static PhotonPlayer masterClient
    {
        get { return offline || currentRoom != null ? local : null; }
    }

    public static bool isMasterClient
    {
        get { return offline || currentRoom != null; }
    }

    /// <summary>
    /// While in a room this holds only the local player, whereas PUN lists every player in the
    /// room.
    /// </summary>
    public static PhotonPlayer[] playerList
    {
        get { return currentRoom != null ? localList : none; }
    }

    public static string playerName
    {
        get { return local.NickName; }
        set { local.NickName = value; }
    }

    /// <summary>
    /// This is game time from Time.time, not PUN's clock, which is synchronised with the server and
    /// shared by the room's clients.
    /// </summary>
    public static double time
    {
        get { return Time.time; }
    }

    /// <summary>
    /// This always gives 0 because there is no connection to measure; PUN reports the round-trip
    /// time to the server.
    /// </summary>
    public static int GetPing()
    {
        return 0;
    }

    /// <summary>
    /// PUN sends its queued commands to the server here; nothing is ever queued in this class, so
    /// the call only returns true.
    /// </summary>
    public static bool SendOutgoingCommands()
    {
        return true;
    }

    /// <summary>
    /// This succeeds only for the local player while in a room, and changes nothing because that
    /// player already is the master. PUN instead asks the server to give the master role to the
    /// given player.
    /// </summary>
    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        return currentRoom != null && masterClientPlayer == local;
    }

    /// <summary>
    /// gameVersion is ignored and nothing is read from settings; PUN uses both to pick the app and
    /// keep game versions apart on the server.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (offline)
        {
            Debug.LogWarning("ConnectUsingSettings() turns offline mode off.");
            offlineMode = false;
        }
        if (state != ClientState.PeerCreated && state != ClientState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed: the client can only connect while disconnected. State: " + state);
            return false;
        }
        state = ClientState.ConnectingToMasterserver;
        local.UserId = AuthValues != null && !string.IsNullOrEmpty(AuthValues.UserId) ? AuthValues.UserId : Guid.NewGuid().ToString();
        Later(ArriveOnMaster);
        return true;
    }

    public static void Disconnect()
    {
        if (offline)
        {
            ExitRoom();
            offline = false;
            state = ClientState.Disconnected;
            Broadcast("OnDisconnectedFromPhoton");
            return;
        }
        if (state == ClientState.PeerCreated || state == ClientState.Disconnected)
        {
            return;
        }
        ExitRoom();
        state = ClientState.Disconnected;
        epoch++;
        Later(() => Broadcast("OnDisconnectedFromPhoton"));
    }

    // The client is only ever in the default lobby.
    public static RoomInfo[] GetRoomList()
    {
        return insideLobby ? PhotonServer.Listed(null).ToArray() : new RoomInfo[0];
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return CreateRoom(roomName, roomOptions, typedLobby, null);
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers)
    {
        if (!ReadyToJoin("CreateRoom"))
        {
            return false;
        }
        if (offline)
        {
            EnterOfflineRoom(roomName, roomOptions, expectedUsers);
            return true;
        }
        RequestJoin(before =>
        {
            if (roomName != null && PhotonServer.Find(roomName) != null)
            {
                Fail(before, "OnPhotonCreateRoomFailed", GameIdAlreadyExists, "A game with that name already exists.");
                return;
            }
            Create(roomName, roomOptions, typedLobby, expectedUsers);
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        return JoinRoom(roomName, null);
    }

    public static bool JoinRoom(string roomName, string[] expectedUsers)
    {
        if (!ReadyToJoin("JoinRoom"))
        {
            return false;
        }
        if (offline)
        {
            EnterOfflineRoom(roomName, null, null);
            return true;
        }
        RequestJoin(before =>
        {
            RoomInfo entry = PhotonServer.Find(roomName);
            if (CanEnter(entry, before))
            {
                Enter(entry, false, expectedUsers);
            }
        });
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return JoinOrCreateRoom(roomName, roomOptions, typedLobby, null);
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers)
    {
        if (!ReadyToJoin("JoinOrCreateRoom"))
        {
            return false;
        }
        if (offline)
        {
            EnterOfflineRoom(roomName, roomOptions, expectedUsers);
            return true;
        }
        RequestJoin(before =>
        {
            RoomInfo entry = PhotonServer.Find(roomName);
            if (entry == null)
            {
                Create(roomName, roomOptions, typedLobby, expectedUsers);
            }
            else if (CanEnter(entry, before))
            {
                Enter(entry, false, expectedUsers);
            }
        });
        return true;
    }

    // Takes the oldest matching room; sqlLobbyFilter is not evaluated.
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        if (!ReadyToJoin("JoinRandomRoom"))
        {
            return false;
        }
        if (offline)
        {
            EnterOfflineRoom("offline room", null, null);
            return true;
        }
        RequestJoin(before =>
        {
            foreach (RoomInfo entry in PhotonServer.Listed(typedLobby))
            {
                if (entry.open && !IsFull(entry) && (expectedMaxPlayers == 0 || entry.max == expectedMaxPlayers) && Matches(entry.props, expectedCustomRoomProperties))
                {
                    Enter(entry, false, expectedUsers);
                    return;
                }
            }
            Fail(before, "OnPhotonRandomJoinFailed", NoRandomMatchFound, "No match found.");
        });
        return true;
    }

    /// <summary>
    /// becomeInactive is ignored and the client always leaves for good, whereas PUN can keep an
    /// inactive player in the room so it can rejoin.
    /// </summary>
    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (currentRoom == null)
        {
            Debug.LogWarning("LeaveRoom() failed: the client is not in a room.");
            return false;
        }
        ExitRoom();
        if (offline)
        {
            state = ClientState.ConnectedToMaster;
            Broadcast("OnLeftRoom");
            return true;
        }
        state = ClientState.Leaving;
        Later(() =>
        {
            Broadcast("OnLeftRoom");
            ArriveOnMaster();
        });
        return true;
    }

    public static bool FindFriends(string[] friendsToFind)
    {
        if (friendsToFind == null || offline || (state != ClientState.ConnectedToMaster && state != ClientState.JoinedLobby))
        {
            Debug.LogError("FindFriends() failed: it works online, on the master server only. State: " + connectionStateDetailed);
            return false;
        }
        string[] ids = (string[])friendsToFind.Clone();
        Later(() =>
        {
            List<FriendInfo> found = new List<FriendInfo>();
            foreach (string id in ids)
            {
                found.Add(PhotonServer.Friend(id));
            }
            Friends = found;
            Broadcast("OnUpdatedFriendList");
        });
        return true;
    }

    /// <summary>
    /// group is not used; in PUN it is the interest group the instantiation is sent in.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return Spawn(prefabName, position, rotation, null, false);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        return Spawn(prefabName, position, rotation, data, true);
    }

    /// <summary>
    /// The object is removed only on this client; PUN also makes the other clients in the room
    /// destroy it.
    /// </summary>
    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null)
        {
            Debug.LogError("Destroy(targetGo) failed: targetGo is null.");
            return;
        }
        foreach (PhotonView view in targetGo.GetComponentsInChildren<PhotonView>(true))
        {
            view.Unregister();
        }
        instantiated.Remove(targetGo);
        UnityEngine.Object.Destroy(targetGo);
    }

    // A callback as the network delivers it: at once offline, on the next frame online.
    internal static void Notify(string name, object arg)
    {
        if (offline)
        {
            Broadcast(name, arg);
        }
        else
        {
            Later(() => Broadcast(name, arg));
        }
    }

    internal static void RoomListChanged()
    {
        if (!insideLobby || listUpdatePending)
        {
            return;
        }
        listUpdatePending = true;
        Later(() =>
        {
            listUpdatePending = false;
            if (insideLobby)
            {
                Broadcast("OnReceivedRoomListUpdate");
            }
        });
    }

    // Called each frame by the PhotonHandler: runs what was queued before this frame.
    internal static void RunPending()
    {
        for (int n = pending.Count; n > 0 && pending.Count > 0; n--)
        {
            KeyValuePair<int, Action> item = pending.Dequeue();
            if (item.Key == epoch)
            {
                item.Value();
            }
        }
    }

    internal static void ResetClient()
    {
        PhotonView.ClearRegistry();
        InitClient();
    }

    private static void InitClient()
    {
        offline = false;
        state = ClientState.PeerCreated;
        currentRoom = null;
        local = new PhotonPlayer(true, -1);
        localList = new PhotonPlayer[] { local };
        instantiated.Clear();
        lastViewSubId.Clear();
        pending.Clear();
        epoch++;
        listUpdatePending = false;
        handler = null;
        autoJoinLobby = true;
        AuthValues = null;
        Friends = null;
    }

    private static void Broadcast(string name, object arg = null)
    {
        PhotonDispatch.Broadcast(name, arg == null ? null : new object[] { arg });
    }

    private static void Later(Action action)
    {
        if (handler == null)
        {
            GameObject go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            handler = go.AddComponent<PhotonHandler>();
        }
        pending.Enqueue(new KeyValuePair<int, Action>(epoch, action));
    }

    private static void ArriveOnMaster()
    {
        if (autoJoinLobby)
        {
            EnterLobby();
        }
        else
        {
            state = ClientState.ConnectedToMaster;
            Broadcast("OnConnectedToMaster");
        }
    }

    private static void EnterLobby()
    {
        state = ClientState.JoinedLobby;
        Broadcast("OnJoinedLobby");
        Broadcast("OnReceivedRoomListUpdate");
    }

    private static bool ReadyToJoin(string operation)
    {
        if (currentRoom != null)
        {
            Debug.LogError(operation + "() failed: the client is already in a room.");
            return false;
        }
        if (!offline && state != ClientState.ConnectedToMaster && state != ClientState.JoinedLobby)
        {
            Debug.LogError(operation + "() failed: the client is not connected and ready. State: " + state);
            return false;
        }
        return true;
    }

    // The server answers on the next frame; meanwhile the client is joining.
    private static void RequestJoin(Action<ClientState> atServer)
    {
        ClientState before = state;
        state = ClientState.Joining;
        Later(() => atServer(before));
    }

    private static void Fail(ClientState before, string callback, short code, string message)
    {
        state = before;
        Broadcast(callback, new object[] { code, message });
    }

    private static bool CanEnter(RoomInfo entry, ClientState before)
    {
        if (entry == null)
        {
            Fail(before, "OnPhotonJoinRoomFailed", GameDoesNotExist, "Game does not exist.");
            return false;
        }
        if (!entry.open)
        {
            Fail(before, "OnPhotonJoinRoomFailed", GameClosed, "Game closed.");
            return false;
        }
        if (IsFull(entry))
        {
            Fail(before, "OnPhotonJoinRoomFailed", GameFull, "Game full.");
            return false;
        }
        return true;
    }

    private static bool IsFull(RoomInfo entry)
    {
        return entry.max != 0 && entry.count >= entry.max;
    }

    private static bool Matches(Hashtable props, Hashtable expected)
    {
        if (expected != null)
        {
            foreach (KeyValuePair<object, object> pair in expected)
            {
                if (!Equals(props[pair.Key], pair.Value))
                {
                    return false;
                }
            }
        }
        return true;
    }

    private static void Create(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers)
    {
        RoomInfo entry = PhotonServer.Open(roomName ?? Guid.NewGuid().ToString(), roomOptions, typedLobby, expectedUsers);
        Enter(entry, true, null);
    }

    private static void Enter(RoomInfo entry, bool created, string[] expectedUsers)
    {
        entry.count++;
        if (expectedUsers != null)
        {
            List<string> users = new List<string>(entry.expected ?? new string[0]);
            foreach (string user in expectedUsers)
            {
                if (!users.Contains(user))
                {
                    users.Add(user);
                }
            }
            entry.expected = users.ToArray();
        }
        Join(new Room(entry), entry.count, created);
        PhotonServer.Changed();
    }

    private static void EnterOfflineRoom(string roomName, RoomOptions roomOptions, string[] expectedUsers)
    {
        Join(new Room(roomName ?? "offline room", roomOptions, expectedUsers), 1, true);
    }

    private static void Join(Room joined, int actorId, bool created)
    {
        currentRoom = joined;
        local.ID = actorId;
        state = ClientState.Joined;
        if (created)
        {
            Broadcast("OnCreatedRoom");
        }
        Broadcast("OnJoinedRoom");
    }

    // Leaving a room destroys what PhotonNetwork instantiated in it; scene-placed views stay.
    private static void ExitRoom()
    {
        if (currentRoom == null)
        {
            return;
        }
        RoomInfo listing = currentRoom.listing;
        currentRoom = null;
        local.ID = -1;
        foreach (GameObject go in instantiated)
        {
            if (go != null)
            {
                foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true))
                {
                    view.Unregister();
                }
                UnityEngine.Object.Destroy(go);
            }
        }
        instantiated.Clear();
        if (listing != null)
        {
            PhotonServer.Leave(listing);
        }
    }

    private static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, object[] data, bool sceneObject)
    {
        if (currentRoom == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". The client should be in a room. State: " + connectionStateDetailed);
            return null;
        }
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". No prefab is registered under that path.");
            return null;
        }

        // The prefab's views carry the new ids while it is cloned, so the clone has them in Awake.
        int owner = sceneObject ? 0 : local.ID;
        PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
        int[] oldIds = new int[views.Length];
        int[] oldOwners = new int[views.Length];
        HashSet<int> taken = new HashSet<int>();
        for (int i = 0; i < views.Length; i++)
        {
            oldIds[i] = views[i].viewID;
            oldOwners[i] = views[i].ownerId;
            views[i].viewID = AllocateViewId(owner, taken);
            views[i].ownerId = owner;
        }
        object[] outerData = PhotonView.dataForAwake;
        PhotonView.dataForAwake = data;
        GameObject go;
        try
        {
            go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        }
        finally
        {
            PhotonView.dataForAwake = outerData;
            for (int i = 0; i < views.Length; i++)
            {
                views[i].viewID = oldIds[i];
                views[i].ownerId = oldOwners[i];
            }
        }
        instantiated.Add(go);

        object[] info = { new PhotonMessageInfo(local, time, go.GetComponent<PhotonView>()) };
        foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
        {
            PhotonDispatch.Send(behaviour, "OnPhotonInstantiate", info);
        }
        return go;
    }

    // Ids of an actor are actor * 1000 + 1..999 (0 = scene objects); a freed id is reused last.
    private static int AllocateViewId(int owner, HashSet<int> taken)
    {
        int last;
        lastViewSubId.TryGetValue(owner, out last);
        for (int i = 0; i < 999; i++)
        {
            last = last % 999 + 1;
            int id = owner * 1000 + last;
            if (!PhotonView.IsTaken(id) && taken.Add(id))
            {
                lastViewSubId[owner] = last;
                return id;
            }
        }
        Debug.LogError("No free PhotonView id is left for actor " + owner + ".");
        return 0;
    }
}

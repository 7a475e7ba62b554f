/*
 * Keeps one persistent controller that feeds join offers into one of three prompt views, chosen by
 * display mode. Room-list updates queue rooms that are new since the last update, skipping rooms a
 * friend created. Friend status either queues a lobby invite directly or polls for the friend's
 * room before queueing it. Update shows one offer at a time, taking friend offers first. The
 * prompting flag stays set until a view calls DonePrompting.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

using Photon;

public class JoinGamePromptController : PunBehaviour {
    private static JoinGamePromptController _instance;
    public enum DisplayMode {
        BOTTOM,
        START,
        DEATH,
        OFF
    }
    /// <summary>
    /// This keeps one level of history: two switches in a row lose the first mode.
    /// </summary>
    private DisplayMode displayMode, lastDisplayMode;
    [SerializeField]
    private JoinGamePrompt startPrompt, deathPrompt, bottomPrompt;
    private Queue<PromptInfo> queuedPrompts = new Queue<PromptInfo>();
    private Queue<PromptInfo> queuedFriendPrompts = new Queue<PromptInfo>();
    /// <summary>
    /// Holds "room:friendId" keys, capped at 10 by dropping the oldest, so a pair pushed out can
    /// prompt again.
    /// </summary>
    private Queue<string> recentlyQueuedRooms = new Queue<string>();
    /// <summary>
    /// Null until the first room-list update, which only records a baseline.
    /// </summary>
    private List<RoomInfo> roomList;
    private bool prompting;

    public static JoinGamePromptController Instance() {
        return _instance;
    }

    void Awake() {
        DontDestroyOnLoad(gameObject);

        _instance = this;
    }

    public void DoFriendPrompt(NetworkManagerTorrinex.FriendStatus friendStatus, string lobbyId = null) {
        if (!PhotonNetwork.insideLobby) return;

        // Lobby invites clear every view and are queued without a room lookup, with a null room
        // and created set to false.
        if(!string.IsNullOrEmpty(lobbyId)) {
            startPrompt.Clear();
            deathPrompt.Clear();
            bottomPrompt.Clear();
            queuedFriendPrompts.Enqueue(new PromptInfo(null, Time.time, false, true, friendStatus.displayName, lobbyId));
            return;
        }

        // Waits up to 5 s for the friend's room to show in the room list; if it never appears,
        // nothing is queued.
        StartCoroutine(FindRoomThen(friendStatus.roomName, delegate (RoomInfo roomInfo) {
            // Runs before the duplicate checks, so a visible offer for this room is cleared even
            // when no new one is queued.
            KillFriendPrompt(friendStatus);

            foreach (PromptInfo pi in queuedFriendPrompts) {
                if (pi != null && pi.roomInfo != null && roomInfo != null && string.Equals(pi.roomInfo.Name, roomInfo.Name)) {
                    return;
                }
            }
            string roomFriendPair = string.Format("{0}:{1}", roomInfo.Name, friendStatus.friendId);
            if (!recentlyQueuedRooms.Contains(roomFriendPair)) {
                recentlyQueuedRooms.Enqueue(roomFriendPair);
                if (recentlyQueuedRooms.Count > 10) recentlyQueuedRooms.Dequeue();
                // Created is true when the room's creatorFriendId matches this friend, which
                // selects the prompt's "created" message.
                queuedFriendPrompts.Enqueue(new PromptInfo(roomInfo, Time.time, string.Equals((string) roomInfo.CustomProperties["creatorFriendId"], friendStatus.friendId), true, friendStatus.displayName));
            }
        }, 5f));
    }

    public void KillFriendPrompt(NetworkManagerTorrinex.FriendStatus friendStatus) {
        startPrompt.Clear(friendStatus.roomName);
        deathPrompt.Clear(friendStatus.roomName);
        bottomPrompt.Clear(friendStatus.roomName);
    }

    private delegate void RoomAction(RoomInfo roomInfo);
    /// <summary>
    /// Scans the room list on each poll and invokes the callback at most once; a 5 s timeout allows
    /// about five polls.
    /// </summary>
    private IEnumerator FindRoomThen(string roomName, RoomAction roomAction, float timeout) {
        float endTime = Time.time + timeout;
        while (Time.time < endTime) {
            foreach (RoomInfo roomInfo in PhotonNetwork.GetRoomList()) {
                if (string.Equals(roomInfo.Name, roomName)) {
                    roomAction(roomInfo);
                    yield break;
                }
            }
            // Polls once a second, plus up to 0.1 s of random jitter.
            yield return Util.WaitForSeconds(1f, 0.1f);
        }
    }

    public class PromptInfo {
        public float timestamp;
        public RoomInfo roomInfo;
        public bool created, friend;
        public string friendDisplayName;
        public string lobbyId;
        
        public PromptInfo(RoomInfo info, float time, bool created, bool friend, string friendDisplayName, string lobbyId = null) {
            timestamp = time;
            roomInfo = info;
            this.created = created;
            this.friend = friend;
            this.friendDisplayName = friendDisplayName;
            this.lobbyId = lobbyId;
        }

        /// <summary>
        /// Lobby invites never expire. A room offer expires when its room is removed, closed or
        /// full, or 10 s after it was queued: one queued at 20 is dropped at 30.
        /// </summary>
        public bool Expired() {
            if(!string.IsNullOrEmpty(lobbyId)) return false;
            if (roomInfo == null) return true;
            return roomInfo.removedFromList || !roomInfo.IsOpen || roomInfo.PlayerCount == roomInfo.MaxPlayers || Time.time >= timestamp + 10f;
        }
    }

    public override void OnReceivedRoomListUpdate() {
        if (!ServerSideSettings.CurrentSettings().doJoinPrompts || !GameController.gameInvites) return;

        if (roomList == null) {
            roomList = new List<RoomInfo>(PhotonNetwork.GetRoomList());
            return;
        }

        foreach (RoomInfo roomInfo in PhotonNetwork.GetRoomList()) {
            // Only rooms absent from the previous snapshot count as new.
            if (roomInfo != null && !roomList.Contains(roomInfo)) {

                string creatorFriendId = (string) roomInfo.CustomProperties["creatorFriendId"];
                // Friend-created rooms are left to the friend path.
                if (!string.IsNullOrEmpty(creatorFriendId) && NetworkManagerTorrinex.Instance().IsFriend(creatorFriendId)) {
                    continue;
                }

                bool alreadyPrompting = false;
                foreach (PromptInfo pi in queuedPrompts) {
                    if (string.Equals(pi.roomInfo.Name, roomInfo.Name)) {
                        alreadyPrompting = true;
                        break;
                    }
                }
                if (!alreadyPrompting) {
                    queuedPrompts.Enqueue(new PromptInfo(roomInfo, Time.time, true, false, string.Empty));
                }
            }
        }

        // Replaced after each pass, so only the next update's additions are treated as new.
        roomList = new List<RoomInfo>(PhotonNetwork.GetRoomList());
    }

    void Update() {
        if (prompting || (queuedPrompts.Count == 0 && queuedFriendPrompts.Count == 0) || displayMode == DisplayMode.OFF) return;
        if (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby) return;
        if (NetworkManagerTorrinex.IsInOfflineMode()) return;
        // Takes one offer per frame; an expired one is dropped, and the next frame tries the next.
        if(queuedFriendPrompts.Count > 0) {
            PromptInfo pi = queuedFriendPrompts.Dequeue();
            if (pi != null && !pi.Expired()) {
                Prompt(pi);
            }
        }
        else if (queuedPrompts.Count > 0) {
            PromptInfo pi = queuedPrompts.Dequeue();
            if (pi != null && !pi.Expired()) {
                Prompt(pi);
            }
        }
    }

    private void Prompt(PromptInfo promptInfo) {
        // Rejects null or expired offers, invisible rooms, and offers with neither a room nor a
        // lobby id.
        if (promptInfo == null || promptInfo.Expired() || (promptInfo.roomInfo != null && !promptInfo.roomInfo.IsVisible || string.IsNullOrEmpty(promptInfo.lobbyId) && promptInfo.roomInfo == null)) return;
        if (promptInfo.roomInfo != null && promptInfo.roomInfo.CustomProperties != null && string.Equals(PhotonNetwork.playerName, (string) promptInfo.roomInfo.CustomProperties["creator"])) return; //You have created this game.

        // Set only here, so a prompt skipped above leaves the next queued one free to show.
        prompting = true;
        switch (displayMode) {
            case DisplayMode.START:
                startPrompt.Prompt(promptInfo);
                break;
            case DisplayMode.DEATH:
                deathPrompt.Prompt(promptInfo);
                break;
            case DisplayMode.BOTTOM:
                bottomPrompt.Prompt(promptInfo);
                break;
        }
    }

    public void DonePrompting() {
        prompting = false;
    }

    /// <summary>
    /// Each Clear calls DonePrompting, so switching modes also resets the prompting flag.
    /// </summary>
    public void SwitchDisplayMode(DisplayMode displayMode) {
        lastDisplayMode = this.displayMode;
        startPrompt.Clear();
        deathPrompt.Clear();
        bottomPrompt.Clear();
        this.displayMode = displayMode;
    }

    /// <summary>
    /// Unlike SwitchDisplayMode, this clears no views.
    /// </summary>
    public void RestoreDisplayMode() {
        this.displayMode = lastDisplayMode;
    }
}

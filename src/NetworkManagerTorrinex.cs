// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// The Photon connection and matchmaking manager: online and offline mode, joining games, the
/// tutorial match and friends.
/// </summary>
public class NetworkManagerTorrinex : Photon.PunBehaviour
{
    public class FriendStatus
    {
        public string friendId;
        public string displayName;
        public string roomName;
    }

    public static NetworkManagerTorrinex Instance() { throw new System.NotImplementedException("SKELETON"); }

    public static bool IsInOfflineMode() { throw new System.NotImplementedException("SKELETON"); }

    public string GameVersion() { throw new System.NotImplementedException("SKELETON"); }

    public void Connect() { throw new System.NotImplementedException("SKELETON"); }

    public void Disconnect() { throw new System.NotImplementedException("SKELETON"); }

    public void EnterOfflineMode() { throw new System.NotImplementedException("SKELETON"); }

    public void ExitOfflineMode() { throw new System.NotImplementedException("SKELETON"); }

    public void JoinRandomGame(bool b, MatchmakingMode mode = MatchmakingMode.FillRoom, string[] expectedUsers = null) { throw new System.NotImplementedException("SKELETON"); }

    public void JoinGame(string roomName, bool b, bool friendGame) { throw new System.NotImplementedException("SKELETON"); }

    public void DoTutorial(bool b) { throw new System.NotImplementedException("SKELETON"); }

    public void UpdateStatus() { throw new System.NotImplementedException("SKELETON"); }

    public void AddFriend(string friendId, string displayName) { throw new System.NotImplementedException("SKELETON"); }

    public bool IsFriend(string friendId) { throw new System.NotImplementedException("SKELETON"); }
}

// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// Party lobbies that friends join before a match.
/// </summary>
public class LobbyManager : MonoBehaviour
{
    public static LobbyManager Instance() { throw new System.NotImplementedException("SKELETON"); }

    public void TryGameLobby(string lobbyId, bool b, GameType gameType) { throw new System.NotImplementedException("SKELETON"); }
}

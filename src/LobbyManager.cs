using UnityEngine;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Party lobbies that friends join before a match. A lobby is a friend's private game, named by its
/// lobby id; whoever joins it is in that friend's party, which MatchManager keeps on one team.
/// </summary>
public class LobbyManager : MonoBehaviour
{
    private static LobbyManager instance;

    public static LobbyManager Instance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Joins the lobby (join true, from an invite) or opens it as a private game. GameType.COUNT
    /// keeps the selected game type.
    /// </summary>
    public void TryGameLobby(string lobbyId, bool join, GameType gameType)
    {
        if (gameType != GameType.COUNT)
        {
            GameController.SelectedGameType = gameType;
        }
        // The party is the friend who invited and this player; it lasts until the room is left.
        PhotonNetwork.player.SetCustomProperties(new PhotonHashtable { { "partyId", lobbyId }, { "partySize", 2 } });
        if (join)
        {
            NetworkManagerTorrinex.Instance().JoinGame(lobbyId, false, true);
        }
        else
        {
            NetworkManagerTorrinex.Instance().CreateGame(lobbyId, false);
        }
    }
}

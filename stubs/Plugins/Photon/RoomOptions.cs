// Stand-in for Photon PUN classic: RoomOptions (what CreateRoom / JoinOrCreateRoom give a new room).
using ExitGames.Client.Photon;

public class RoomOptions
{
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
    // Kept only: the lobby here lists and matches every custom property.
    public string[] CustomRoomPropertiesForLobby = new string[0];

    public bool IsVisible { get; set; } = true;
    public bool IsOpen { get; set; } = true;
}

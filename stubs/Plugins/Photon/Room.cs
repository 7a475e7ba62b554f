// Stand-in for Photon PUN classic: Room (the room the local client is in; online, changes reach the server's list entry).
public class Room : RoomInfo
{
    // The server's list entry (online) or null (offline room).
    internal readonly RoomInfo listing;

    internal Room(string roomName, RoomOptions options, string[] expectedUsers) : base(roomName, options)
    {
        expected = expectedUsers;
    }

    internal Room(RoomInfo entry) : base(entry.roomName, null)
    {
        listing = entry;
        max = entry.max;
        open = entry.open;
        visible = entry.visible;
        props = entry.props;
        expected = entry.expected;
        lobby = entry.lobby;
    }

    public new int PlayerCount
    {
        get { return PhotonNetwork.room == this ? PhotonNetwork.playerList.Length : 0; }
    }

    public new int MaxPlayers
    {
        get { return max; }
        set
        {
            max = (byte)value;
            Sync();
        }
    }

    public new bool IsOpen
    {
        get { return open; }
        set
        {
            open = value;
            Sync();
        }
    }

    public string[] ExpectedUsers
    {
        get { return expected; }
    }

    public void SetExpectedUsers(string[] newExpectedUsers)
    {
        expected = newExpectedUsers;
        Sync();
    }

    private void Sync()
    {
        if (listing == null)
        {
            return;
        }
        listing.max = max;
        listing.open = open;
        listing.expected = expected;
        PhotonServer.Changed();
    }
}

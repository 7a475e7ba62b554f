// Stand-in for Photon PUN classic: RoomInfo (a room as the lobby's room list shows it; kept up to date in place).
using System;
using ExitGames.Client.Photon;

public class RoomInfo
{
    internal string roomName;
    internal byte max;
    internal bool open = true;
    internal bool visible = true;
    internal int count;
    internal Hashtable props;
    internal string[] expected;
    internal string lobby;

    internal RoomInfo(string roomName, RoomOptions options)
    {
        this.roomName = roomName;
        props = new Hashtable();
        if (options != null)
        {
            max = options.MaxPlayers;
            open = options.IsOpen;
            visible = options.IsVisible;
            if (options.CustomRoomProperties != null)
            {
                // Every custom property is copied in, unlike a PUN list entry, which holds only
                // the properties named in CustomRoomPropertiesForLobby.
                props.Merge(options.CustomRoomProperties);
            }
        }
    }

    public string Name
    {
        get { return roomName; }
    }

    [Obsolete("Use Name.")]
    public string name
    {
        get { return roomName; }
    }

    public byte MaxPlayers
    {
        get { return max; }
    }

    public bool IsOpen
    {
        get { return open; }
    }

    public bool IsVisible
    {
        get { return visible; }
    }

    public int PlayerCount
    {
        get { return count; }
    }

    public Hashtable CustomProperties
    {
        get { return props; }
    }

    public bool removedFromList { get; internal set; }

    public override bool Equals(object other)
    {
        RoomInfo room = other as RoomInfo;
        return room != null && roomName == room.roomName;
    }

    public override int GetHashCode()
    {
        return roomName == null ? 0 : roomName.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1},{2} {3}/{4}", roomName, visible ? "visible" : "hidden", open ? "open" : "closed", count, max);
    }
}

// Stand-in for the Photon cloud: the in-process game server of the online mode (room list, friends), with controls for the host and tests.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonServer
{
    private static readonly List<RoomInfo> rooms = new List<RoomInfo>();
    private static readonly Dictionary<string, string> friends = new Dictionary<string, string>();

    static PhotonServer()
    {
        Engine.OnReset += Reset;
    }

    // Every room on the server, oldest first (hidden ones too).
    public static IReadOnlyList<RoomInfo> Rooms
    {
        get { return rooms; }
    }

    // A room of other players in the default lobby; they exist only as the count the list shows.
    public static RoomInfo AddRoom(string name, int maxPlayers, int playerCount, Hashtable customProperties, bool open = true, bool visible = true)
    {
        RoomOptions options = new RoomOptions { MaxPlayers = (byte)maxPlayers, CustomRoomProperties = customProperties, IsOpen = open, IsVisible = visible };
        RoomInfo room = Open(name, options, null, null);
        room.count = playerCount;
        Changed();
        return room;
    }

    // The user is online, in that room when roomName is not empty.
    public static void SetFriendOnline(string userId, string roomName)
    {
        friends[userId] = roomName;
    }

    public static void Reset()
    {
        foreach (RoomInfo room in rooms)
        {
            room.removedFromList = true;
        }
        rooms.Clear();
        friends.Clear();
        PhotonNetwork.ResetClient();
    }

    // Runs the static constructor (the reset hook) before the client is used.
    internal static void Touch()
    {
    }

    internal static RoomInfo Find(string name)
    {
        foreach (RoomInfo room in rooms)
        {
            if (room.roomName == name)
            {
                return room;
            }
        }
        return null;
    }

    internal static RoomInfo Open(string name, RoomOptions options, TypedLobby lobby, string[] expectedUsers)
    {
        RoomInfo room = new RoomInfo(name, options);
        room.lobby = lobby == null || lobby.IsDefault ? string.Empty : lobby.Name;
        room.expected = expectedUsers;
        rooms.Add(room);
        return room;
    }

    internal static void Leave(RoomInfo room)
    {
        room.count--;
        if (room.count <= 0)
        {
            room.removedFromList = true;
            rooms.Remove(room);
        }
        Changed();
    }

    // The rooms a lobby lists: the visible ones created in it.
    internal static List<RoomInfo> Listed(TypedLobby lobby)
    {
        string lobbyName = lobby == null || lobby.IsDefault ? string.Empty : lobby.Name;
        return rooms.FindAll(room => room.visible && room.lobby == lobbyName);
    }

    internal static FriendInfo Friend(string userId)
    {
        string roomName = null;
        bool online = userId != null && friends.TryGetValue(userId, out roomName);
        return new FriendInfo { UserId = userId, IsOnline = online, Room = roomName };
    }

    internal static void Changed()
    {
        PhotonNetwork.RoomListChanged();
    }
}

// Stand-in for Photon PUN classic: FriendInfo (an entry of PhotonNetwork.Friends after FindFriends).
public class FriendInfo
{
    public string UserId { get; internal set; }
    public bool IsOnline { get; internal set; }
    public string Room { get; internal set; }

    public bool IsInRoom
    {
        get { return IsOnline && !string.IsNullOrEmpty(Room); }
    }
}

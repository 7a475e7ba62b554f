// Stand-in for Photon PUN classic: MatchmakingMode (how JoinRandomRoom picks among matching rooms).
public enum MatchmakingMode
{
    FillRoom
}

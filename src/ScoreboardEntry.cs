/// <summary>
/// One row of the match scoreboard. A struct: MatchManager copies rows out, edits and writes them back.
/// </summary>
public struct ScoreboardEntry
{
    public PhotonPlayer player;     // owner; the master client for bots
    public int aiPhotonViewId;      // -1 for a human
    public string name;
    public int team;                // -1 = none
    public int kills;
    public int deaths;
    public int ping;
    public int performanceRating;
}

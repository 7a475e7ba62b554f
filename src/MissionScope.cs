/// <summary>
/// GLOBAL progress carries over between matches; MATCH progress restarts each match.
/// </summary>
public enum MissionScope
{
    GLOBAL,
    MATCH
}

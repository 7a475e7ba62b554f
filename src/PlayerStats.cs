/// <summary>
/// Lifetime match statistics, saved as JSON under the "playerStats" preference.
/// </summary>
[System.Serializable]
public class PlayerStats
{
    public int offlineEasyWins;
    public int offlineMediumWins;
    public int offlineHardWins;
    public int offlineProWins;
    public int offlineKills;
    public int offlineMatches;
    public int onlineFirstPlaces;
    public int onlineSecondPlaces;
    public int onlineThirdPlaces;
    public int onlineKills;
    public int onlineMatches;
}

/// <summary>
/// Operation of the UpdateMatchScoreboard RPC; UpdateScores must stay 0.
/// </summary>
public enum ScoreboardOp
{
    UpdateScores = 0,
    Remove = 1
}

/// <summary>
/// Navigation size classes, smallest agent first; values must stay 0..N-1.
/// </summary>
public enum E_NAV_GROUP
{
    HUMAN,
    SMALL,
    MEDIUM,
    LARGE
}

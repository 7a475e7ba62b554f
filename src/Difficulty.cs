/// <summary>
/// Bot difficulty, ordered easiest first; menus pass it as an int 0..3.
/// </summary>
public enum Difficulty
{
    EASY,
    MEDIUM,
    HARD,
    PRO
}

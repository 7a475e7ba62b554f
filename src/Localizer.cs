using UnityEngine;

/// <summary>
/// Turns text ids ("gr_NNN") into display text. No texts are shipped with this code, so a text is
/// its id, followed by any arguments separated by spaces.
/// </summary>
public static class Localizer
{
    /// <summary>
    /// flag is accepted for every call shape the game uses; without texts it changes nothing.
    /// </summary>
    public static string String(string id, bool flag = false, params string[] args)
    {
        if (args == null || args.Length == 0)
        {
            return id;
        }
        return id + " " + string.Join(" ", args);
    }

    public static SystemLanguage CurrentSystemLanguage()
    {
        return Application.systemLanguage;
    }
}

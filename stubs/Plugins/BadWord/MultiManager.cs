// Stand-in for Crosstales BadWord: MultiManager (masks the whole words of a small list with '*'; the sources are not used).
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Crosstales.BadWord
{
    public static class MultiManager
    {
        // Extra for tests: the words masked.
        public static readonly List<string> Words = new List<string> { "fuck", "shit", "bitch", "asshole", "bastard" };

        public static string ReplaceAll(string text, ManagerMask mask, params string[] sources)
        {
            if (string.IsNullOrEmpty(text) || (mask & ManagerMask.BadWord) == 0)
            {
                return text;
            }
            foreach (string word in Words)
            {
                text = Regex.Replace(text, @"\b" + Regex.Escape(word) + @"\b", m => new string('*', m.Length), RegexOptions.IgnoreCase);
            }
            return text;
        }
    }
}

// Stand-in for AppAdvisory's LeaderboardManager (records the scores reported and the times the leaderboard was shown).
using System.Collections.Generic;
using UnityEngine;

namespace AppAdvisory.social
{
    public static class LeaderboardManager
    {
        // Extras for tests: what the game asked for.
        public static readonly List<int> ReportedScores = new List<int>();
        public static int LeaderboardShown;

        static LeaderboardManager()
        {
            Engine.OnReset += () =>
            {
                ReportedScores.Clear();
                LeaderboardShown = 0;
            };
        }

        public static void ReportScore(int score)
        {
            ReportedScores.Add(score);
        }

        public static void ShowLeaderboardUI()
        {
            LeaderboardShown++;
        }
    }
}

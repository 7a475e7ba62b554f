using System;
using System.IO;
using System.Linq;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Boots the game through the host on a fresh data folder, as `dotnet run --project host` does.
    public sealed class TestGame : IDisposable
    {
        public readonly string DataPath;
        public readonly StringWriter Output = new StringWriter();
        public readonly Commands Commands;

        // A first launch's way to the start menu: agree to the terms, then go through the intro panels.
        public static readonly string[] FirstLaunch =
        {
            "wait 1", "answer gr_428", "wait 1", "press Panel1", "wait 1", "press Panel2", "wait 1", "press Panel3", "wait 1"
        };

        public TestGame(string dataPath = null)
        {
            DataPath = dataPath ?? NewDataPath();
            Directory.CreateDirectory(DataPath);
            // Random starts from the clock, and the game seeds it again from the clock at its first name: that name is drawn
            // here, then with the names all free again and Random seeded, each test repeats exactly.
            NameGenerator.RandomName(out _, out _);
            NameGenerator.Reset();
            UnityEngine.Random.InitState(0);
            Host.Game.Boot(DataPath);
            Commands = new Commands(Output);
        }

        // The data folder of a returning player: terms agreed, intro panels seen, and these saved ints.
        public static string ReturningPlayer(params (string key, int value)[] prefs)
        {
            string path = NewDataPath();
            Directory.CreateDirectory(path);
            UnityEngine.Application.persistentDataPath = path;
            UnityEngine.PlayerPrefs.SetInt("agreedToTOS", 1);
            UnityEngine.PlayerPrefs.SetInt("SawTutorialPanels", 1);
            foreach ((string key, int value) in prefs)
            {
                UnityEngine.PlayerPrefs.SetInt(key, value);
            }
            return path;
        }

        // A returning player with these saved ints at the start menu, online in the lobby.
        public static TestGame AtStart(params (string key, int value)[] prefs)
        {
            var game = new TestGame(ReturningPlayer(prefs));
            game.Run("wait 4");
            Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
            Assert.True(PhotonNetwork.insideLobby);
            return game;
        }

        // A returning player's solo match at that difficulty (all of them unlocked), run until everyone has spawned and
        // the loot is out.
        public static TestGame InMatch(Difficulty difficulty = Difficulty.MEDIUM, params string[] onStart)
        {
            var game = new TestGame(ReturningPlayer(("trophyUnlocked", 4), ("didTutorial", 1)));
            game.Run(onStart.Prepend("wait 2").ToArray());
            game.Run("press SP_LEVEL_SELECT", "press PlaySolo", "press " + difficulty, "wait 11");
            Assert.True(NetworkedPlayer.myPlayer.IsAlive());
            return game;
        }

        static string NewDataPath()
        {
            return Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        }

        // Runs typed commands, one a line, and returns what they printed.
        public string Run(params string[] lines)
        {
            int start = Output.GetStringBuilder().Length;
            foreach (string line in lines)
            {
                Commands.Execute(line);
            }
            return Output.ToString().Substring(start);
        }

        public void Dispose()
        {
            UnityEngine.Engine.Reset();
        }
    }
}

using System;
using System.IO;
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

        public TestGame(string dataPath = null)
        {
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Host.Game.Boot(DataPath);
            Commands = new Commands(Output);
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

using System;
using System.IO;

namespace Host
{
    // The start: boots the game on the stand-ins and reads typed commands, one a line.
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataPath = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "data");
            Game.Boot(dataPath);
            Commands commands = new Commands(Console.Out);
            string line;
            while (!UnityEngine.Application.hasQuit && (line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                {
                    break;
                }
                commands.Execute(line);
            }
            Game.Quit();
            return 0;
        }
    }
}

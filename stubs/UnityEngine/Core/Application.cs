// Stand-in for Unity: UnityEngine.Application, Screen, SystemInfo and Debug (logging to stderr, drawn lines recorded).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Application
    {
        static string s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent");

        // Every URL the game asked to open, in order (extra, for the host and tests).
        public static readonly List<string> OpenedURLs = new List<string>();

        public static bool isPlaying
        {
            get { return true; }
        }

        // Android by default; settable (extra) so a test can run as another build of the game.
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        // The machine's UI language by default (settable, extra, so a test can run as a device in another language).
        public static SystemLanguage systemLanguage { get; set; } = MachineLanguage();

        // The invariant culture (no language set, e.g. LANG=C) is .NET's English one; a language Unity has no name for
        // is Unknown.
        internal static SystemLanguage MachineLanguage()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            SystemLanguage language;
            if (culture.Equals(CultureInfo.InvariantCulture))
            {
                return SystemLanguage.English;
            }
            return Enum.TryParse(culture.EnglishName.Split(' ')[0], out language) ? language : SystemLanguage.Unknown;
        }

        // The PlayerPrefs file lives here; the setter is an extra for the host and tests.
        public static string persistentDataPath
        {
            get { return s_PersistentDataPath; }
            set { s_PersistentDataPath = value; }
        }

        public static string dataPath
        {
            get { return Path.Combine(s_PersistentDataPath, "Data"); }
        }

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
        }

        // Extra for the host: the game asked to quit (the host ends the run).
        public static bool hasQuit { get; internal set; }

        public static void Quit()
        {
            hasQuit = true;
        }

        public static void LoadLevel(string name)
        {
            SceneManagement.SceneManager.LoadScene(name);
        }

        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType)
        {
        }
    }

    // Stored values; the setters are extras for the host and tests.
    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
        public static float dpi { get; set; }
        public static int sleepTimeout { get; set; }

        static Screen()
        {
            ResetDefaults();
        }

        internal static void ResetDefaults()
        {
            width = 1920;
            height = 1080;
            dpi = 326f;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "Desktop"; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Console.Error.WriteLine(format, args);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
        }

        // Every line drawn since the last Engine.Reset (extra, for tests; nothing is shown).
        public static readonly List<(Vector3 start, Vector3 end, Color color)> Lines = new List<(Vector3, Vector3, Color)>();

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
            Lines.Add((start, end, color));
        }
    }
}

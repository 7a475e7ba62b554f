// Stand-in for Unity: UnityEngine.PlayerPrefs, kept in a text file under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // One line a key: type (i or s), tab, key, tab, value; tabs, newlines and backslashes escaped.
        const string FileName = "PlayerPrefs.txt";
        internal static Dictionary<string, KeyValuePair<char, string>> s_Data;
        static string s_LoadedFrom;

        static Dictionary<string, KeyValuePair<char, string>> Data
        {
            get
            {
                // Unity keeps PlayerPrefs in the platform's own store, such as the registry on
                // Windows or a plist on macOS, not in a text file under persistentDataPath.
                string path = Path.Combine(Application.persistentDataPath, FileName);
                if (s_Data == null || path != s_LoadedFrom)
                    Load(path);
                return s_Data;
            }
        }

        static void Load(string path)
        {
            s_LoadedFrom = path;
            s_Data = new Dictionary<string, KeyValuePair<char, string>>();
            if (!File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 3 && parts[0].Length == 1)
                    s_Data[Unescape(parts[1])] = new KeyValuePair<char, string>(parts[0][0], Unescape(parts[2]));
            }
        }

        static void Write()
        {
            List<string> keys = new List<string>(s_Data.Keys);
            keys.Sort(System.StringComparer.Ordinal);
            StringBuilder sb = new StringBuilder();
            foreach (string k in keys)
                sb.Append(s_Data[k].Key).Append('\t').Append(Escape(k)).Append('\t').Append(Escape(s_Data[k].Value)).Append('\n');
            Directory.CreateDirectory(Path.GetDirectoryName(s_LoadedFrom));
            File.WriteAllText(s_LoadedFrom, sb.ToString(), new UTF8Encoding(false));
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        static void Set(string key, char type, string value)
        {
            Data[key] = new KeyValuePair<char, string>(type, value ?? "");
            // Each change is written to the file at once, while Unity keeps changes in memory
            // until Save is called or the application quits.
            Write();
        }

        static string Get(string key, char type)
        {
            KeyValuePair<char, string> e;
            return Data.TryGetValue(key, out e) && e.Key == type ? e.Value : null;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, 'i');
            return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, 's', value);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, 's') ?? defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Data.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Data.Remove(key))
                Write();
        }

        // Every change is already on disk.
        public static void Save()
        {
        }
    }
}

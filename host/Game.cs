using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    // Does the Unity player's part: registers the scenes and prefabs, then loads the boot scene.
    public static class Game
    {
        public const string BootScene = "Boot";
        public const string PlatformSetting = "GAME_PLATFORM";

        public static void Boot(string dataPath)
        {
            Engine.Reset();
            Taps.Clear();
            Application.persistentDataPath = dataPath;
            // The build the player runs as (Android unless the setting names another RuntimePlatform, e.g. IPhonePlayer).
            string platform = System.Environment.GetEnvironmentVariable(PlatformSetting);
            if (!string.IsNullOrEmpty(platform))
            {
                Application.platform = (RuntimePlatform)System.Enum.Parse(typeof(RuntimePlatform), platform);
            }
            SceneManager.RegisterScene(BootScene, Scenes.Boot.Build);
            SceneManager.RegisterScene("Empty", () => { });
            Scenes.Levels.Register();
            Prefabs.Register();
            SceneManager.LoadScene(BootScene);
            Engine.Step();
        }

        public static void Quit()
        {
            Engine.Quit();
        }
    }
}

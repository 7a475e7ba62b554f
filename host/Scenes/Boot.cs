using System.Collections.Generic;
using UnityEngine;

namespace Host.Scenes
{
    // The boot scene: the game's managers and menus. Its parts are built in the Boot.*.cs files.
    // BuildCore (Boot.Core.cs) fills the shared fields below before the other parts run. Left to the other parts:
    // CurrencyUI.startMenuUI (= StartMenu) and Purchaser.settingsMenu (= Settings): BuildEconomy;
    // TutBut.matchmakingPanel (= MatchmakingPanel), NetworkManagerTorrinex's wiring (= NetworkManager) and the
    // ConnectionOverlay panels NET shows (= ConnectionOverlay): BuildNetworking;
    // ArSupportWrapper's AR managers and button (= ArSupport): BuildAr.
    // Inside Boot the name Build is the Build() method: write Host.Build.Object(...) or alias it
    // (Boot.Core.cs has `using Make = Host.Build;`).
    public static partial class Boot
    {
        // Each menu's menuObj by menu type, for the parts that the other Boot files add into the menus.
        public static readonly Dictionary<MenuType, GameObject> Menus = new Dictionary<MenuType, GameObject>();

        // Each Menu component by menu type, so the other Boot files can set the fields of the menus they fill.
        public static readonly Dictionary<MenuType, Menu> MenuComponents = new Dictionary<MenuType, Menu>();

        // Parent for boot objects that must survive scene loads but don't call DontDestroyOnLoad themselves
        // (TrophiesManager, TorrinexTimer, SocialPrize, PerkPrompt, ...): a child of the MenusManager object, which does.
        public static Transform Persistent;

        // Parent for the menus' shared UI (windows, prompts, overlays); also under the persistent root.
        public static Transform UI;

        public static MenuStart StartMenu;
        public static SettingsMenu Settings;
        public static GameObject MatchmakingPanel;
        public static NetworkManagerTorrinex NetworkManager;
        public static ConnectionOverlay ConnectionOverlay;
        public static ArSupportWrapper ArSupport;

        // The drawing order of the boot scene's windows and overlays, lowest first (Host.Taps).
        // The join prompts slide in over the menus and panels.
        public enum Layer { Results, Panel, LoadingCover, Store, Difficulty, Perk, Settings, Prompts, Reminders, RateUs, Intro, Window }

        public static void Build()
        {
            Menus.Clear();
            MenuComponents.Clear();
            BuildCore();
            BuildEconomy();
            BuildResults();
            BuildNetworking();
            BuildAr();
            BuildSharing();
        }

        static partial void BuildCore();
        static partial void BuildEconomy();
        static partial void BuildResults();
        static partial void BuildNetworking();
        static partial void BuildAr();
        static partial void BuildSharing();
    }
}

using System.Collections.Generic;
using UnityEngine;

namespace Host.Scenes
{
    // The boot scene: the game's managers and menus. Its parts are built in the Boot.*.cs files.
    public static partial class Boot
    {
        // Each menu's menuObj by menu type, for the parts that the other Boot files add into the menus.
        public static readonly Dictionary<MenuType, GameObject> Menus = new Dictionary<MenuType, GameObject>();

        // Each Menu component by menu type, so the other Boot files can set the fields of the menus they fill.
        public static readonly Dictionary<MenuType, Menu> MenuComponents = new Dictionary<MenuType, Menu>();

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

using System.Collections.Generic;
using UnityEngine;

namespace Host.Scenes
{
    // The boot scene: the game's managers and menus. Its parts are built in the Boot.*.cs files.
    public static partial class Boot
    {
        // Each menu's menuObj by menu type, for the parts that the other Boot files add into the menus.
        public static readonly Dictionary<MenuType, GameObject> Menus = new Dictionary<MenuType, GameObject>();

        public static void Build()
        {
            Menus.Clear();
            BuildCore();
            BuildEconomy();
            BuildNetworking();
            BuildAr();
            BuildSharing();
        }

        static partial void BuildCore();
        static partial void BuildEconomy();
        static partial void BuildNetworking();
        static partial void BuildAr();
        static partial void BuildSharing();
    }
}

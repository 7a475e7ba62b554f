namespace Host
{
    // The prefabs the game loads by path (Resources / PhotonNetwork.Instantiate). Their parts are in the Prefabs.*.cs files.
    public static partial class Prefabs
    {
        public static void Register()
        {
            RegisterPlayers();
            RegisterPickups();
            RegisterAr();
        }

        static partial void RegisterPlayers();
        static partial void RegisterPickups();
        static partial void RegisterAr();
    }
}

namespace Host
{
    // The prefabs the game loads by path (Resources / PhotonNetwork.Instantiate).
    public static class Prefabs
    {
        public static void Register()
        {
        }
    }
}

namespace Host.Scenes
{
    // The boot scene: the game's managers and menus.
    public static class Boot
    {
        public static void Build()
        {
        }
    }
}

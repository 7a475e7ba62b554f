namespace Host.Scenes
{
    // The scenes the game loads by name besides the boot scene; each builder is in its own file.
    public static partial class Levels
    {
        public static void Register()
        {
            RegisterMatch();
            RegisterTutorial();
            RegisterAr();
        }

        static partial void RegisterMatch();
        static partial void RegisterTutorial();
        static partial void RegisterAr();
    }
}

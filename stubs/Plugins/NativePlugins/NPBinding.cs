// Stand-in for VoxelBusters Native Plugins: NPBinding (access to the native UI).
namespace VoxelBusters.NativePlugins
{
    public class NPBinding
    {
        private static readonly UI ui = new UI();

        public static UI UI
        {
            get { return ui; }
        }
    }
}

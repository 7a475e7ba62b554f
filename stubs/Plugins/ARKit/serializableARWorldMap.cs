// Stand-in for the Unity ARKit plugin: serializableARWorldMap (received map bytes; without AR they convert to no map).
namespace UnityEngine.XR.iOS
{
    public class serializableARWorldMap
    {
        public serializableARWorldMap(byte[] inputMap)
        {
        }

        public static implicit operator ARWorldMap(serializableARWorldMap worldMap)
        {
            return null;
        }
    }
}

// Stand-in for Unity: UnityEngine.Sprite (an empty placeholder for the game's art).
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}

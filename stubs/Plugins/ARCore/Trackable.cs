// Stand-in for GoogleARCore: Trackable (base of what ARCore detects; nothing is ever detected here).
namespace GoogleARCore
{
    public abstract class Trackable
    {
    }
}

// Stand-in for Unity: UnityEngine.UI.MaskableGraphic (a Graphic; masking is not modelled).
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}

// Stand-in for DigitalRuby ThunderAndLightning: LightningBoltParameters (only the base class the game's path parameters derive from).
namespace DigitalRuby.ThunderAndLightning
{
    public class LightningBoltParameters
    {
    }
}

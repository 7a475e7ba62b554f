/// <summary>
/// Named weapon kinds compared with Weapon.Type.
/// </summary>
public static class GunType
{
    // Bare-handed melee.
    public const Weapon.Type Punch = Weapon.Type.MELEE;
}

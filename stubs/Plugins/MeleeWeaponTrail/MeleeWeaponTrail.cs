// Stand-in for the MeleeWeaponTrail asset: a weapon trail that only keeps whether it emits.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
    public bool Emit { get; set; }
}

// SKELETON: members only; behaviour still to be written
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pooled hitscan shot: casts along its forward, damages the first player hit and draws the
/// tracer.
/// </summary>
public class BulletTracer : MonoBehaviour
{
    public NetworkedPlayer shooter;
    public float damage;
    public bool silenced;
    public Weapon.WeaponDescriptor gunDescriptor;

    public void Init() { throw new System.NotImplementedException("SKELETON"); }

    public void Cast(bool isAuthority, RaycastHit[] hitBuffer, List<RaycastHit> sortedHits, Collider[] ignoreColliders = null) { throw new System.NotImplementedException("SKELETON"); }
}

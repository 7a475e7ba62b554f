// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// A pooled projectile effect; only the authority's copy deals damage.
/// </summary>
public class Projectile : MonoBehaviour
{
    public void Init(bool isAuthority, NetworkedPlayer shooter, float damage, Collider[] ignoreColliders) { throw new System.NotImplementedException("SKELETON"); }
}

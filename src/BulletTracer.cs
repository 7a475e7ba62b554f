using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pooled hitscan shot: casts along its forward up to the weapon's range, damages the first
/// player hit and draws the tracer to where the shot stopped.
/// </summary>
public class BulletTracer : MonoBehaviour
{
    public NetworkedPlayer shooter;
    public float damage;
    public bool silenced;
    public Weapon.WeaponDescriptor gunDescriptor;

    [SerializeField] private LineRenderer line;
    [SerializeField] private LayerMask hitMask = Physics.DefaultRaycastLayers;
    [SerializeField] private float lifetime = 0.1f;

    /// <summary>
    /// A silenced shot draws no tracer.
    /// </summary>
    public void Init()
    {
        line.enabled = !silenced;
    }

    public void Cast(bool isAuthority, RaycastHit[] hitBuffer, List<RaycastHit> sortedHits, Collider[] ignoreColliders = null)
    {
        Vector3 origin = transform.position;
        Vector3 direction = transform.forward;
        float range = gunDescriptor != null ? gunDescriptor._actualRange * GameController.GlobalWeaponRangeMultiplier : 0f;
        Vector3 end;
        if (!Shoot(origin, direction, range, hitMask, hitBuffer, sortedHits, ignoreColliders, isAuthority, shooter, damage,
            gunDescriptor != null ? gunDescriptor.effect : Weapon.Effect.NONE, out end))
        {
            end = origin + direction * range;
        }

        line.SetPosition(0, origin);
        line.SetPosition(1, end);
        ObjectPoolManager.DestroyPooled(gameObject, lifetime);
    }

    /// <summary>
    /// Hits are taken nearest first. The shooter, dead players and the ignored colliders are shot
    /// through, as are other triggers; the first other player or solid collider stops the shot
    /// (true, and where). Only the authority sends the hit, and teammates take no damage.
    /// </summary>
    public static bool Shoot(Vector3 origin, Vector3 direction, float range, LayerMask hitMask, RaycastHit[] hitBuffer,
        List<RaycastHit> sortedHits, Collider[] ignoreColliders, bool isAuthority, NetworkedPlayer shooter, float damage,
        Weapon.Effect effect, out Vector3 stop)
    {
        sortedHits.Clear();
        if (range > 0f)
        {
            int count = Mathf.Min(Physics.RaycastNonAlloc(new Ray(origin, direction), hitBuffer, range, hitMask), hitBuffer.Length);
            for (int i = 0; i < count; i++)
            {
                sortedHits.Add(hitBuffer[i]);
            }
            sortedHits.Sort((RaycastHit x, RaycastHit y) => x.distance.CompareTo(y.distance));
        }

        foreach (RaycastHit hit in sortedHits)
        {
            if (ignoreColliders != null && System.Array.IndexOf(ignoreColliders, hit.collider) >= 0)
            {
                continue;
            }
            NetworkedPlayer hitPlayer;
            if (ColliderDictionaryManager.Instance.TryGet(hit.collider, out hitPlayer))
            {
                if (hitPlayer == shooter || !hitPlayer.IsAlive())
                {
                    continue;
                }
                if (isAuthority && shooter != null && damage > 0f && !shooter.IsTeammate(hitPlayer))
                {
                    // Sent in the target's local space, as melee hits are.
                    hitPlayer.photonView.RPC("HitCheck", PhotonTargets.All, damage, hitPlayer.transform.InverseTransformPoint(hit.point), direction,
                        shooter.photonView.viewID, shooter.AiPhotonViewId(), effect);
                }
                stop = hit.point;
                return true;
            }
            if (!hit.collider.isTrigger)
            {
                stop = hit.point;
                return true;
            }
        }
        stop = origin + direction * range;
        return false;
    }
}

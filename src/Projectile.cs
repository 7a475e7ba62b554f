using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pooled projectile effect: it flies straight ahead at speed for its lifetime and stops at the
/// first other player or solid collider in its way. Only the authority's copy deals damage.
/// </summary>
public class Projectile : MonoBehaviour
{
    [SerializeField] private float speed = 20f;
    [SerializeField] private float lifetime = 2f;
    [SerializeField] private LayerMask hitMask = Physics.DefaultRaycastLayers;

    private bool isAuthority;
    private NetworkedPlayer shooter;
    private float damage;
    private Collider[] ignoreColliders;
    private bool flying;
    private float endTime;
    private readonly RaycastHit[] hitBuffer = new RaycastHit[10];
    private readonly List<RaycastHit> sortedHits = new List<RaycastHit>();

    public void Init(bool isAuthority, NetworkedPlayer shooter, float damage, Collider[] ignoreColliders)
    {
        this.isAuthority = isAuthority;
        this.shooter = shooter;
        this.damage = damage;
        this.ignoreColliders = ignoreColliders;
        flying = true;
        endTime = Time.time + lifetime;
    }

    private void Update()
    {
        if (!flying)
        {
            return;
        }
        float step = speed * Time.deltaTime;
        Vector3 stop;
        if (BulletTracer.Shoot(transform.position, transform.forward, step, hitMask, hitBuffer, sortedHits, ignoreColliders, isAuthority,
            shooter, damage, Weapon.Effect.NONE, out stop))
        {
            Finish(stop);
            return;
        }

        transform.position = stop;
        if (Time.time >= endTime)
        {
            Finish(transform.position);
        }
    }

    private void Finish(Vector3 at)
    {
        flying = false;
        transform.position = at;
        ObjectPoolManager.DestroyPooled(gameObject);
    }
}

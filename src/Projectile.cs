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
        Vector3 direction = transform.forward;
        int count = Mathf.Min(Physics.RaycastNonAlloc(new Ray(transform.position, direction), hitBuffer, step, hitMask), hitBuffer.Length);
        sortedHits.Clear();
        for (int i = 0; i < count; i++)
        {
            sortedHits.Add(hitBuffer[i]);
        }
        sortedHits.Sort((RaycastHit x, RaycastHit y) => x.distance.CompareTo(y.distance));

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
                if (isAuthority && shooter != null && !shooter.IsTeammate(hitPlayer))
                {
                    hitPlayer.photonView.RPC("HitCheck", PhotonTargets.All, damage, hitPlayer.transform.InverseTransformPoint(hit.point), direction,
                        shooter.photonView.viewID, shooter.AiPhotonViewId(), Weapon.Effect.NONE);
                }
                Finish(hit.point);
                return;
            }
            if (!hit.collider.isTrigger)
            {
                Finish(hit.point);
                return;
            }
        }

        transform.position += direction * step;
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

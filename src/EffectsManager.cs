/*
 * Maps effect types to prefabs set in the inspector and spawns pooled instances of them.
 * CreateEffect and CreateProjectile each scan effectPrefabs in order for the requested type, get
 * an instance from ObjectPoolManager.CreatePooled, and pass it to Util.MaximizeBoundsForAR before
 * returning it. CreateEffect can also attach the instance to a player, while CreateProjectile
 * initialises its Projectile component.
 */
using UnityEngine;

public class EffectsManager : Singleton<EffectsManager> 
{
    [System.Serializable]
    public class EffectPrefab
    {
        public E_EFFECTTYPE type;
        public GameObject prefab;

        public GameObject Create(Vector3 position, Quaternion rotation)
        {
            return ObjectPoolManager.CreatePooled(prefab, position, rotation);
        }
    }

    #region Inpsector Data
    [SerializeField]
    private EffectPrefab[] effectPrefabs;
    #endregion



    #region Public Methods
    public GameObject CreateEffect(E_EFFECTTYPE type, Vector3 position, Quaternion rotation, NetworkedPlayer player = null)
    {
        // Only the first entry whose type matches is used, and null is returned if none matches.
        for (int a = 0; a < effectPrefabs.Length; ++a)
        {
            if (effectPrefabs[a].type == type)
            {
                GameObject effect = effectPrefabs[a].Create(position, rotation);

                if (player != null)
                {
                    ImpactEffect impactEffect = effect.GetComponent<ImpactEffect>();
                    // Attachment needs both a player and an ImpactEffect flagged parentToPlayer;
                    // otherwise the instance keeps the requested position and rotation.
                    if (impactEffect != null && impactEffect.parentToPlayer)
                    {
                        effect.transform.position = player.transform.position;
                        effect.transform.localRotation = Quaternion.identity;
                        effect.transform.localScale = Vector3.one;
                        impactEffect.parent = player;
                    }
                }

                Util.MaximizeBoundsForAR(effect);
                return effect;
            }
        }
        return null;
    }

    public Projectile CreateProjectile(E_EFFECTTYPE type, Vector3 position, Quaternion rotation, bool isAuthority, NetworkedPlayer shooter, float damage, Collider[] ignoreColliders)
    {
        for (int a = 0; a < effectPrefabs.Length; ++a)
        {
            if (effectPrefabs[a].type == type)
            {
                GameObject projectileEffect = effectPrefabs[a].Create(position, rotation);
                Projectile projectile = projectileEffect.GetComponent<Projectile>();
                if (projectile != null)
                {
                    projectile.Init(isAuthority, shooter, damage, ignoreColliders);
                    Util.MaximizeBoundsForAR(projectile.gameObject);
                    return projectile;
                }
                else
                {
                    // An instance without a Projectile is discarded and the loop goes on, so a
                    // later entry with the same type can still supply one.
                    DestroyImmediate(projectileEffect);
                }
            }
        }
        return null;
    }
    #endregion
}

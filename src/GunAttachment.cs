/*
 * Holds one attachment's inspector-set data: a private id read through Id(), its slot type, the
 * weapon types it fits, stat modifiers and whether it silences.
 */
using UnityEngine;

public class GunAttachment : MonoBehaviour {
    [SerializeField]
    string id;
    [SerializeField]
    public Type type;

    [SerializeField]
    public Weapon.Type[] supportedGunTypes;
    /// <summary>
    /// Range only bounds the inspector slider, and code can still assign values outside it.
    /// </summary>
    [Range(-10f, 10f)]
    [SerializeField]
    public float damageModifier;
    [Range(-10f, 10f)]
    [SerializeField]
    public float rateOfFireModifier;
    [Range(-10f, 10f)]
    [SerializeField]
    public float accuracyModifier;
    [Range(-100, 100)]
    [SerializeField]
    public int capacityModifier;
    [SerializeField]
    public bool doesSilence;

    public string Id() {
        return id;
    }

    public enum Type {
        OPTIC,
        MUZZLE,
        MAGAZINE,
        STOCK,
        GRIP
    }
}

/*
 * Plays a spawn effect and sound at the object's position when it starts; on Hit plays a death
 * effect and sound there, then deactivates the object.
 */
using UnityEngine;

public class HologramEnemy : MonoBehaviour
{
    [SerializeField] private GameObject spawnEffect, dieEffect;
    [SerializeField] private AudioClip spawnSound, dieSound;
    private void Start()
    {
        Instantiate(spawnEffect, transform.position, transform.rotation);
        AudioSource.PlayClipAtPoint(spawnSound, transform.position);
    }

    public void Hit()
    {
        Instantiate(dieEffect, transform.position, transform.rotation);
        AudioSource.PlayClipAtPoint(dieSound, transform.position);
        gameObject.SetActive(false);
    }
}

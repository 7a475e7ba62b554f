/*
 * Relays a child collider's trigger entries to the RagdollSplash on this object or a parent, and
 * ignores them if there is none.
 */
using UnityEngine;

public class RagdollSplashTrigger : MonoBehaviour
{
    RagdollSplash ragdollSplash;

    void Start()
    {
        ragdollSplash = GetComponentInParent<RagdollSplash>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if(ragdollSplash != null)
            ragdollSplash.OnTriggerEnter(other);
    }
}

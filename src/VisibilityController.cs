using System.Collections;
using UnityEngine;

/// <summary>
/// Briefly reveals players who fire: a flash marker shows where they shot from, after a delay and
/// for a short time. Nothing shows while the scene has no controller.
/// </summary>
public class VisibilityController : MonoBehaviour
{
    [SerializeField] private GameObject flashMarker;

    private static VisibilityController instance;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public static void AddFlash(NetworkedPlayer player, Vector3 position, float delay, float duration)
    {
        if (instance != null && player != null)
        {
            instance.StartCoroutine(instance.Flash(position, delay, duration));
        }
    }

    private IEnumerator Flash(Vector3 position, float delay, float duration)
    {
        yield return new WaitForSeconds(delay);
        GameObject marker = ObjectPoolManager.CreatePooled(flashMarker, position, Quaternion.identity);
        ObjectPoolManager.DestroyPooled(marker, duration);
    }
}

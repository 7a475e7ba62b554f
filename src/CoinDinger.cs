using System.Collections;
using UnityEngine;

/// <summary>
/// A pooled coin or gem icon that flies to the currency counter.
/// </summary>
public class CoinDinger : MonoBehaviour
{
    [SerializeField]
    private float flightTime = 0.5f;

    /// <summary>
    /// Flies from from to to, calls onArrive there, then goes back to its pool.
    /// </summary>
    public void Go(Vector3 from, Vector3 to, System.Action onArrive)
    {
        StartCoroutine(Fly(from, to, onArrive));
    }

    private IEnumerator Fly(Vector3 from, Vector3 to, System.Action onArrive)
    {
        for (float t = 0f; t < flightTime; t += Time.deltaTime)
        {
            // Eases out, so the coin slows as it reaches the counter.
            float k = t / flightTime;
            transform.position = Vector3.Lerp(from, to, 1f - (1f - k) * (1f - k));
            yield return null;
        }
        transform.position = to;
        if (onArrive != null)
        {
            onArrive();
        }
        ObjectPoolManager.DestroyPooled(gameObject);
    }
}

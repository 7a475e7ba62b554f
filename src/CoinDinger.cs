// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// A pooled coin or gem icon that flies to the currency counter.
/// </summary>
public class CoinDinger : MonoBehaviour
{
    public void Go(Vector3 from, Vector3 to, System.Action onArrive) { throw new System.NotImplementedException("SKELETON"); }
}

/*
 * Removes its object a set time after Start, returning it to the pool when pooled is set.
 */
using UnityEngine;
using System.Collections;

public class DestroyAfter : MonoBehaviour {
	[SerializeField] bool pooled;
	[SerializeField] float after = 1f;

	protected virtual void Start() {
		StartCoroutine(WaitThenDestroy(after));
	}

	IEnumerator WaitThenDestroy(float waitTime) {
		yield return Util.WaitForSeconds(waitTime, 0.5f);
		PreDestroy();
		if(pooled) {
			ObjectPoolManager.DestroyPooled(gameObject);
		}
		else {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Override to run work just before removal.
	/// </summary>
	protected virtual void PreDestroy() {

	}
}

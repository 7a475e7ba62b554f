using UnityEngine;
using System.Collections;

public class BunnyEffect : MonoBehaviour {
	[SerializeField] GameObject projectile;
	[SerializeField] GameObject explosion;
	[SerializeField] AnimationCurve arc;
	[SerializeField] AudioSource explosionSound;

	public void DoEffect(NetworkedPlayer target, NetworkedPlayer shooter) {
		if (target != null && shooter != null && target.IsAlive () && shooter.IsAlive ()) {
			StartCoroutine (EffectCoroutine (target, shooter));
		}
	}

	/// <summary>
	/// Checks are repeated here because the coroutine starts a frame later, after which either
	/// player may have died or been destroyed.
	/// </summary>
	IEnumerator EffectCoroutine(NetworkedPlayer target, NetworkedPlayer shooter) {
		// abort conditions
		if (target == null || shooter == null) {
			yield break;
		}
		if (!target.IsAlive () || !shooter.IsAlive()) {
			yield break;
		}

		// init vars
		Vector3 endPos = target.transform.position;
		Vector3 startPos = shooter.transform.position;
		Vector3 heightOffset = Vector3.up * 0.5f;
		Vector3 curPos = startPos;
		float t = 0f;

		GameObject proj = ObjectPoolManager.CreatePooled(projectile, startPos + heightOffset, Quaternion.LookRotation(endPos - startPos));
		while (t < 1f) {
			yield return null;

			// The end point follows a living target; once the target dies or is gone, the
			// projectile lands where it was last seen.
			if (target != null && target.IsAlive ()) {
				endPos = target.transform.position;
			}

			// At 1.2 per second the flight lasts about 0.83 seconds whatever the distance.
			t += Time.deltaTime * 1.2f;
			curPos = Vector3.Lerp (startPos, endPos, t);

			float totalDist = Vector3.Distance (startPos, endPos);
			float curDist = Vector3.Distance (startPos, curPos);
			// The curve is sampled by distance covered, 0 to 1, scaled to 6 units above a 0.5
			// base. If start and end coincide, totalDist is zero and the flight time t is used.
			heightOffset = (arc.Evaluate(totalDist > 0f ? curDist / totalDist : t) * 6f + 0.5f) * Vector3.up;
			proj.transform.position = curPos + heightOffset;
		}

		// continue animation
		ObjectPoolManager.DestroyPooled (proj);
		ObjectPoolManager.CreatePooled (explosion, curPos + heightOffset, Quaternion.identity);

		// audio
		if (explosionSound != null) {
			explosionSound.Play ();
		}
    }
}

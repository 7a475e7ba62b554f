/*
 * Stress-spawns blunt melee impact effects forever, each 0 to 0.3 seconds apart. Each effect
 * appears at a random arena position, raised one unit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleTester : MonoBehaviour
{
	IEnumerator Start()
	{
		while (true) 
		{
			yield return new WaitForSeconds(Random.Range(0.0f, 0.3f));
			Singleton<EffectsManager>.Instance.CreateEffect(E_EFFECTTYPE.MELEE_IMP_BLUNT, Vector3.up + Arena.Current().NormalizedPositionToWorldPosition(new Vector2(Random.value, Random.value)), Quaternion.identity);
		}

	}
}

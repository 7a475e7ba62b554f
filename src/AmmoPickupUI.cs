/*
 * A pooled pop-up that shows what a pickup gave. Indicate shows the icon for the type, writes the
 * amount into the visible texts and plays the Grab animation. Three seconds later it hides the
 * icons and hands the object back to ObjectPoolManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AmmoPickupUI : MonoBehaviour {
	public enum IndicatorType {
		HEALTH,
		GRENADE,
		SMG,
		SHOTGUN,
		RIFLE,
	}

	// Indicators
	[SerializeField] private GameObject health;
	[SerializeField] private GameObject grenade;
	[SerializeField] private GameObject smg;
	[SerializeField] private GameObject shotgun;
	[SerializeField] private GameObject rifle;

	public void Indicate(IndicatorType type, int amount) {
		// Every icon is hidden first, so a recycled instance shows only the new type; a value
		// outside the enum leaves all of them hidden.
		health.SetActive(false);
		grenade.SetActive(false);
		smg.SetActive(false);
		shotgun.SetActive(false);
		rifle.SetActive(false);

		switch (type) {
			case IndicatorType.HEALTH: {
				health.SetActive(true);
				break;
			}
			case IndicatorType.GRENADE: {
				grenade.SetActive(true);
				break;
			}
			case IndicatorType.SMG: {
				smg.SetActive(true);
				break;
			}
			case IndicatorType.SHOTGUN: {
				shotgun.SetActive(true);
				break;
			}
			case IndicatorType.RIFLE: {
				rifle.SetActive(true);
				break;
			}
		}
		// Inactive children are skipped, so only texts under the shown icon or under always-active
		// parts get the amount; for example, 5 is written as "+5".
		Text[] childTexts = GetComponentsInChildren<Text>(false);
		foreach(Text text in childTexts) {
			text.text = string.Format("+{0}", amount);
		}

		GetComponentInChildren<Animator>().SetTrigger("Grab");

		StartCoroutine(WaitThenRecycle(3.0f));
	}

	private IEnumerator WaitThenRecycle(float waitTime) {
		yield return Util.WaitForSeconds(waitTime, 0.1f);
		health.SetActive(false);
		grenade.SetActive(false);
		smg.SetActive(false);
		shotgun.SetActive(false);
		rifle.SetActive(false);

		ObjectPoolManager.DestroyPooled(this.gameObject);
	}
}

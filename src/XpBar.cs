/*
 * Forwards a level text refresh to the UIManager singleton.
 */
using UnityEngine;

public class XpBar : MonoBehaviour {

	public void ChangeLevelText()
	{
		UIManager.Instance().ChangeLevelText ();

	}
}

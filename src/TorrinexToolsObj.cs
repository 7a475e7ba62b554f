using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TorrinexToolsObj : MonoBehaviour
{
	public TorrinexToolsObj.UnlocalizedTextEntry[] unlocalizedTexts;

	/// <summary>
	/// Replaces the whole array. Entries keep empty text when the object has neither a UI Text nor
	/// a TMP_Text, and UI Text wins when both exist.
	/// </summary>
	public void SetUnlocalizedTexts(List<GameObject> texts)
	{
		List<TorrinexToolsObj.UnlocalizedTextEntry> list = new List<TorrinexToolsObj.UnlocalizedTextEntry>();
		foreach (GameObject gameObject in texts)
		{
			TorrinexToolsObj.UnlocalizedTextEntry unlocalizedTextEntry = new TorrinexToolsObj.UnlocalizedTextEntry(gameObject);
			Text component = gameObject.GetComponent<Text>();
			TMP_Text component2 = gameObject.GetComponent<TMP_Text>();
			if (component != null)
			{
				unlocalizedTextEntry.textValue = component.text;
			}
			else if (component2 != null)
			{
				unlocalizedTextEntry.textValue = component2.text;
			}
			list.Add(unlocalizedTextEntry);
		}
		this.unlocalizedTexts = list.ToArray();
	}

	[Serializable]
	public class UnlocalizedTextEntry
	{
		public GameObject gameObject;

		public string textValue;

		public UnlocalizedTextEntry(GameObject go)
		{
			this.gameObject = go;
			this.textValue = string.Empty;
		}
	}
}

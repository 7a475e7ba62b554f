/*
 * Builds a serializable snapshot of text from a list of GameObjects, pairing each object with the
 * string in its UI Text or, failing that, its TMP_Text. An object with neither keeps an empty
 * string. The new array replaces any earlier one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TorrinexToolsObj : MonoBehaviour
{
	public TorrinexToolsObj.UnlocalizedTextEntry[] unlocalizedTexts;

	public void SetUnlocalizedTexts(List<GameObject> texts)
	{
		List<TorrinexToolsObj.UnlocalizedTextEntry> entries = new List<TorrinexToolsObj.UnlocalizedTextEntry>();
		foreach (GameObject textObject in texts)
		{
			TorrinexToolsObj.UnlocalizedTextEntry unlocalizedTextEntry = new TorrinexToolsObj.UnlocalizedTextEntry(textObject);
			Text uiText = textObject.GetComponent<Text>();
			TMP_Text tmpText = textObject.GetComponent<TMP_Text>();
			// Text is checked first, so an object that carries both components records the Text
			// string.
			if (uiText != null)
			{
				unlocalizedTextEntry.textValue = uiText.text;
			}
			else if (tmpText != null)
			{
				unlocalizedTextEntry.textValue = tmpText.text;
			}
			entries.Add(unlocalizedTextEntry);
		}
		this.unlocalizedTexts = entries.ToArray();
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

/*
 * Shows one scoreboard row. MakeCopy treats this object as a template: it clones it under the same
 * parent with matching position and scale, binds the copy to an entry's player and aiPhotonViewId,
 * and fills its texts. RefreshVisuals finds the row's data by matching both keys against
 * MatchManager's scores list.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchInfoEntry : MonoBehaviour
{
	[SerializeField]
	private Transform visualTransform;

	[SerializeField]
	private Text nameText;

	[SerializeField]
	private Text killsText;

	[SerializeField]
	private Text deathsText;

	[SerializeField]
	private Text aiText;

	[SerializeField]
	private Text pingText;

	public PhotonPlayer player;

	public int aiPhotonViewId;

	public MatchInfoEntry MakeCopy(ScoreboardEntry se)
	{
		MatchInfoEntry copy = Instantiate(gameObject).GetComponent<MatchInfoEntry>();
		copy.transform.SetParent(transform.parent);
		copy.transform.localPosition = transform.localPosition;
		copy.transform.localScale = transform.localScale;
		copy.gameObject.SetActive(true);
		copy.player = se.player;
		copy.aiPhotonViewId = se.aiPhotonViewId;
		copy.RefreshVisuals();
		return copy;
	}

	/// <summary>
	/// Shows this row's scoreboard entry; the AI label shows on bots' rows.
	/// </summary>
	public void RefreshVisuals()
	{
		// If no entry matches both player and aiPhotonViewId, the texts keep their previous
		// values.
		foreach (ScoreboardEntry se in MatchManager.Instance().ScoresList())
		{
			if (se.player == player && se.aiPhotonViewId == aiPhotonViewId)
			{
				nameText.text = se.name;
				killsText.text = se.kills.ToString();
				deathsText.text = se.deaths.ToString();
				pingText.text = se.ping.ToString();
				aiText.gameObject.SetActive(se.aiPhotonViewId >= 0);
				return;
			}
		}
	}

	/// <summary>
	/// Sets the layer on obj and on every descendant, skipping null children.
	/// </summary>
	private void SetLayerRecursively(GameObject obj, int newLayer)
	{
		if (null == obj)
		{
			return;
		}
		obj.layer = newLayer;
		foreach (Transform child in obj.transform)
		{
			if (!(null == child))
			{
				SetLayerRecursively(child.gameObject, newLayer);
			}
		}
	}
}

/*
 * Waits one second after Start, then each frame eases the CanvasGroup's alpha toward 1 by a
 * deltaTime×6 fraction of the gap.
 */
using UnityEngine;

public class MarkerGroup : MonoBehaviour
{
	private CanvasGroup canvasGroup;

	private float startTime;

	private void Start()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		startTime = Time.time;
	}

	private void Update()
	{
		if (Time.time < startTime + 1)
		{
			return;
		}
		if (canvasGroup.alpha != 1f)
		{
			canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 1f, Time.deltaTime * 6);
		}
	}
}

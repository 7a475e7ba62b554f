/*
 * Fills a horizontal scroll list with one entry per head when the panel is enabled, spreading the
 * work over frames with a loading bar, then scrolls to the selected head. Population runs as a Job
 * that Depopulate kills, and disabling the panel clears the entries so the next enable rebuilds
 * them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CharacterPanel : MonoBehaviour {
	[SerializeField] private Transform entryParent;
	[SerializeField] private CharacterPanelEntry entryProto;
	[SerializeField] private Button dismissButton;
	[SerializeField] private ScrollRect scrollRect;
	[SerializeField] private Image loadingBar;
	[SerializeField] private GameObject loadingCover;

	private bool populated = false;
	private int totalIndices = 0;
	private Job populateJob;

	void Awake() {
		entryProto.gameObject.SetActive (false);
	}

	void OnEnable() {
		if (!populated) {
			if (populateJob != null) {
				populateJob.Kill ();
			}
			// An unfinished earlier job is killed first so two populations do not run at once.
			populateJob = new Job (Populate (), true);
		}
	}

	void OnDisable() {
		Depopulate ();
	}

	IEnumerator Populate() {
		// show visuals
		loadingCover.SetActive (true);
		loadingBar.fillAmount = 0f;
		dismissButton.enabled = false;

		var allEntries = PrefabFactory.Instance.headEntries;

		int selectedIndex = 0;

		totalIndices = allEntries.Length;

		for (int i = 0; i < allEntries.Length; i++) {
			var entry = Instantiate (entryProto, entryParent);
			entry.gameObject.SetActive (true);
			entry.Populate (allEntries [i].id, i);

			if(string.Equals(Head.SelectedHeadId(), allEntries[i].id)) {
				selectedIndex = i;
			}

			// Fill is i over the last index and reaches 1 on the final entry; e.g. with 5 entries,
			// i=2 gives 0.5.
			loadingBar.fillAmount = (float)i / (allEntries.Length - 1);

			// Yielding on even indices spreads the build to about two entries per frame.
			if (i % 2 == 0) {
				yield return null;
			}
		}

		yield return null;

		ScrollToIndex (selectedIndex);

		yield return null;

		// hide visuals
		loadingCover.SetActive (false);
		dismissButton.enabled = true;

		populated = true;
	}

	public void ScrollToIndex(int index) {
		// The first two and last two indices pin the list to an end. Other indices map linearly
		// from 2..totalIndices-3 onto 0..1; e.g. 10 entries and index 5 give
		// InverseLerp(2,7,5)=0.6.
		if (index <= 1) {
			scrollRect.horizontalNormalizedPosition = 0f;
		} else if (index >= totalIndices - 2) {
			scrollRect.horizontalNormalizedPosition = 1f;
		} else {
			// range between the first and last entry that can still be centered (1 on either side)
			scrollRect.horizontalNormalizedPosition = Mathf.Lerp (0f, 1f,
				Mathf.InverseLerp (2, totalIndices - 3,
					index));
		}
		// Zeroing velocity keeps leftover scroll momentum from carrying the list past the target.
		scrollRect.velocity = Vector2.zero;
	}

	/// <summary>
	/// Also stops a population still running, so a half-built list is cleared when the panel is
	/// disabled.
	/// </summary>
	public void Depopulate() {
		if (populated || populateJob != null) {
			if (populateJob != null) {
				populateJob.Kill ();
			}
			populateJob = null;

			// Every child except the prototype is destroyed; the prototype stays for the next
			// build.
			foreach (Transform t in entryParent) {
				if (t != entryProto.transform && t != entryParent) {
					Destroy (t.gameObject);
				}
			}
		    
			populated = false;
		}
	}

	public float HorizontalNormalizedPosition() {
		return scrollRect.horizontalNormalizedPosition;
	}
}

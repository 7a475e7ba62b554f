using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CharacterPanelEntry : MonoBehaviour {
	[SerializeField] private Transform bodyModelParent;
	[SerializeField] private GameObject lockObject;
	[SerializeField] private Text lockText;
	[SerializeField] private CharacterPanel characterPanel;
	[SerializeField] private GameObject selectedImage;
	[SerializeField] private RectTransform scrollRect;
	[SerializeField] private GameObject contents;
	[SerializeField] private Image mainImage;

	private string id = string.Empty;
	private bool locked;
	private int index;

	public void Populate(string headId, int index) {
		this.index = index;

		// create an instance of the requested head
		var headObj = Head.Create (headId);
		// An entry whose head or body cannot be built destroys itself, so the list skips it while
		// the other indices stay unchanged.
		if (headObj == null) {
			Destroy (gameObject);
			return;
		}

		// create a random body on which to place it
		var bodyObj = headObj.CreateBody ();
		if (bodyObj == null) {
			Destroy (headObj.gameObject);
			Destroy (gameObject);
			return;
		}
		bodyObj.RigHead (headObj);

		// Place the model under the entry
		bodyObj.transform.SetParent (bodyModelParent);
		bodyObj.transform.localPosition = Vector3.zero;
		bodyObj.transform.localRotation = Quaternion.Euler (0f, -15f, 0f);
		bodyObj.transform.localScale = Vector3.one;

		// Turn off shadows (IE 3d camera peeking behind the MenuTable)
		var renderers = GetComponentsInChildren<MeshRenderer> ();
		foreach (var r in renderers) {
			r.receiveShadows = false;
			r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		}

		// Make the model the UI layer so it renders in the front camera
		Util.SetLayerRecursively (bodyObj.gameObject, LayerMask.NameToLayer ("UI"));

		// Force no animations to ensure consistent view
		var anims = bodyObj.GetComponentsInChildren<Animator> ();
		foreach (var a in anims) {
			a.enabled = false;
		}

		// Setup lock status
		if (headObj.IsUnlocked ()) {
			lockObject.SetActive (false);
			locked = false;
		} else {
			lockObject.SetActive (true);
			locked = true;
		}

		// Set id
		id = headId;

		// Update selection status
		if (string.Equals(Head.SelectedHeadId(), headId)) {
			Select ();
			// The shooting head is shown again a frame later, after the newly built rig exists.
			StartCoroutine (switchHead (true));
		} else {
			Deselect ();
		}
	}

	public void OnButtonPressed() {
		// Locked entries and entries that were never populated show an unlock hint instead of
		// saving a choice.
		if (!locked && !string.IsNullOrEmpty(id)) {
			// This preference key is the saved head choice.
			PlayerPrefs.SetString ("selectedHead", id);

			SoldierStand.Instance ().Repopulate ();

			SoundManager.PlaySound2D (GameSound.Menu_Switch, 1f);

			// transition back to home
			characterPanel.gameObject.SetActive (false);
			CurrencyUI.Instance ().transform.GetChild (0).gameObject.SetActive (true);

			// check tutorial
			MenuCharacter.Instance ().CheckDoTutorial ();

			// change all instances of head panels
			var headPanels = characterPanel.GetComponentsInChildren (typeof(CharacterPanelEntry), true);
			foreach (CharacterPanelEntry g in headPanels) {
				g.Deselect ();
			}
			Select ();
		} else {
			SoundManager.PlaySound2D (GameSound.Menu_Error, 1f);
			InfoAnimController.Instance ().ShowInfo ("Open Costume Boxes to unlock");
		}
	}

	public void Select() {
		selectedImage.SetActive (true);
		SwitchHead (true);
		// Selecting also scrolls the panel so this entry comes into view.
		characterPanel.ScrollToIndex (index);
	}

	public void Deselect() {
		selectedImage.SetActive (false);
		SwitchHead (false);
	}

	private void SwitchHead(bool shooting) {
		var avatarHead = GetComponentInChildren<Head> ();
		if (avatarHead != null) {
			if (shooting) {
				avatarHead.ShowShootingHead ();
			} else {
				avatarHead.ShowNormalHead ();
			}
		}
	}

	private IEnumerator switchHead(bool shooting) {
		yield return null;
		var avatarHead = GetComponentInChildren<Head> ();
		if (avatarHead != null) {
			if (shooting) {
				avatarHead.ShowShootingHead ();
			} else {
				avatarHead.ShowNormalHead ();
			}
		}
	}
}

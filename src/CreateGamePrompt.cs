/*
 * Drives the create-game prompt. It holds a game name and a public flag, shows the name in the
 * prompt text, and passes both to the network manager when Launch is called. Enabling the prompt
 * resets it to a random name, public, and the first kills option. SetGameName stores a filtered,
 * numbered name, or a fresh random one when given an empty string.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateGamePrompt : MonoBehaviour {
	[SerializeField] private Text promptText;
	[SerializeField] private Toggle publicPrivateToggle;
	[SerializeField] private GameObject privateGameMessage;

	[SerializeField] private Dropdown capacityDropDown;
	[SerializeField] private Dropdown killsDropDown;

	private string gameName;
	private bool isPublic;

	private int[] levelCapacities;

	private static char[]	nameChars = {
		'A','B','C','D','E','F','G','H','J','K','L','M','N','P','Q','R','S','T','U','V','W','X','Y','Z',
		'2', '3', '4', '5', '6', '7', '8', '9'
	};

	public void SetGameName(string name) {
		if(name == string.Empty || name == "") {
			SetRandomName();
		}
		else {
			// replace bad words quickly
			name = Crosstales.BadWord.MultiManager.ReplaceAll(name, Crosstales.BadWord.ManagerMask.BadWord, new string[]{"english", "_global", "iana"});
			name = Crosstales.BadWord.MultiManager.ReplaceAll(name, Crosstales.BadWord.ManagerMask.BadWord, new string[]{"english", "_global", "iana"});
			name = Crosstales.BadWord.MultiManager.ReplaceAll(name, Crosstales.BadWord.ManagerMask.BadWord, new string[]{"english", "_global", "iana"});
			// Spaces become underscores and a suffix from 100 to 999 is appended, so "my game" can
			// become "my_game457" before URL escaping.
			gameName = name.Replace(" ", "_") + Random.Range(100, 1000);
			gameName = WWW.EscapeURL(gameName);
		}
		SetText();
	}


	/// <summary>
	/// Set the game as public or private
	/// </summary>
	/// <param name="isPublic">If set to <c>true</c> is public.</param>
	public void SetPublicPrivate(bool isPublic) {
		this.isPublic = isPublic;
		privateGameMessage.SetActive(!isPublic);
	}


	/// <summary>
	/// Raises the enable event.
	/// </summary>
	private void OnEnable() {
		SetRandomName();
		publicPrivateToggle.isOn = true;
		SetPublicPrivate(true);
		killsDropDown.value = 0;
	}

	private void SetRandomName() {
		gameName = RandomName();
		SetText();
	}


	/// <summary>
	/// Generate a random ID for a game
	/// </summary>
	public static string RandomName() {
		string name = string.Empty;
		// Builds two groups of three symbols joined by a dash, such as "K7R-2ZP". Each symbol is
		// one of 32, so each group has 32768 combinations.
		for(int i=0; i<3; i++) {
			name += nameChars[Random.Range(0, nameChars.Length)];
		}
		name += "-";
		for(int i=0; i<3; i++) {
			name += nameChars[Random.Range(0, nameChars.Length)];
		}
		return name;
	}

	private void SetText() {
		promptText.text = "Launch game \"<color=#35FAD8FF>" + gameName  + "</color>\"?";
	}


	public void Launch() {
		NetworkManagerTorrinex.Instance().CreateGame(gameName, isPublic);
	}
}

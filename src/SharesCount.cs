using UnityEngine;
using UnityEngine.UI;

public class SharesCount : MonoBehaviour {

    Text _text;
    Text text {
        get {
            if (_text == null) {
                _text = GetComponent<Text>();
            }
            return _text;
        }
    }

    /// <summary>
    /// Refreshes whenever shown, so the count matches preferences saved while hidden.
    /// </summary>
    void OnEnable() {
        UpdateText();
    }

    public void UpdateText() {
        // Shows the stored share count against the shares that unlock the prize; a missing value reads as
        // zero.
        text.text = $"{Localizer.String ("gr_391")} {PlayerPrefs.GetInt("numShares", 0)}/{ShareSnapshot.SHARES_TO_UNLOCK}";
    }
}

/*
 * Shows or hides the scores list, disables the input manager while the list is open, and plays a
 * forward or back sound.
 */
using UnityEngine;

public class ScoresButton : MonoBehaviour {

    [SerializeField]
    GameObject scoresList, inputManager;

    public void OnPressed() {
        scoresList.SetActive(!scoresList.activeSelf);
        inputManager.SetActive(!scoresList.activeSelf);
        if (scoresList.activeSelf) {
            SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
        } else {
            SoundManager.PlaySound2D(GameSound.Menu_Back, 1f);
        }
    }

}

/*
 * On each enable, sets this object's Text to one localized string for Classic or AR matches and
 * another for other game types.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class QuitGamePrompt : MonoBehaviour 
{
  private void OnEnable()
  {
    if (MatchManager.Instance().gameType == GameType.Classic || MatchManager.Instance().gameType == GameType.AR) {
      GetComponent<Text>().text = Localizer.String("gr_173");
    } else {
      GetComponent<Text>().text = Localizer.String("gr_314");
    }
  }
}

/*
 * Counts launches in PlayerPrefs at start and shows the prompt on a fixed launch schedule until
 * the player accepts. Accepting hides the prompt, records the choice, saves, opens the stored link
 * and logs an analytics event.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Displays a rate us prompt under certain conditions, and redirects the player to the app
/// store on acceptance.
/// </summary>
public class RateUsPrompt : MonoBehaviour
{
  [SerializeField]
  private string appStoreLinkAnd;
  
  [SerializeField]
  private string appStoreLinkIos;

  [SerializeField]
  private string appStoreLinkAmazon;

  [SerializeField]
  private GameObject prompt;

  private string link;

  private int gameLaunchesRateUs = 1;

  private void Start()
  {
    if (PlayerPrefs.HasKey("gameLaunchesRateUs")) {
      gameLaunchesRateUs += PlayerPrefs.GetInt("gameLaunchesRateUs");
    }
    PlayerPrefs.SetInt("gameLaunchesRateUs", gameLaunchesRateUs);

    link = appStoreLinkAnd;

    // Launch counts 3, 8, 13 and so on satisfy (count + 2) % 5 == 0. PressedNo does not set
    // DidRateUs, so the prompt returns on the next matching launch.
    if (gameLaunchesRateUs > 2 && (gameLaunchesRateUs + 2) % 5 == 0 && !PlayerPrefs.HasKey("DidRateUs")) {
      prompt.SetActive(true);
    }
  }

  public void PressedYes()
  {
    prompt.SetActive(false);
    PlayerPrefs.SetInt("DidRateUs", 1);
    GameController.Save();
    Application.OpenURL(link);
    AnalyticsManager.CustomEvent("RateUsResponse_Yes");
  }

  public void PressedNo()
  {
    prompt.SetActive(false);
  }
}

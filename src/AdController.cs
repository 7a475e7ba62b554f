using UnityEngine;

/// <summary>
/// The game's wrapper over the ad service. The service can't be had, so no rewarded video is ever
/// available and no pop-up ad is shown, unless a test makes a video available.
/// </summary>
public class AdController : MonoBehaviour
{
    // 1 once no-ads is bought, else 0.
    public static int noAds;
    // Set when a rewarded video has been offered.
    public static bool vidOffered;

    // Set by tests only: a rewarded video is ready to play.
    [System.NonSerialized]
    public bool testVideoAvailable;

    private static AdController instance;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        instance = this;
        noAds = PlayerPrefs.GetInt("noAds", 0);
    }

    public static AdController Instance()
    {
        return instance;
    }

    public bool IsRewardedVideoAvailable()
    {
        return testVideoAvailable;
    }

    /// <summary>
    /// Pop-up ads run while the server allows them and no-ads was not bought.
    /// </summary>
    public bool UsingInterstitials()
    {
        return noAds == 0 && ServerSideSettings.CurrentSettings().UsePopupAds();
    }

    public void NoAdsPurchased()
    {
        noAds = 1;
        PlayerPrefs.SetInt("noAds", noAds);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The rewarded-video buttons' handler: plays a video when one is available; once it has been
    /// watched, the reward goes to the open menu through MenuMatchOverMP.adsuccess10.
    /// </summary>
    public void ShowRewardedVideo()
    {
        if (!IsRewardedVideoAvailable())
        {
            return;
        }
        testVideoAvailable = false;
        MenuMatchOverMP.Instance().adsuccess10();
    }
}

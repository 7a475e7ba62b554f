// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// The game's wrapper over the ad service.
/// </summary>
public class AdController : MonoBehaviour
{
    // 1 once no-ads is bought, else 0.
    public static int noAds;
    // Set when a rewarded video has been offered.
    public static bool vidOffered;

    public static AdController Instance() { throw new System.NotImplementedException("SKELETON"); }

    public bool IsRewardedVideoAvailable() { throw new System.NotImplementedException("SKELETON"); }

    public bool UsingInterstitials() { throw new System.NotImplementedException("SKELETON"); }

    public void NoAdsPurchased() { throw new System.NotImplementedException("SKELETON"); }
}

/*
 * Keeps three countdown deadlines for the prize, rewarded videos and special offer, each an
 * absolute time taken from UnbiasedTime.Instance.Now(). Each deadline is saved in PlayerPrefs as
 * the string form of DateTime.ToBinary. Awake loads all three and sets the static instance, so
 * Instance() returns null until Awake has run. A setter pushes its deadline forward by a number of
 * minutes and saves it right away. The query methods subtract the current time from a deadline.
 */
using UnityEngine;
using System;

public class TorrinexTimer : MonoBehaviour
{
    DateTime prizeTime, rewardedVidsTime, specialOfferTime;
    static TorrinexTimer torrinexTimer;

    void Awake()
    {
        // A missing key falls back to the current time, so that timer counts as already expired at
        // startup.
        prizeTime = ReadTimestamp("prizeTime", UnbiasedTime.Instance.Now());
        rewardedVidsTime = ReadTimestamp("rewardedVidsTime", UnbiasedTime.Instance.Now());
        specialOfferTime = ReadTimestamp("specialOfferTime", UnbiasedTime.Instance.Now());

        torrinexTimer = this;
    }

    public static TorrinexTimer Instance()
    {
        return torrinexTimer;
    }

    public void SetNewPrizeTime(float mins)
    {
        prizeTime = UnbiasedTime.Instance.Now().AddMinutes(mins);
        WriteTimestamp("prizeTime", prizeTime);
    }

    public bool PrizeAvailable()
    {
        if ((prizeTime - UnbiasedTime.Instance.Now()).TotalSeconds <= 0)
        {
            return true;
        }
        return false;
    }

    public float GetTimeLeft()
    {
        return (float)(prizeTime - UnbiasedTime.Instance.Now()).TotalSeconds;
    }

    /// <summary>
    /// Hours is only the hours part of the span, so days are left out. For example, 1 h 5 m 9 s
    /// formats as "1:05:09".
    /// </summary>
    public string GetTimerString()
    {
        TimeSpan t = prizeTime - UnbiasedTime.Instance.Now();

        return t.Hours + ":" + string.Format("{0:D2}", t.Minutes) + ":" + string.Format("{0:D2}", t.Seconds);
    }

    public void SetNewRewardedAdsTime(float mins)
    {
        rewardedVidsTime = UnbiasedTime.Instance.Now().AddMinutes(mins);
        WriteTimestamp("rewardedVidsTime", rewardedVidsTime);
    }

    public bool RewardedAdsAvailable()
    {
        if ((rewardedVidsTime - UnbiasedTime.Instance.Now()).TotalSeconds <= 0)
        {
            return true;
        }
        return false;
    }

    public string GetRATimerString()
    {
        TimeSpan t = rewardedVidsTime - UnbiasedTime.Instance.Now();

        return t.Hours + ":" + string.Format("{0:D2}", t.Minutes) + ":" + string.Format("{0:D2}", t.Seconds);
    }

    DateTime ReadTimestamp(string key, DateTime defaultValue)
    {
        // A key that was never written reads as "0" and takes the default. A non-numeric string
        // makes Convert.ToInt64 throw.
        long temp = Convert.ToInt64(PlayerPrefs.GetString(key, "0"));
        if (temp == 0)
        {
            return defaultValue;
        }

        return DateTime.FromBinary(temp);
    }

    void WriteTimestamp(string key, DateTime time)
    {
        PlayerPrefs.SetString(key, time.ToBinary().ToString());
    }

    public void SetNewSOTime(float mins)
    {
        specialOfferTime = UnbiasedTime.Instance.Now().AddMinutes(mins);
        WriteTimestamp("specialOfferTime", specialOfferTime);
    }

    /// <summary>
    /// Unlike the other two checks, this one returns true while the deadline is still ahead and
    /// false once it has passed.
    /// </summary>
    public bool SpecialOfferAvailable()
    {
        if ((specialOfferTime - UnbiasedTime.Instance.Now()).TotalSeconds <= 0)
        {
            return false;
        }
        return true;
    }

    public float GetSOTimeLeft()
    {
        return (float)(specialOfferTime - UnbiasedTime.Instance.Now()).TotalSeconds;
    }

    public string GetSOTimerString()
    {
        TimeSpan t = specialOfferTime - UnbiasedTime.Instance.Now();

        return t.Hours + ":" + string.Format("{0:D2}", t.Minutes) + ":" + string.Format("{0:D2}", t.Seconds);
    }
}

// SKELETON: members only; behaviour still to be written
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-match HUD: player list, countdown, kill feed, ping warning and ammo flashes.
/// </summary>
public class UIManager : Photon.MonoBehaviour
{
    public static UIManager Instance() { throw new System.NotImplementedException("SKELETON"); }

    public void HideGameplayUI() { throw new System.NotImplementedException("SKELETON"); }

    public void ShowGameplayUI() { throw new System.NotImplementedException("SKELETON"); }

    public void RefreshPlayerList(List<ScoreboardEntry> entries) { throw new System.NotImplementedException("SKELETON"); }

    public void UpdateCountdownTimer(float timeLeft, float totalTime) { throw new System.NotImplementedException("SKELETON"); }

    public void ShowHidePingWarning(int ping) { throw new System.NotImplementedException("SKELETON"); }

    public void ChangeLevelText() { throw new System.NotImplementedException("SKELETON"); }

    public void DidDryFire(Weapon.Type type) { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected void ReportKill(string killerName, string killeeName) { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected void ReportBoundsDeath(string playerName) { throw new System.NotImplementedException("SKELETON"); }
}

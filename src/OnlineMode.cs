using UnityEngine;


/// <summary>
/// Sets the network mode to be a players online gameplay
/// </summary>
public class OnlineMode : MonoBehaviour
{
    /// <summary>
    /// Showing this object switches the network manager back to online play.
    /// </summary>
    void OnEnable()
    {
        NetworkManagerTorrinex.Instance().ExitOfflineMode();
    }
}

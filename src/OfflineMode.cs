using UnityEngine;


/// <summary>
/// Puts as the connection mode to go to offline. Make sure each menu you can't generally get to WITHOUT having a network connection figures out this SetActive callback
/// </summary>
public class OfflineMode : MonoBehaviour
{
    /// <summary>
    /// Showing this object switches the network manager to offline play.
    /// </summary>
    void OnEnable()
    {
        NetworkManagerTorrinex.Instance().EnterOfflineMode();
    }
}

using System.Collections;
using UnityEngine;

/// <summary>
/// Leaves AR mode: the room and the AR scene go, and the start menu opens.
/// </summary>
public class ArModeController : Singleton<ArModeController>
{
    /// <summary>
    /// Unloading the scene ends AR mode and the session (ArMatchManager); START opens a frame later.
    /// </summary>
    public void QuitArMode()
    {
        Util.LogFormat("Quit AR mode");

        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }

        MatchManager matchManager = MatchManager.Instance();
        if (matchManager != null)
        {
            matchManager.CleanUp();
        }

        Application.LoadLevel("Empty");
        MenusManager.Instance().StartCoroutine(WaitThenOpenStart());
    }

    private static IEnumerator WaitThenOpenStart()
    {
        // Waits one frame so the menu opens after the level load.
        yield return null;
        MenusManager.Instance().OpenMenu(MenuType.START);
    }
}

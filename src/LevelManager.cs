/*
 * Starts an asynchronous scene load for a level and returns its AsyncOperation, and picks which
 * map a host uses, cycling MAP1, MAP2, MAP3 after a random first choice.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class LevelManager {
    /// <summary>
    /// COUNT sends the first HostLevel call to the default case, which makes an equal-weight random
    /// pick.
    /// </summary>
    private static Level hostLevel = Level.COUNT;

    public static AsyncOperation LoadLevel(Level level) {
		// Every level except AR and the tutorial is forced to MAP1, so the other map cases never run.
		if (level != Level.AR && level != Level.TUTORIAL) {
			level = Level.MAP1;
		}

        switch (level) {
            case Level.MAP1:
                return SceneManager.LoadSceneAsync("DinoMap1");
            case Level.MAP2:
                return SceneManager.LoadSceneAsync("battleMap2");
            case Level.MAP3:
                return SceneManager.LoadSceneAsync("battleMap3");
            case Level.MAP4:
                return SceneManager.LoadSceneAsync("battleMap4");
			case Level.AR:
				return SceneManager.LoadSceneAsync("ar");
            case Level.TUTORIAL:
                return SceneManager.LoadSceneAsync("Tutorial");
        }

        // Reached only for levels without a scene case; it leaves the room, opens the start menu
        // and returns null.
        ConnectionOverlay.Instance().HideAll();
        PhotonNetwork.LeaveRoom(true);
        MenusManager.Instance().OpenMenu(MenuType.START);

        return null;
    }

    public static int HostLevel() {
        switch (hostLevel) {
            case Level.MAP1:
                hostLevel = Level.MAP2;
                break;
            case Level.MAP2:
                hostLevel = Level.MAP3;
                break;
            case Level.MAP3:
                hostLevel = Level.MAP1;
                break;
            default:
                hostLevel = Util.WeightedChoice(new float[] { 1f, 1f, 1f }, new Level[] { Level.MAP1, Level.MAP2, Level.MAP3 });
                break;
        }

        // Returns the enum's integer value; after MAP1 the next call yields MAP2.
        return (int)hostLevel;
    }
}

using UnityEngine;

/// <summary>
/// The in-match camera; it rides the FollowPlayer rig, so it follows the observed player.
/// </summary>
public class GameCamera : MonoBehaviour
{
    private static GameCamera instance;

    private Camera cam;

    /// <summary>
    /// The match camera, or null outside a match or once torn down.
    /// </summary>
    public static Camera Instance()
    {
        return instance != null ? instance.cam : null;
    }

    private void Awake()
    {
        instance = this;
        cam = GetComponent<Camera>();
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Stops the camera drawing and leaves the rig, before the match scene is unloaded.
    /// </summary>
    public void TearDown()
    {
        cam.enabled = false;
        transform.SetParent(null);
        if (instance == this)
        {
            instance = null;
        }
    }
}

using UnityEngine;

/// <summary>
/// The match's camera rig: it follows the observed player (else the local player) each frame.
/// Instance is null outside a match.
/// </summary>
public class FollowPlayer : MonoBehaviour
{
    private static FollowPlayer instance;

    public static FollowPlayer Instance()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private void LateUpdate()
    {
        NetworkedPlayer target = NetworkedPlayer.observerPlayer != null ? NetworkedPlayer.observerPlayer : NetworkedPlayer.myPlayer;
        if (target != null)
        {
            // Motion smoothing (the settings slider) is a lag in seconds: keeping value / (value +
            // deltaTime) of the gap each frame trails a steadily moving player by that long; 0 snaps.
            transform.position = Vector3.Lerp(target.transform.position, transform.position, MotionSmoothing.value / (MotionSmoothing.value + Time.deltaTime));
        }
    }
}

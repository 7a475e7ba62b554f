using UnityEngine;

/// <summary>
/// The match's camera rig: it moves to the observed player (else the local player) each frame.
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
            transform.position = target.transform.position;
        }
    }
}

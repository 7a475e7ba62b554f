/*
 * Shows a pointer that guides the local player back toward a play zone or safe zone once they
 * stand outside its radius. Each late update the play zone is checked first and the safe zone only
 * if the play zone did not trigger, which chooses one of three modes. The mode decides the arrow's
 * visibility and the flashing flag on its material, and these change only on a mode transition. In
 * AR mode the arrow floats above the player; otherwise it is re-projected to a fixed screen spot.
 */
using UnityEngine;
using UnityEngine.UI;

public class Arrow : MonoBehaviour
{
    public enum Mode
    {
        OFF,
        SAFE,
        PLAY
    }

    [SerializeField]
    private Text arrowMessageText;
    [SerializeField]
    private GameObject visual;
    [SerializeField]
    private Material pointerMat;

    private Vector3 targetPoint;
    private float targetRadius;

    private Mode mode = Mode.OFF;

    private Vector3 desiredScreenPoint;
    private float desiredScreenDist;

    private static Arrow _instance;

    private void Awake()
    {
        _instance = this;

        desiredScreenPoint = Camera.main.WorldToScreenPoint(transform.position);
        // The arrow is kept at 67% of its starting distance from the camera, and
        // FixScreenPositioning reuses this value along with the screen point.
        desiredScreenDist = Vector3.Distance(Camera.main.transform.position, transform.position) * 0.67f;
    }

    public static Arrow Instance()
    {
        return _instance;
    }

    // project to screen and back at desired depth for AR
    public void FixScreenPositioning()
    {
        // Outside AR mode the recorded screen point is cast back into the world, so the arrow
        // keeps its on-screen spot after the camera moves.
        if (!GameController.arMode)
            transform.position = Camera.main.ScreenPointToRay(desiredScreenPoint).GetPoint(desiredScreenDist);
    }

    // Use this for initialization
    void Start()
    {
        visual.SetActive(false);
        arrowMessageText.text = string.Empty;
        pointerMat.SetInt("_Flash", 0);
    }

    Vector3 targetVector;

    // Update is called once per frame
    Mode lastMode;
    /// <summary>
    /// Distances are measured on the player's own height, because the target y is replaced by the
    /// player's y before the vector is taken.
    /// </summary>
    void LateUpdate()
    {
        if (NetworkedPlayer.myPlayer == null)
        {
            mode = Mode.OFF;
        }
        else
        {
            bool found = false;
            if (PlayAreaWall.playZoneActive && PlayAreaWall.playZoneRadius > 0f)
            {
                targetPoint = PlayAreaWall.playZoneCenter;
                targetPoint.y = NetworkedPlayer.myPlayer.transform.position.y;
                targetRadius = PlayAreaWall.playZoneRadius;
                targetVector = (targetPoint - NetworkedPlayer.myPlayer.transform.position);

                // For example, a player at the origin with a centre at (3, y, 4) gets the vector
                // (3, 0, 4), whose magnitude 5 exceeds a radius of 4, so the mode becomes PLAY.
                if (targetVector.magnitude > targetRadius)
                {
                    mode = Mode.PLAY;
                    found = true;
                }
            }
            // The safe zone is checked only when the play zone did not already choose PLAY, so the
            // play zone takes priority.
            if(!found && PlayAreaWall.safeZoneActive && PlayAreaWall.safeZoneRadius > 0f)
            {                
                targetPoint = PlayAreaWall.safeZoneCenter;
                targetPoint.y = NetworkedPlayer.myPlayer.transform.position.y;
                targetRadius = PlayAreaWall.safeZoneRadius;
                targetVector = targetPoint - NetworkedPlayer.myPlayer.transform.position;

                if (targetVector.magnitude > targetRadius)
                {
                    mode = Mode.SAFE;
                    found = true;
                }
            }

            if(!found)
            {
                mode = Mode.OFF;
            }
        }
        
        switch (mode)
        {
            case Mode.OFF:
                if (visual.activeSelf)
                    visual.SetActive(false);
                if(lastMode != mode)
                {
                    arrowMessageText.text = string.Empty;
                    pointerMat.SetInt("_Flash", 1);
                }
                lastMode = mode;
                // Returning here skips the position and rotation updates, which would otherwise
                // use a stale targetVector.
                return;
            case Mode.PLAY:
                if (!visual.activeSelf)
                    visual.SetActive(true);
                if (lastMode != mode)
                {
                    arrowMessageText.text = string.Empty;
                    // The text and the _Flash flag are written only on entering a mode, with PLAY
                    // and OFF setting 1 and SAFE setting 0.
                    pointerMat.SetInt("_Flash", 1);
                }
                break;
            case Mode.SAFE:
                if (!visual.activeSelf)
                    visual.SetActive(true);
                if (lastMode != mode)
                {
                    arrowMessageText.text = string.Empty;
                    pointerMat.SetInt("_Flash", 0);
                }
                break;
        }
        
        if (GameController.arMode)
            transform.position = NetworkedPlayer.myPlayer.transform.position + Vector3.up * 2f + targetVector.normalized * 3f;

        transform.rotation = Quaternion.LookRotation(targetVector, Vector3.up);

        lastMode = mode;
    }
}

/*
 * Lets the owner of this networked surface place it on a detected AR plane and share that
 * placement with other players. Each frame the owner raycasts from the screen centre and snaps the
 * surface to a suitable plane, while other clients ease toward the pose received through Photon.
 * When placement is finalized, the static play zone is switched on, the virtual-to-AR matrix is
 * published to shaders, to the bases and to the static matrix field, and players are spawned on
 * every client.
 */
using UnityEngine;
using GoogleARCore;

public class ArPlaySurface : Arena
{
    /// <summary>
    /// Stays identity until placement is finalized, then holds the virtual-to-AR transform;
    /// ArShadow reads it to map renderer positions.
    /// </summary>
    public static Matrix4x4 matrix = Matrix4x4.identity;

    [HideInInspector]
    public bool finalized = false;

    [SerializeField]
    private StaticPlaySurface staticPlaySurface;
    [SerializeField]
    private Transform modifiedOrigin;
    [SerializeField]
    private Transform modifiedForward;
    [SerializeField]
    private Transform modifiedRight;

    [SerializeField]
    private GameObject groundObj;
    [SerializeField]
    public Transform layouts;

    private bool wasHidden = false;
    private bool hidden = false;
    private bool wasFinalized = false;

    private Vector3 syncedPosition;
    private Quaternion syncedRotation;

    /// <summary>
    /// Writes and reads must keep the same order (position, rotation, hidden, finalized), or the
    /// casts on the receiving side will fail.
    /// </summary>
    protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            syncedPosition = transform.position;
            syncedRotation = transform.rotation;

            stream.SendNext(syncedPosition);
            stream.SendNext(syncedRotation);
            stream.SendNext(hidden);
            stream.SendNext(finalized);
        }
        else
        {
            // The previous flags are kept so that a change can be detected; the pose is snapped
            // only on such a change, and Update eases toward it otherwise.
            wasHidden = hidden;
            wasFinalized = finalized;
            syncedPosition = (Vector3)stream.ReceiveNext();
            syncedRotation = (Quaternion)stream.ReceiveNext();
            hidden = (bool)stream.ReceiveNext();
            finalized = (bool)stream.ReceiveNext();

            if (hidden != wasHidden)
            {
                transform.position = syncedPosition;
                transform.rotation = syncedRotation;
                Hide(hidden);
            }

            // Remote clients spawn players here when finalized flips, which matches the owner's
            // call in FinalizePlacement.
            if (finalized != wasFinalized)
            {
                transform.position = syncedPosition;
                transform.rotation = syncedRotation;
                ArMatchManager.Instance.SpawnPlayers();
            }
        }
    }

    void Start()
    {
        Hide(true);
        hidden = true;
        // Random.Range with int arguments returns 0 to 3, so the layout turns by 0, 90, 180 or 270
        // degrees.
        layouts.Rotate(Vector3.up * Random.Range(0, 4) * 90f);
    }

    // Update is called once per frame
    void Update()
    {
        if (!photonView.isMine)
        {
            if (transform.position != syncedPosition)
            {
                // With t = 3 * deltaTime, at 60 fps t is about 0.05, so the surface covers roughly
                // 5% of the remaining gap each frame.
                transform.position = Vector3.Lerp(transform.position, syncedPosition, 3f * Time.deltaTime);
            }

            if (transform.rotation != syncedRotation)
            {
                transform.rotation = Quaternion.Slerp(transform.rotation, syncedRotation, 3f * Time.deltaTime);
            }
        }
        else
        {
            // only enable placement if not finalized (ha!) and player is ready to place (tap prompt is up)
            if (!finalized && ArUIController.Instance.IsWaitingForPlacement())
            {
                // ground image (future: grid image?)
                if (groundObj.activeSelf)
                {
                    groundObj.SetActive(false);
                }

                // AR plane raycast

                TrackableHit hit;
                TrackableHitFlags chosenFilter = TrackableHitFlags.Default;

                // The ray is cast from the centre of the screen, so the surface follows wherever
                // the camera points.
                bool raycastSuccessful = Frame.Raycast(Screen.width / 2, Screen.height / 2, chosenFilter, out hit);

                if (raycastSuccessful)
                {
                    // potential fix for upside down playZone
                    if (hit.Trackable is DetectedPlane)
                    {
                        var playerPosition = Camera.main.transform.position;

                        // if detecting plane bottoms out (camera normal over hit plane normal)
                        if (Vector3.Dot(playerPosition - hit.Pose.position, hit.Pose.rotation * Vector3.up) < 0)
                        {
                            hidden = true;

                            Hide(hidden);

                            // Returning early skips the finalize block for this frame; Hide has
                            // already been applied.
                            return;
                        }
                    }

                    //always point forward
                    if (Vector3.Angle(hit.Pose.rotation * Vector3.up, Vector3.up) > 15f)
                    {
                        hidden = true;
                    }
                    else
                    {
                        transform.position = hit.Pose.position;
                        // Only the camera's horizontal forward is used, so the surface stays level
                        // and faces away from the player.
                        transform.rotation = Quaternion.LookRotation(new Vector3(Camera.main.transform.forward.x, 0f, Camera.main.transform.forward.z), Vector3.up);

                        hidden = false;
                    }
                }
                else
                {
                    hidden = true;
                }

                Hide(hidden);
            }
        }

        // Turning on staticPlaySurface makes this condition false on the next frame, so the setup
        // below runs once after finalization.
        if (finalized && !staticPlaySurface.gameObject.activeSelf)
        {
            // enable ground image
            groundObj.SetActive(true);
            foreach (Renderer r in groundObj.GetComponentsInChildren<Renderer>(true))
            {
                r.enabled = true;
            }

            // enable playzone
            staticPlaySurface.gameObject.SetActive(true);

            // disable wireframes
            ArPlane.showPlanes = false;
            HideOutline(true);

            // ar sync: get matrix conversion from virtual space to ar space
            Matrix4x4 virtualToAr = staticPlaySurface.GetMatrix(modifiedOrigin, modifiedForward, modifiedRight);

            // set universal ar matrix
            Shader.SetGlobalFloat("_GlobalArToggle", 1f);
            Shader.SetGlobalMatrix("_GlobalArMatrix", virtualToAr);

            // sync bases to these points
            staticPlaySurface.MoveBases(virtualToAr);

            // expose for other scripts converting points
            matrix = virtualToAr;
        }
    }

    /// <summary>
    /// Renderer visibility is set on every client, but only the owner stores the flag, because
    /// remote clients take hidden from the stream.
    /// </summary>
    private void Hide(bool hide)
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            r.enabled = !hide;
        }

        if (photonView.isMine)
            hidden = hide;
    }

    private void HideOutline(bool hide)
    {
        foreach (LineRenderer line in GetComponentsInChildren<LineRenderer>())
        {
            line.enabled = !hide;
        }
    }

    /// <summary>
    /// Only the owner sets finalized; the flag then reaches other clients through
    /// OnPhotonSerializeView.
    /// </summary>
    public void FinalizePlacement()
    {
        // don't finalize if hidden, since raycasting may be stale from before
        if (hidden)
            return;

        Util.LogFormat("Finalize placement");

        if (photonView.isMine)
        {
            Util.LogFormat("finalize and hide");
            finalized = true;

            ArMatchManager.Instance.SpawnPlayers();
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(modifiedOrigin.position, modifiedForward.position);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(modifiedOrigin.position, modifiedRight.position);
    }
}

using System.Collections;
using UnityEngine;

/// <summary>
/// The shrinking play zone: the current zone (outside it players are hurt) and the next, safe
/// zone it shrinks to. Once the match has started, each phase the master client picks a safe zone
/// inside the play zone; it is shown for warnTime, then the play zone closes on it over
/// shrinkTime. Distances are measured flat (x and z).
/// </summary>
public class PlayAreaWall : Photon.MonoBehaviour
{
    public static bool playZoneActive;
    public static Vector3 playZoneCenter;
    public static float playZoneRadius;
    public static bool safeZoneActive;
    public static Vector3 safeZoneCenter;
    public static float safeZoneRadius;

    [SerializeField] private float startRadius = 75f;
    [SerializeField] private float firstWait = 30f;
    [SerializeField] private float warnTime = 20f;
    [SerializeField] private float shrinkTime = 20f;
    [SerializeField] private float shrinkFactor = 0.5f;
    [SerializeField] private float finalRadius = 3f;
    [SerializeField] private int phases = 5;
    // The visible wall, scaled to the play zone, and the line round the safe zone.
    [SerializeField] private Transform wall;
    [SerializeField] private SafeAreaLine safeAreaLine;

    private void Awake()
    {
        playZoneActive = true;
        playZoneCenter = transform.position;
        playZoneRadius = startRadius;
        safeZoneActive = false;
        safeZoneRadius = 0f;
        ShowZones();
    }

    private void OnDestroy()
    {
        playZoneActive = false;
        safeZoneActive = false;
    }

    private void Start()
    {
        StartCoroutine(ZoneLoop());
    }

    private IEnumerator ZoneLoop()
    {
        // The tutorial brings the zone in only at its late steps.
        TutorialManager tutorial = MatchManager.Instance() as TutorialManager;
        while (!MatchManager.InGame() || (tutorial != null && !tutorial.ShouldDoPlayZone()))
        {
            yield return null;
        }
        yield return new WaitForSeconds(firstWait);

        // The zone stops once the match's room is left.
        for (int phase = 1; phase <= phases && PhotonNetwork.inRoom; phase++)
        {
            if (PhotonNetwork.isMasterClient)
            {
                // The last phase closes to the final radius; the safe zone always fits inside.
                float radius = phase == phases ? finalRadius : Mathf.Max(finalRadius, playZoneRadius * shrinkFactor);
                Vector3 offset = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward * Random.Range(0f, playZoneRadius - radius);
                photonView.RPC("SetSafeZone", PhotonTargets.All, playZoneCenter + offset, radius);
            }
            yield return new WaitForSeconds(warnTime);
            if (!safeZoneActive)
            {
                continue;
            }

            Vector3 fromCenter = playZoneCenter;
            float fromRadius = playZoneRadius;
            for (float t = 0f; t < shrinkTime; t += Time.deltaTime)
            {
                playZoneCenter = Vector3.Lerp(fromCenter, safeZoneCenter, t / shrinkTime);
                playZoneRadius = Mathf.Lerp(fromRadius, safeZoneRadius, t / shrinkTime);
                ShowZones();
                yield return null;
            }
            playZoneCenter = safeZoneCenter;
            playZoneRadius = safeZoneRadius;
            safeZoneActive = false;
            ShowZones();
        }
    }

    [PunRPC]
    protected void SetSafeZone(Vector3 center, float radius)
    {
        safeZoneCenter = center;
        safeZoneRadius = radius;
        safeZoneActive = true;
        ShowZones();
    }

    private void ShowZones()
    {
        wall.position = playZoneCenter;
        wall.localScale = new Vector3(playZoneRadius, wall.localScale.y, playZoneRadius);
        safeAreaLine.transform.position = safeZoneCenter;
        safeAreaLine.SetRadius(safeZoneActive ? safeZoneRadius : 0f);
    }

    /// <summary>
    /// Inside the safe zone (when asked and one is shown) or else the play zone; everywhere is
    /// inside when no zone is active.
    /// </summary>
    public static bool IsInArea(Vector3 position, bool safeZoneOnly = false)
    {
        Vector3 center;
        float radius;
        if (!Zone(safeZoneOnly, out center, out radius))
        {
            return true;
        }
        return Flat(position - center).magnitude <= radius;
    }

    /// <summary>
    /// The position itself when inside, else the nearest point on the zone's edge (same height).
    /// </summary>
    public static Vector3 ClosestInside(Vector3 position, bool safeZoneOnly)
    {
        Vector3 center;
        float radius;
        Vector3 offset;
        if (!Zone(safeZoneOnly, out center, out radius) || (offset = Flat(position - center)).magnitude <= radius)
        {
            return position;
        }
        Vector3 inside = center + offset.normalized * radius;
        inside.y = position.y;
        return inside;
    }

    /// <summary>
    /// False when a point must not be drawn in AR mode (off the visible table, outside the play
    /// zone); always true outside AR mode.
    /// </summary>
    public static bool ArCullTest(Vector3 position)
    {
        return !ArMatchManager.inArMode || IsInArea(position);
    }

    private static bool Zone(bool safeZoneOnly, out Vector3 center, out float radius)
    {
        if (safeZoneOnly && safeZoneActive)
        {
            center = safeZoneCenter;
            radius = safeZoneRadius;
            return true;
        }
        center = playZoneCenter;
        radius = playZoneRadius;
        return playZoneActive;
    }

    private static Vector3 Flat(Vector3 v)
    {
        return new Vector3(v.x, 0f, v.z);
    }
}

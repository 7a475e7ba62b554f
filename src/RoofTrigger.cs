/*
 * Hides a set of roof panels while the observer player is inside this trigger and shows them when
 * that player leaves. A contact counter tracks how many of that player's colliders are inside.
 * RegisterRoofPanels fills the panel list from colliders on the Roof layer that overlap this
 * object's child boxes.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoofTrigger : MonoBehaviour
{
    [SerializeField] private GameObject[] roofPanels;

    /// <summary>
    /// Number of observer-player colliders currently inside. The panels hide when it becomes 1 and
    /// show again when it falls to 0 or below, where it is clamped.
    /// </summary>
    private int contacts = 0;

    private NetworkedPlayer contactPlayer;

    void Start()
    {
        // Destroying the object at start removes this trigger and its children from the scene.
        Destroy(gameObject);

    }

    public void OnTriggerEnter(Collider other)
    {
        if (ColliderDictionaryManager.Instance.TryGet(other, out contactPlayer) && contactPlayer != null)
        {
            if (contactPlayer == NetworkedPlayer.observerPlayer)
            {
                contacts = contacts + 1;
            }
        }

        if (contacts == 1)
        {
            Hide();
        }

    }

    public void OnTriggerExit(Collider other)
    {
        if (ColliderDictionaryManager.Instance.TryGet(other, out contactPlayer) && contactPlayer != null)
        {
            if (contactPlayer == NetworkedPlayer.observerPlayer)
            {
                contacts = contacts - 1;
            }
        }

        if (contacts <= 0)
        {
            contacts = 0;
            Show();
        }
    }

    void Show()
    {
        for (int i = 0; i < roofPanels.Length; i++)
        {
            roofPanels[i].gameObject.SetActive(true);
        }
    }

    void Hide()
    {
        for (int i = 0; i < roofPanels.Length; i++)
        {
            roofPanels[i].gameObject.SetActive(false);
        }
    }

    public void RegisterRoofPanels()
    {
        Util.LogFormat("Registering roof panels");
        List<GameObject> gos = new List<GameObject>();
        BoxCollider[] boxes = GetComponentsInChildren<BoxCollider>();
        foreach (var box in boxes)
        {
            // Each child box is queried in world space with half its size as extents. Trigger
            // colliders are included, and a panel hit by several boxes is added only once.
            Collider[] cols = Physics.OverlapBox(transform.TransformPoint(box.center), box.size / 2f, transform.rotation, 1 << LayerMask.NameToLayer("Roof"), QueryTriggerInteraction.Collide);
            foreach (var col in cols)
            {
                if (!gos.Contains(col.gameObject))
                {
                    gos.Add(col.gameObject);
                    Util.LogFormat("Adding {0}", col.gameObject.name);
                }
            }
        }
        Util.LogFormat("Found {0} roof panels", gos.Count);
        roofPanels = gos.ToArray();

    }

}

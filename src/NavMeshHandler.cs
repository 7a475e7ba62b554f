/*
 * Loads a baked NavMeshData asset into the global NavMesh on Start, after removing all NavMesh
 * data already registered, and removes all data again on destroy. Static helpers sample positions
 * and compute paths limited to an area mask chosen by E_NAV_GROUP. The mask table is built once,
 * on first use, from the project's named areas.
 */
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Start and OnDestroy also run in the editor, so the NavMesh is loaded and removed outside play
/// mode as well.
/// </summary>
[ExecuteInEditMode]
public class NavMeshHandler : MonoBehaviour
{
    #region Type Definitions

    [System.Serializable]
    public class AreaDefinition
    {
        public string name;
        public float agentRadius;
        public float agentHeight = 2f;
        public int navArea;
    }

    #endregion



    #region Members

    [SerializeField] private Material meshMaterial;
    [SerializeField] private Transform walkableRoot;
    [SerializeField] private Transform mapRoot;
    [SerializeField] private AreaDefinition[] areaDefinitions;

    [SerializeField] float finalAgentRadius = 0.5f;
    [SerializeField] float finalAgentHeight = 2.0f;



    [SerializeField] NavMeshData navMeshData;
    NavMeshDataInstance navMeshDataInstance;

    /// <summary>
    /// Static, but reset at the top of every SamplePosition call, so it only carries the infinity
    /// decision within one call.
    /// </summary>
    static bool retryWithInfinity;

    static int[] _navGroupMasks = null;
    /// <summary>
    /// Built on first read and then cached. Each group's mask holds its own area plus the areas
    /// listed after it: HUMAN allows all four, MEDIUM allows MEDIUM and LARGE, and LARGE allows
    /// only LARGE. The enum value is the array index, so the values must run from 0 upward. An
    /// unlisted value keeps mask 0.
    /// </summary>
    static int[] navGroupMasks
    {
        get
        {
            if (_navGroupMasks == null)
            {
                _navGroupMasks = new int[System.Enum.GetValues(typeof(E_NAV_GROUP)).Length];
                for (int i = 0; i < navGroupMasks.Length; ++i)
                {
                    switch ((E_NAV_GROUP)i)
                    {
                        case E_NAV_GROUP.HUMAN:
                            _navGroupMasks[i] = 1 << NavMesh.GetAreaFromName("HUMAN") | 1 << NavMesh.GetAreaFromName("SMALL") | 1 << NavMesh.GetAreaFromName("MEDIUM") | 1 << NavMesh.GetAreaFromName("LARGE");
                            break;
                        case E_NAV_GROUP.SMALL:
                            _navGroupMasks[i] = 1 << NavMesh.GetAreaFromName("SMALL") | 1 << NavMesh.GetAreaFromName("MEDIUM") | 1 << NavMesh.GetAreaFromName("LARGE");
                            break;
                        case E_NAV_GROUP.MEDIUM:
                            _navGroupMasks[i] = 1 << NavMesh.GetAreaFromName("MEDIUM") | 1 << NavMesh.GetAreaFromName("LARGE");
                            break;
                        case E_NAV_GROUP.LARGE:
                            _navGroupMasks[i] = 1 << NavMesh.GetAreaFromName("LARGE");
                            break;
                    }
                }
            }
            return _navGroupMasks;
        }
    }
    #endregion



    #region Methods

    void Start()
    {
        NavMesh.RemoveAllNavMeshData();

        if (navMeshData != null)
        {
            navMeshDataInstance = NavMesh.AddNavMeshData(navMeshData);
        }
    }

    public static bool SamplePosition(Vector3 pt, out NavMeshHit hit, float maxDistance, E_NAV_GROUP navGroup = E_NAV_GROUP.SMALL)
    {
        // Only a call with infinite distance falls back to an unlimited search.
        retryWithInfinity = false;
        // Example: an infinite maxDistance is first sampled within 20. A point 35 from any allowed
        // area fails that search and is then found by the unlimited retry. A finite value such as
        // 5 is sampled once, as given.
        if(maxDistance == float.PositiveInfinity)
        {
            maxDistance = 20.0f;
            retryWithInfinity = true;
        }

        if(retryWithInfinity)
        {
            if(NavMesh.SamplePosition(pt, out hit, maxDistance, AreaMask(navGroup)))
            {
                return true;
            }
            else
            {
                return NavMesh.SamplePosition(pt, out hit, float.PositiveInfinity, AreaMask(navGroup));
            }
        }
        else
        {
            return NavMesh.SamplePosition(pt, out hit, maxDistance, AreaMask(navGroup));
        }
    }

    public static bool CalculatePath(Vector3 source, Vector3 target, E_NAV_GROUP navGroup, NavMeshPath path)
    {
        return NavMesh.CalculatePath(source, target, AreaMask(navGroup), path);
    }

    public static int AreaMask(E_NAV_GROUP navGroup)
    {
        return navGroupMasks[(int)navGroup];
    }

    void OnDestroy()
    {
        NavMesh.RemoveAllNavMeshData();
    }



    #endregion
}

using UnityEngine;
using UnityEngine.AI;

public class NavTest : MonoBehaviour
{
    #region Members

    [SerializeField] Transform target;

    NavMeshAgent agent;

    #endregion

    #region Methods

    // Use this for initialization
    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
    }

    // Update is called once per frame
    void Update()
    {
        // Sets the destination every frame so the agent keeps following a moving target.
        agent.SetDestination(target.position);
    }
    #endregion
}

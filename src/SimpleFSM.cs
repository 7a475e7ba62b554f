// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// Base of a state machine whose states hold coroutine jobs; setting state exits the old state
/// and enters the new one.
/// </summary>
public class SimpleFSM : MonoBehaviour
{
    protected State state
    {
        get { throw new System.NotImplementedException("SKELETON"); }
        set { throw new System.NotImplementedException("SKELETON"); }
    }

    protected virtual void EnterState(State stateEntered) { throw new System.NotImplementedException("SKELETON"); }

    protected virtual void ExitState(State stateExited) { throw new System.NotImplementedException("SKELETON"); }
}

using UnityEngine;

/// <summary>
/// Base of a state machine whose states hold coroutine jobs. Setting state (even to the current
/// one) exits the old state, killing its jobs, then enters the new one; EnterState may set state
/// again. The jobs stop when the component is disabled or destroyed.
/// </summary>
public class SimpleFSM : MonoBehaviour
{
    private State current;

    protected State state
    {
        get { return current; }
        set
        {
            State old = current;
            current = value;
            if (old != null)
            {
                ExitState(old);
            }
            if (value != null)
            {
                EnterState(value);
            }
        }
    }

    protected virtual void EnterState(State stateEntered)
    {
    }

    protected virtual void ExitState(State stateExited)
    {
        stateExited.ClearJobs();
    }

    private void OnDisable()
    {
        if (current != null)
        {
            current.ClearJobs();
        }
    }
}

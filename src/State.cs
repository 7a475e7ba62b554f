// SKELETON: members only; behaviour still to be written
/// <summary>
/// A named state of a SimpleFSM holding the jobs that run while it is current.
/// </summary>
public class State
{
    public string name;

    public State(string name) { throw new System.NotImplementedException("SKELETON"); }

    public void AddJob(Job job) { throw new System.NotImplementedException("SKELETON"); }

    public void ClearJobs() { throw new System.NotImplementedException("SKELETON"); }
}

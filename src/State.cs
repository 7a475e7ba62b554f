using System.Collections.Generic;

/// <summary>
/// A named state of a SimpleFSM holding the jobs that run while it is current.
/// </summary>
public class State
{
    public string name;

    private readonly List<Job> jobs = new List<Job>();

    public State(string name)
    {
        this.name = name;
    }

    public void AddJob(Job job)
    {
        jobs.Add(job);
    }

    /// <summary>
    /// Kills every job of this state and forgets them.
    /// </summary>
    public void ClearJobs()
    {
        List<Job> killed = new List<Job>(jobs);
        jobs.Clear();
        foreach (Job job in killed)
        {
            job.Kill();
        }
    }
}

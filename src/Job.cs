using System.Collections;
using UnityEngine;

/// <summary>
/// A coroutine that runs on a hidden, persistent runner instead of on the object that made it,
/// so it keeps going across scene loads until it finishes or is killed.
/// </summary>
public class Job
{
    private readonly IEnumerator coroutine;
    private bool started;

    /// <summary>
    /// True from the start until the coroutine finishes or is killed.
    /// </summary>
    public bool running { get; private set; }

    public Job(IEnumerator coroutine, bool start = true)
    {
        this.coroutine = coroutine;
        if (start)
        {
            Start();
        }
    }

    public void Start()
    {
        if (started)
        {
            return;
        }
        started = true;
        running = true;
        JobRunner.Get().StartCoroutine(Run());
    }

    /// <summary>
    /// Stops the job; the coroutine is not resumed again.
    /// </summary>
    public void Kill()
    {
        running = false;
    }

    // The first step waits for the next frame, so a job started while a state machine enters a
    // state cannot change that state before its other jobs are added.
    private IEnumerator Run()
    {
        yield return null;
        while (running)
        {
            if (!coroutine.MoveNext())
            {
                running = false;
                yield break;
            }
            yield return coroutine.Current;
        }
    }

    // The persistent object that drives every job.
    private class JobRunner : MonoBehaviour
    {
        private static JobRunner runner;

        public static JobRunner Get()
        {
            if (runner == null)
            {
                GameObject go = new GameObject("JobRunner");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<JobRunner>();
            }
            return runner;
        }
    }
}

// Stand-in for the UnbiasedTime plugin: the machine's local clock, as the plugin's Now() returns.
using System;

public class UnbiasedTime
{
    private static readonly UnbiasedTime instance = new UnbiasedTime();

    // Stand-in extra, for tests only: added to the clock so that timers of hours can pass; cleared by Engine.Reset.
    public static TimeSpan TestOffset;

    static UnbiasedTime()
    {
        UnityEngine.Engine.OnReset += () => TestOffset = TimeSpan.Zero;
    }

    public static UnbiasedTime Instance
    {
        get { return instance; }
    }

    public DateTime Now()
    {
        return DateTime.Now + TestOffset;
    }
}

// Stand-in for the UnbiasedTime plugin: the machine's UTC clock.
using System;

public class UnbiasedTime
{
    private static readonly UnbiasedTime instance = new UnbiasedTime();

    public static UnbiasedTime Instance
    {
        get { return instance; }
    }

    public DateTime Now()
    {
        return DateTime.UtcNow;
    }
}

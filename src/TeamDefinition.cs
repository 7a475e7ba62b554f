using System.Collections.Generic;

/// <summary>
/// A team slot in a match: its id, size and the parties placed in it.
/// </summary>
public struct TeamDefinition
{
    public int id;
    public int capacity;
    public int occupancy;
    public List<string> parties;
}

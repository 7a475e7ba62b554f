// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// Runs an AR match: its clients and spawning once the table surface is placed.
/// </summary>
public class ArMatchManager : Photon.PunBehaviour
{
    // True while an AR match is played.
    public static bool inArMode;

    public static ArMatchManager Instance
    {
        get { throw new System.NotImplementedException("SKELETON"); }
    }

    public void RegisterClient(ArClient client) { throw new System.NotImplementedException("SKELETON"); }

    public void UnregisterClient(ArClient client) { throw new System.NotImplementedException("SKELETON"); }

    public void SpawnPlayers() { throw new System.NotImplementedException("SKELETON"); }
}

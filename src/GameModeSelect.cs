// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// Chooses the game mode and starts matchmaking.
/// </summary>
public class GameModeSelect : MonoBehaviour
{
    public static GameModeSelect Instance() { throw new System.NotImplementedException("SKELETON"); }

    public void SelectGameMode(int mode) { throw new System.NotImplementedException("SKELETON"); }
}

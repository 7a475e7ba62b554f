// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// The start menu.
/// </summary>
public class MenuStart : Menu
{
    /// <summary>
    /// Called by the title animation once the title is shown.
    /// </summary>
    public void DoStartStuff() { throw new System.NotImplementedException("SKELETON"); }

    public void CheckSpendNotification() { throw new System.NotImplementedException("SKELETON"); }
}

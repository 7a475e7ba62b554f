// SKELETON: members only; behaviour still to be written
using UnityEngine;

/// <summary>
/// A character head; its id is the character's id.
/// </summary>
public class Head : BodyPart
{
    /// <summary>
    /// Null for an unknown id.
    /// </summary>
    public static Head Create(string headId) { throw new System.NotImplementedException("SKELETON"); }

    public static string SelectedHeadId() { throw new System.NotImplementedException("SKELETON"); }

    public string Id() { throw new System.NotImplementedException("SKELETON"); }

    public bool IsUnlocked() { throw new System.NotImplementedException("SKELETON"); }

    public Body CreateBody() { throw new System.NotImplementedException("SKELETON"); }

    public void ShowShootingHead() { throw new System.NotImplementedException("SKELETON"); }

    public void ShowNormalHead() { throw new System.NotImplementedException("SKELETON"); }
}

// SKELETON: members only; behaviour still to be written
using System.Collections;
using UnityEngine;

/// <summary>
/// The character carousel.
/// </summary>
public class CharacterWheel : MonoBehaviour
{
    public static CharacterWheel Instance
    {
        get { throw new System.NotImplementedException("SKELETON"); }
    }

    public IEnumerator SnapToSelectedCharacter() { throw new System.NotImplementedException("SKELETON"); }

    public void ProcessIAP(string productId) { throw new System.NotImplementedException("SKELETON"); }

    public void ProcessInstaUnlock() { throw new System.NotImplementedException("SKELETON"); }
}

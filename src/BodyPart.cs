using UnityEngine;

/// <summary>
/// Marks a character part (head or body) prefab.
/// </summary>
public class BodyPart : MonoBehaviour
{
}

/*
 * Component holding a single inspector-assigned Transform reference and no behaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

public class MineDropper : MonoBehaviour {
    [SerializeField] public Transform dropperTransform;
}

/*
 * Tags a model part with a clothing type and a male flag.
 */
using UnityEngine;

public class ClothingPart : MonoBehaviour {
    [SerializeField]
    public Clothing.Type type;
    [SerializeField]
    public bool male;
}

/*
 * On Awake, sets every material of this renderer to one render queue, 3000 unless set otherwise.
 */
using UnityEngine;

[AddComponentMenu ("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour {

    [SerializeField]
    protected int queue = 3000;

    protected void Awake () {
        // These are per-renderer material instances.
        Material[] materials = GetComponent<Renderer> ().materials;
        foreach (Material material in materials) {
            material.renderQueue = queue;
        }
    }

}

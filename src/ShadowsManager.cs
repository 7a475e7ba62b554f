/*
 * Keeps the most recently awakened instance as a static hook, so any code can spawn a shadow
 * prefab for a renderer under it.
 */
using UnityEngine;

public class ShadowsManager : MonoBehaviour {

    [SerializeField] private ArShadow arShadowPrefab;

    private static ShadowsManager _instance;

    private void Awake() {
        _instance = this;
    }

    public static void CreateShadow(Renderer r, bool dynamic, float size) {

        // Calls made before any Awake, or with no manager present, do nothing.
        if(_instance == null) {
            return;
        }

        ArShadow shadow = Instantiate(_instance.arShadowPrefab);
        shadow.ConnectRenderer(r, dynamic, size);
        // Passing true keeps the shadow's world pose when it is reparented.
        shadow.transform.SetParent(_instance.transform, true);
        shadow.name = string.Format("AR Shadow ({0})", dynamic ? "dynamic" : "static");

    }

}

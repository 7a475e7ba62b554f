/*
 * Recolors all mesh renderers under this object, including inactive ones, so that they share one
 * material. Colorize builds that material from the first renderer; ShareMaterial applies one given
 * by the caller.
 */
using UnityEngine;

public class SkinPart : MonoBehaviour
{
    public Material Colorize(Color color)
    {
        // Stays null if there are no renderers, and then null is returned.
        Material material = null;
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer mr in renderers)
        {
            if (material != null)
            {
                // Reading mr.material creates a per-renderer copy, so it is destroyed before the
                // shared material replaces it.
                Destroy(mr.material);
                mr.sharedMaterial = material;
            }
            else
            {
                // Only the first renderer's material is used as the template for the colored
                // material.
                material = PrefabFactory.Instance.SkinMaterial(color, mr.material);
                Destroy(mr.material);
                mr.sharedMaterial = material;
            }
        }

        return material;
    }

    public void ShareMaterial(Material sharedMaterial)
    {
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>(true); 
        foreach (MeshRenderer mr in renderers)
        {
            Destroy(mr.material);
            mr.sharedMaterial = sharedMaterial;
        }
    }

    void OnDestroy() 
    {
    }
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

namespace Host
{
    // What a finger reaches, as Unity's event system and the scene's drawing order decide it: a control (a button, a
    // toggle, an input field) on an active object, enabled and interactable, that no active cover is drawn over, while no
    // native dialog is open (a native dialog is modal).
    public static class Taps
    {
        // The scene's layers in drawing order, the lowest first: a window or prompt takes every tap outside it (blocks),
        // an overlay drawn over the layers below it takes only its own.
        private static readonly List<(GameObject layer, int order, bool blocks)> layers = new List<(GameObject, int, bool)>();

        // Locks, each drawn over one control.
        private static readonly List<(GameObject cover, GameObject control)> locks = new List<(GameObject, GameObject)>();

        public static void Clear()
        {
            layers.Clear();
            locks.Clear();
        }

        public static void Layer(GameObject layer, int order, bool blocks = true)
        {
            layers.RemoveAll(l => l.layer == null);
            layers.Insert(layers.FindLastIndex(l => l.order <= order) + 1, (layer, order, blocks));
        }

        public static void Lock(GameObject cover, GameObject control)
        {
            locks.RemoveAll(l => l.cover == null);
            locks.Add((cover, control));
        }

        // The controls of that type on screen, in the scene's order.
        public static IEnumerable<T> OnScreen<T>() where T : Selectable
        {
            return Object.FindObjectsOfType<T>().Where(Reachable);
        }

        private static bool Reachable(Selectable control)
        {
            if (NPBinding.UI.OpenDialog != null || !control.isActiveAndEnabled || !control.interactable
                || locks.Any(l => l.cover != null && l.cover.activeInHierarchy && l.control == control.gameObject))
            {
                return false;
            }
            var shown = layers.Where(l => l.layer != null && l.layer.activeInHierarchy).ToList();
            return !shown.Where((l, i) => l.blocks && !shown.Skip(i).Any(above => Inside(control.transform, above.layer.transform))).Any();
        }

        private static bool Inside(Transform t, Transform parent)
        {
            for (; t != null; t = t.parent)
            {
                if (t == parent)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the component that owns a collider (found in the collider's parents) and remembers it,
/// so repeated trigger and overlap checks skip the hierarchy search.
/// </summary>
public class ColliderDictionaryManager : Singleton<ColliderDictionaryManager>
{
    private readonly Dictionary<Type, Dictionary<Collider, Component>> found = new Dictionary<Type, Dictionary<Collider, Component>>();

    /// <summary>
    /// True with the owning T when the collider or one of its parents has one.
    /// </summary>
    public bool TryGet<T>(Collider c, out T value) where T : Component
    {
        value = null;
        if (c == null)
        {
            return false;
        }

        Dictionary<Collider, Component> map;
        if (!found.TryGetValue(typeof(T), out map))
        {
            map = new Dictionary<Collider, Component>();
            found[typeof(T)] = map;
        }

        Component cached;
        if (map.TryGetValue(c, out cached) && cached != null)
        {
            value = (T)cached;
            return true;
        }

        // Misses are not remembered; a destroyed owner is looked up again.
        value = c.GetComponentInParent<T>();
        if (value == null)
        {
            map.Remove(c);
            return false;
        }
        map[c] = value;
        return true;
    }
}

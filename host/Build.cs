using System;
using System.Reflection;
using UnityEngine;

namespace Host
{
    // What the Unity editor does when it loads a scene or prefab: objects, components and their serialized fields.
    public static class Build
    {
        public static GameObject Object(string name, Transform parent = null, bool active = true)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            go.SetActive(active);
            return go;
        }

        public static GameObject Object(string name, GameObject parent, bool active = true)
        {
            return Object(name, parent != null ? parent.transform : null, active);
        }

        // A UI text on a new child object.
        public static UnityEngine.UI.Text Label(GameObject parent, string name)
        {
            return Object(name, parent).AddComponent<UnityEngine.UI.Text>();
        }

        // Adds a component and sets its fields by name (public or [SerializeField] private, of the class or a base).
        public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            T component = go.AddComponent<T>();
            foreach ((string field, object value) in fields)
            {
                Set(component, field, value);
            }
            return component;
        }

        public static void Set(object target, string field, object value)
        {
            FieldInfo info = Field(target.GetType(), field);
            if (info == null)
            {
                throw new ArgumentException(target.GetType().Name + " has no field " + field);
            }
            info.SetValue(target, value);
        }

        public static T Get<T>(object target, string field)
        {
            return (T)Field(target.GetType(), field).GetValue(target);
        }

        private static FieldInfo Field(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo info = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    return info;
                }
            }
            return null;
        }
    }
}

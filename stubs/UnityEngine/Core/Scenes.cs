// Stand-in for Unity: SceneManagement.SceneManager and Resources, backed by builders the host registers (extra API).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Extra: the builder that creates the scene's objects when it is loaded by name.
        public static void RegisterScene(string name, Action build)
        {
            Engine.s_Scenes[name] = build;
        }

        // The load happens at the end of the current frame (after LateUpdate), as in Unity.
        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.RequestScene(sceneName);
        }
    }
}

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Func<GameObject>> s_Builders = new Dictionary<string, Func<GameObject>>();
        internal static readonly Dictionary<string, GameObject> s_Cache = new Dictionary<string, GameObject>();

        // Extra: the builder of the prefab at that path; it runs once, on the first Load.
        public static void Register(string path, Func<GameObject> build)
        {
            s_Builders[path] = build;
            s_Cache.Remove(path);
        }

        // The prefab is an asset: not live, no messages, not found by FindObjectsOfType, kept across scenes.
        public static Object Load(string path)
        {
            GameObject go;
            if (path == null)
                return null;
            if (s_Cache.TryGetValue(path, out go))
                return go;
            Func<GameObject> build;
            if (!s_Builders.TryGetValue(path, out build))
                return null;
            Engine.s_Building++;
            Engine.s_PrefabBuilding++;
            try
            {
                go = build();
            }
            finally
            {
                Engine.s_Building--;
                Engine.s_PrefabBuilding--;
            }
            s_Cache[path] = go;
            return go;
        }

        public static T Load<T>(string path) where T : Object
        {
            Object o = Load(path);
            if (o is T t)
                return t;
            GameObject go = o as GameObject;
            return go != null && typeof(Component).IsAssignableFrom(typeof(T)) ? (T)(Object)go.GetComponent(typeof(T)) : null;
        }
    }
}

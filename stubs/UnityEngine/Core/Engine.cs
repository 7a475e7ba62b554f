// Stand-in for Unity's player loop (extra API, not Unity): frame stepping, messages, activation, destroy, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float DeltaTime = 1f / 30f;

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static int s_Frame;
        internal static double s_Time;
        internal static int s_Building, s_PrefabBuilding;
        static readonly List<Component> s_Updaters = new List<Component>();
        static readonly List<Component> s_LateUpdaters = new List<Component>();
        static readonly List<Component> s_PendingStart = new List<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        internal static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static string s_PendingScene;
        static readonly List<AsyncOperation> s_PendingOps = new List<AsyncOperation>();
        static bool s_InStep;
        static readonly string[] s_CameraMessages = { "OnPreCull", "OnPreRender", "OnPostRender" };

        // Other parts of the stand-in clear their static state here.
        public static event Action OnReset;

        // One frame: time, Start, physics, Update, coroutines, LateUpdate, camera messages, scene load, destroys.
        public static void Step()
        {
            if (s_InStep)
                throw new InvalidOperationException("Engine.Step is not re-entrant.");
            s_InStep = true;
            try
            {
                s_Frame++;
                // Each Step here is exactly 1/30 s of game time, and time comes from the frame
                // count alone, so frame 30 is at 1.0 s and frame 45 at 1.5 s. In Unity, frame time
                // follows real elapsed time.
                s_Time = s_Frame / 30.0;
                RunStarts();
                try
                {
                    // Physics advances exactly once per Step here. Unity runs fixed-timestep
                    // physics zero or more times per frame, depending on how much time has
                    // elapsed.
                    Physics.Step();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                RunList(s_Updaters, false);
                RunCoroutines();
                RunList(s_LateUpdaters, true);
                RenderCameras();
                if (s_PendingScene != null)
                    LoadPendingScene();
                // Destroy requests take effect only here, after LateUpdate, the camera messages
                // and any scene load. Until then m_Destroyed stays false, so a component destroyed
                // during this frame's Update still gets OnPreCull, OnPreRender and OnPostRender.
                // Unity finishes destruction after the update loop and before rendering.
                RunDestroys();
                s_Objects.RemoveAll(g => g.m_Destroyed);
                s_Updaters.RemoveAll(c => c.m_Destroyed);
                s_LateUpdaters.RemoveAll(c => c.m_Destroyed);
                s_Coroutines.RemoveAll(c => c.m_Done);
            }
            finally
            {
                s_InStep = false;
            }
        }

        // Nothing is drawn, but each enabled camera's scripts get OnPreCull, OnPreRender and OnPostRender, as in Unity.
        static void RenderCameras()
        {
            int n = s_Objects.Count;
            for (int i = 0; i < n; i++)
            {
                GameObject go = s_Objects[i];
                Camera cam = go.m_Destroyed ? null : go.GetComponent<Camera>();
                if (cam == null || !cam.isActiveAndEnabled)
                    continue;
                foreach (string message in s_CameraMessages)
                {
                    foreach (Component c in go.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour && c.m_Notified && !c.m_Destroyed)
                            Call(c, FindMessage(c.GetType(), message, false), null);
                    }
                }
            }
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds * 30.0 - 1e-4);
            for (int i = 0; i < n; i++)
                Step();
        }

        // Destroys every object (DontDestroyOnLoad ones too), forgets scenes and prefabs, time back to 0.
        public static void Reset()
        {
            foreach (GameObject g in s_Objects.ToArray())
            {
                if (!g.m_Destroyed && g.m_Transform.m_Parent == null)
                    DestroyGameObject(g);
            }
            foreach (GameObject g in s_Objects)
                g.m_Destroyed = true;
            foreach (GameObject g in Resources.s_Cache.Values)
                MarkDestroyed(g);
            s_Objects.Clear();
            s_Updaters.Clear();
            s_LateUpdaters.Clear();
            s_PendingStart.Clear();
            foreach (Coroutine co in s_Coroutines)
                co.m_Done = true;
            s_Coroutines.Clear();
            s_Destroys.Clear();
            s_Scenes.Clear();
            Resources.s_Builders.Clear();
            Resources.s_Cache.Clear();
            s_PendingScene = null;
            s_PendingOps.Clear();
            s_Frame = 0;
            s_Time = 0;
            s_Building = 0;
            s_PrefabBuilding = 0;
            s_InStep = false;
            Application.OpenedURLs.Clear();
            Application.hasQuit = false;
            Debug.Lines.Clear();
            Input.s_Key = null;
            Screen.ResetDefaults();
            Application.platform = RuntimePlatform.Android;
            Application.systemLanguage = Application.MachineLanguage();
            PlayerPrefs.s_Data = null;
            OnReset?.Invoke();
        }

        public static void SendApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        public static void SendApplicationFocus(bool focused)
        {
            Broadcast("OnApplicationFocus", focused);
        }

        public static void Quit()
        {
            // Only OnApplicationQuit is sent here, and every object stays alive. On a real Unity
            // quit, OnDisable and OnDestroy follow OnApplicationQuit.
            Broadcast("OnApplicationQuit", null);
        }

        static void Broadcast(string message, object arg)
        {
            foreach (GameObject g in s_Objects.ToArray())
            {
                if (!g.activeInHierarchy)
                    continue;
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour) || !c.m_Awoken || c.m_Destroyed)
                        continue;
                    Msg m = FindMessage(c.GetType(), message, arg != null);
                    if (m != null)
                        Call(c, m, arg);
                }
            }
        }

        // ---- registry and lifecycle ----

        internal static void Register(GameObject go)
        {
            if (s_PrefabBuilding > 0)
                go.m_IsAsset = true;
            else
                s_Objects.Add(go);
        }

        internal static void SyncTree(GameObject root)
        {
            List<GameObject> tree = new List<GameObject>();
            root.CollectTree(tree);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c.m_GameObject == g)
                        Sync(c);
                }
            }
        }

        // Brings a component's Awake/OnEnable/OnDisable state in line with its GameObject and enabled flag.
        internal static void Sync(Component c)
        {
            GameObject go = c.m_GameObject;
            if (go == null || go.m_IsAsset || c.m_Destroyed || c is Transform)
                return;
            bool goActive = go.activeInHierarchy;
            if (!goActive && c is MonoBehaviour mb)
                StopAll(mb);
            if (!c.m_Awoken)
            {
                if (!goActive || c.m_Dying || s_Building > 0)
                    return;
                c.m_Awoken = true;
                Messages msgs = c.Msgs;
                if (msgs.Update != null)
                    s_Updaters.Add(c);
                if (msgs.LateUpdate != null)
                    s_LateUpdaters.Add(c);
                Call(c, msgs.Awake, null);
            }
            Behaviour b = c as Behaviour;
            bool should = !c.m_Destroyed && !c.m_Dying && go.activeInHierarchy && (b == null || b.m_Enabled);
            if (should && !c.m_Notified)
            {
                if (s_Building > 0)
                    return;
                c.m_Notified = true;
                if (!c.m_Started)
                    s_PendingStart.Add(c);
                Call(c, c.Msgs.OnEnable, null);
            }
            else if (!should && c.m_Notified)
            {
                c.m_Notified = false;
                Call(c, c.Msgs.OnDisable, null);
            }
        }

        static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                Component[] batch = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (Component c in batch)
                {
                    if (c.m_Started || !c.m_Notified || c.m_Destroyed)
                        continue;
                    c.m_Started = true;
                    Call(c, c.Msgs.Start, null);
                }
            }
        }

        static void RunList(List<Component> list, bool late)
        {
            int n = list.Count;
            for (int i = 0; i < n; i++)
            {
                Component c = list[i];
                if (c.m_Started && c.m_Notified && !c.m_Destroyed)
                    Call(c, late ? c.Msgs.LateUpdate : c.Msgs.Update, null);
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if ((object)obj == null || obj.m_Destroyed)
                return;
            if (obj is GameObject go && go.m_IsAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            s_Destroys.Add(new KeyValuePair<Object, double>(obj, s_Time + Math.Max(0f, t)));
        }

        static void RunDestroys()
        {
            for (int guard = 0; guard < 100 && s_Destroys.Count > 0; guard++)
            {
                List<Object> due = new List<Object>();
                s_Destroys.RemoveAll(d =>
                {
                    if (d.Value > s_Time + 1e-6)
                        return false;
                    due.Add(d.Key);
                    return true;
                });
                if (due.Count == 0)
                    break;
                foreach (Object o in due)
                    DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed)
                return;
            if (obj is GameObject go)
                DestroyGameObject(go);
            else if (obj is Transform)
                Debug.LogError("Can't destroy Transform component. Destroy the GameObject instead.");
            else if (obj is Component c)
                DestroyComponent(c);
            else
                obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Dying)
                return;
            List<GameObject> tree = new List<GameObject>();
            go.CollectTree(tree);
            foreach (GameObject g in tree)
                g.m_Dying = true;
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                    Sync(c);
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    c.m_Dying = true;
                    if (c is MonoBehaviour mb)
                        StopAll(mb);
                    if (c.m_Awoken && !c.m_Destroyed)
                        Call(c, c.Msgs.OnDestroy, null);
                }
            }
            Transform p = go.m_Transform.m_Parent;
            if (p != null)
                p.m_Children.Remove(go.m_Transform);
            go.m_Transform.m_Parent = null;
            MarkDestroyed(go);
        }

        static void MarkDestroyed(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            go.CollectTree(tree);
            foreach (GameObject g in tree)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components)
                    c.m_Destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            c.m_Dying = true;
            Sync(c);
            if (c is MonoBehaviour mb)
                StopAll(mb);
            if (c.m_Awoken)
                Call(c, c.Msgs.OnDestroy, null);
            if (c.m_GameObject != null)
                c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        // ---- scenes ----

        internal static AsyncOperation RequestScene(string name)
        {
            if (name == null || !s_Scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return null;
            }
            s_PendingScene = name;
            AsyncOperation op = new AsyncOperation();
            s_PendingOps.Add(op);
            return op;
        }

        // Unloads what is not DontDestroyOnLoad, runs the builder, then wakes the new objects.
        static void LoadPendingScene()
        {
            string name = s_PendingScene;
            s_PendingScene = null;
            foreach (GameObject g in s_Objects.ToArray())
            {
                if (!g.m_Destroyed && !g.m_DontDestroy && g.m_Transform.m_Parent == null)
                    DestroyGameObject(g);
            }
            s_Building++;
            try
            {
                s_Scenes[name]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_Building--;
            }
            foreach (GameObject g in s_Objects.ToArray())
            {
                if (!g.m_Destroyed)
                {
                    foreach (Component c in g.m_Components.ToArray())
                        Sync(c);
                }
            }
            foreach (AsyncOperation op in s_PendingOps)
                op.isDone = true;
            s_PendingOps.Clear();
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null.");
                return null;
            }
            if (owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Stack.Push(routine);
            if (owner.m_Coroutines == null)
                owner.m_Coroutines = new List<Coroutine>();
            owner.m_Coroutines.Add(co);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void RunCoroutines()
        {
            int n = s_Coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                Coroutine co = s_Coroutines[i];
                if (co.m_Done)
                    continue;
                GameObject go = co.m_Owner.m_GameObject;
                if (co.m_Owner.m_Destroyed || go == null || !go.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                if (co.m_WaitOn == null && (s_Frame < co.m_ResumeFrame || s_Time + 1e-6 < co.m_ResumeTime))
                    continue;
                Advance(co);
            }
        }

        // Runs the coroutine until its next yield that needs a later frame.
        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_WaitOn != null)
                {
                    if (co.m_WaitOn is Coroutine w && !w.m_Done)
                        return;
                    if (co.m_WaitOn is AsyncOperation op && !op.isDone)
                        return;
                    co.m_WaitOn = null;
                }
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done)
                    return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        ResumeWaiters(co);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                if (y is Coroutine || y is AsyncOperation)
                {
                    co.m_WaitOn = y;
                    continue;
                }
                co.m_ResumeFrame = s_Frame + 1;
                // Any other yielded value resumes in the next Step's coroutine pass, after Update.
                // That includes yield null and any YieldInstruction other than WaitForSeconds,
                // Coroutine and AsyncOperation. In Unity, a WaitForEndOfFrame instead resumes at
                // the end of the current frame.
                co.m_ResumeTime = y is WaitForSeconds ws ? s_Time + ws.m_Seconds : 0.0;
                return;
            }
        }

        // A coroutine that yielded this one goes on in the same frame, as in Unity.
        static void ResumeWaiters(Coroutine done)
        {
            foreach (Coroutine w in s_Coroutines.ToArray())
            {
                if (!w.m_Done && w.m_WaitOn == done && w.m_Owner.m_GameObject != null && w.m_Owner.m_GameObject.activeInHierarchy)
                    Advance(w);
            }
        }

        internal static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_WaitOn = null;
            co.m_Owner.m_Coroutines?.Remove(co);
        }

        internal static void StopAll(MonoBehaviour mb)
        {
            if (mb.m_Coroutines == null || mb.m_Coroutines.Count == 0)
                return;
            foreach (Coroutine co in mb.m_Coroutines)
            {
                co.m_Done = true;
                co.m_WaitOn = null;
            }
            mb.m_Coroutines.Clear();
        }

        // ---- messages by reflection ----

        internal sealed class Msg
        {
            public MethodInfo Method;
            public int ParamCount;
        }

        internal sealed class Messages
        {
            public Msg Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;
        }

        static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string, bool), Msg> s_Found = new Dictionary<(Type, string, bool), Msg>();

        internal static Messages GetMessages(Type t)
        {
            Messages m;
            if (!s_Messages.TryGetValue(t, out m))
            {
                m = new Messages
                {
                    Awake = FindMessage(t, "Awake", false),
                    OnEnable = FindMessage(t, "OnEnable", false),
                    Start = FindMessage(t, "Start", false),
                    Update = FindMessage(t, "Update", false),
                    LateUpdate = FindMessage(t, "LateUpdate", false),
                    OnDisable = FindMessage(t, "OnDisable", false),
                    OnDestroy = FindMessage(t, "OnDestroy", false),
                };
                s_Messages[t] = m;
            }
            return m;
        }

        static bool IsCoreType(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform);
        }

        // The most-derived declaration of a method with that name (public or not, 0 or 1 parameter).
        internal static Msg FindMessage(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            Msg found;
            if (s_Found.TryGetValue(key, out found))
                return found;
            for (Type t = type; t != null && !IsCoreType(t) && found == null; t = t.BaseType)
            {
                MethodInfo best = null;
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition)
                        continue;
                    int n = mi.GetParameters().Length;
                    if (n > 1)
                        continue;
                    if (best == null || n == (withArg ? 1 : 0))
                        best = mi;
                }
                if (best != null)
                    found = new Msg { Method = best, ParamCount = best.GetParameters().Length };
            }
            s_Found[key] = found;
            return found;
        }

        // Invokes a message; exceptions are logged and the loop goes on. A returned IEnumerator runs as a coroutine.
        internal static void Call(Component c, Msg m, object arg)
        {
            if (m == null)
                return;
            try
            {
                object[] args = null;
                if (m.ParamCount == 1)
                {
                    Type pt = m.Method.GetParameters()[0].ParameterType;
                    if (arg == null && pt.IsValueType)
                        arg = Activator.CreateInstance(pt);
                    args = new object[] { arg };
                }
                object r = m.Method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
                // Here any message that returns an IEnumerator is run as a coroutine, Awake and
                // Update included. In Unity, Awake cannot act as a coroutine.
                if (r is IEnumerator e && c is MonoBehaviour mb)
                    StartCoroutine(mb, e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}

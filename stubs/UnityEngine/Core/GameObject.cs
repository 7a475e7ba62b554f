// Stand-in for Unity: UnityEngine.GameObject (components, activation, GetComponent family, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_DontDestroy;
        internal bool m_Dying;

        /// <summary>
        /// Any int is kept as the layer in this stub, while Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is kept as the tag in this stub, unlike Unity, which rejects a tag that is
        /// not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool rectTransform)
        {
            m_Name = name ?? "";
            Transform t = rectTransform ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            m_Transform = t;
            m_Components.Add(t);
            Engine.Register(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || m_Dying || !m_ActiveSelf)
                    return false;
                Transform p = m_Transform.m_Parent;
                return p == null || p.m_GameObject.activeInHierarchy;
            }
        }

        // Obsolete Unity alias of SetActive / activeInHierarchy.
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            // On a destroyed GameObject this stub returns quietly, unlike Unity, which throws a
            // MissingReferenceException.
            if (m_ActiveSelf == value || m_Destroyed)
                return;
            m_ActiveSelf = value;
            Engine.SyncTree(this);
        }

        public void SetActiveRecursively(bool state)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(tree);
            foreach (GameObject g in tree)
                g.m_ActiveSelf = state;
            Engine.SyncTree(this);
        }

        internal void CollectTree(List<GameObject> list)
        {
            list.Add(this);
            foreach (Transform c in m_Transform.m_Children)
                c.m_GameObject.CollectTree(list);
        }

        internal void SetSceneFlag(bool dontDestroy)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(tree);
            foreach (GameObject g in tree)
                g.m_DontDestroy = dontDestroy;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: invalid component type " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                    ReplaceTransform();
                return componentType.IsInstanceOfType(m_Transform) ? m_Transform : null;
            }
            // Only the first type named by each RequireComponent is added in this stub, while
            // Unity adds every type the attribute names.
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null)
                    AddComponent(req.m_Type0);
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Engine.Sync(c);
            return c;
        }

        // AddComponent<RectTransform>() turns the Transform into a RectTransform, as in Unity.
        void ReplaceTransform()
        {
            Transform old = m_Transform;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = this;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
                old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform c in rt.m_Children)
                c.m_Parent = rt;
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
        }

        /// <summary>
        /// A T that is neither a component type nor an interface gives default(T) in this stub,
        /// unlike Unity, which throws an ArgumentException.
        /// </summary>
        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T t)
                    return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T t)
                    list.Add(t);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(list, includeInactive);
            return list.FindAll(type.IsInstanceOfType).ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (Component c in m_Components)
            {
                if (c is T t)
                    list.Add(t);
            }
            foreach (Transform child in m_Transform.m_Children)
                child.m_GameObject.CollectInChildren(list, includeInactive);
        }

        // Unity 2018: only components on active GameObjects are found.
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                GameObject g = t.m_GameObject;
                if (!g.activeInHierarchy)
                    continue;
                foreach (Component c in g.m_Components)
                {
                    if (c is T r)
                        return r;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        // Calls the method on every MonoBehaviour of this (active) GameObject, public or not.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.m_Destroyed)
                        continue;
                    Engine.Msg m = Engine.FindMessage(c.GetType(), methodName, value != null);
                    if (m == null)
                        continue;
                    received = true;
                    Engine.Call(c, m, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}

// Stand-in for Unity's Instantiate: deep clone of a GameObject hierarchy with Unity's serialized-field rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // the Serializable / NonSerialized flags are Unity's serialization rules

namespace UnityEngine
{
    // Which fields Unity serializes, shared by Instantiate and JsonUtility.
    internal static class SerialRules
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, bool), FieldInfo[]> s_Fields = new Dictionary<(Type, bool), FieldInfo[]>();

        internal static bool IsEngine(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        static bool IsStop(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
                || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform);
        }

        // Serialized fields of t and its bases, base first. Engine stand-in types copy all their fields
        // (Unity keeps their native state) unless a field is [NonSerialized].
        internal static FieldInfo[] Fields(Type type, bool engineAll)
        {
            FieldInfo[] result;
            if (s_Fields.TryGetValue((type, engineAll), out result))
                return result;
            List<Type> chain = new List<Type>();
            for (Type t = type; !IsStop(t); t = t.BaseType)
                chain.Insert(0, t);
            List<FieldInfo> list = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                bool all = engineAll && IsEngine(t);
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
                        continue;
                    if (all || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        list.Add(f);
                }
            }
            result = list.ToArray();
            s_Fields[(type, engineAll)] = result;
            return result;
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        static bool IsUserSerializable(Type t)
        {
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t)
                && (t.Namespace == null || !t.Namespace.StartsWith("System", StringComparison.Ordinal));
        }

        // Plain class or struct whose fields Unity serializes in place.
        internal static bool IsComposite(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsAbstract || t.IsInterface || typeof(Object).IsAssignableFrom(t))
                return false;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsArray || IsList(t))
                return false;
            return IsEngine(t) || IsUserSerializable(t);
        }

        internal static bool IsSerializable(Type t, bool allowCollection = true)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsComposite(t))
                return true;
            if (!allowCollection)
                return false;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            return IsList(t) && IsSerializable(t.GetGenericArguments()[0], false);
        }

        internal static Type ElementType(Type t)
        {
            return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        }

        internal static object Create(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }
    }

    internal static class Cloner
    {
        const int MaxDepth = 10;

        internal static Object Instantiate(Object original, Transform parent, bool placed, Vector3 pos, Quaternion rot)
        {
            if ((object)original == null || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject;
            if ((object)src == null && original is Component)
                src = ((Component)original).m_GameObject;
            if ((object)src == null)
                return original.CloneObject();

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> pairs = new List<Component>();
            GameObject root = CloneTree(src, null, map, pairs);
            root.m_Name = src.m_Name + "(Clone)";
            for (int i = 0; i < pairs.Count; i += 2)
                CopyFields(pairs[i], pairs[i + 1], map);

            Transform rt = root.m_Transform, st = src.m_Transform;
            if ((object)parent != null && parent.m_Destroyed)
                parent = null;
            if (parent != null)
                rt.SetParentCore(parent, false);
            if (placed)
            {
                rt.position = pos;
                rt.rotation = rot;
            }
            else if (parent == null)
            {
                rt.position = st.position;
                rt.rotation = st.rotation;
            }
            if (!root.m_IsAsset)
                Engine.SyncTree(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> pairs)
        {
            GameObject dst = new GameObject(src.m_Name, src.m_Transform is RectTransform);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            map[src] = dst;
            Transform st = src.m_Transform, dt = dst.m_Transform;
            map[st] = dt;
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalRotation = st.m_LocalRotation;
            dt.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform srt)
                ((RectTransform)dt).rect = srt.rect;
            if (parent != null)
            {
                dt.m_Parent = parent;
                parent.m_Children.Add(dt);
            }
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                    continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = dst;
                dst.m_Components.Add(n);
                if (c is Behaviour b)
                    ((Behaviour)n).m_Enabled = b.m_Enabled;
                map[c] = n;
                pairs.Add(c);
                pairs.Add(n);
            }
            foreach (Transform child in st.m_Children)
                CloneTree(child.m_GameObject, dt, map, pairs);
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            CopyFields(src, dst, src.GetType(), map, 0);
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerialRules.Fields(type, true))
            {
                object v;
                if (TryCopy(f.GetValue(src), f.FieldType, map, depth, !SerialRules.IsEngine(f.DeclaringType), out v))
                    f.SetValue(dst, v);
            }
        }

        // Copies a serialized value; false when Unity would not serialize that type (the clone keeps its own).
        // unityNulls: null strings, arrays, lists and plain classes come out empty, as after Unity serialization.
        static bool TryCopy(object v, Type t, Dictionary<Object, Object> map, int depth, bool unityNulls, out object result)
        {
            result = v;
            if (!SerialRules.IsSerializable(t))
                return false;
            if (t.IsPrimitive || t.IsEnum)
                return true;
            if (t == typeof(string))
            {
                if (v == null && unityNulls)
                    result = "";
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                Object mapped;
                if (v is Object o && map.TryGetValue(o, out mapped))
                    result = mapped;
                return true;
            }
            if (depth >= MaxDepth)
            {
                result = t.IsValueType ? SerialRules.Create(t) : null;
                return true;
            }
            if (t.IsArray || SerialRules.IsList(t))
            {
                Type et = SerialRules.ElementType(t);
                IList src = (IList)v;
                if (src == null)
                {
                    result = unityNulls ? (t.IsArray ? (object)Array.CreateInstance(et, 0) : Activator.CreateInstance(t)) : null;
                    return true;
                }
                IList dst = t.IsArray ? (IList)Array.CreateInstance(et, src.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < src.Count; i++)
                {
                    object e;
                    TryCopy(src[i], et, map, depth + 1, unityNulls, out e);
                    if (t.IsArray)
                        dst[i] = e;
                    else
                        dst.Add(e);
                }
                result = dst;
                return true;
            }
            if (t.IsValueType && SerialRules.IsEngine(t))
                return true;
            if (v == null)
            {
                result = unityNulls && depth < 7 ? SerialRules.Create(t) : null;
                return true;
            }
            object copy = SerialRules.Create(t);
            CopyFields(v, copy, t, map, depth + 1);
            result = copy;
            return true;
        }
    }
}

// Stand-in for Photon PUN classic: the reflection behind its by-name callbacks (SendMonoMessage) and its RPC delivery.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// Finds and invokes PUN's by-name callbacks and [PunRPC] methods through reflection, caching each
/// lookup per type and name. Rpc runs the matching methods at once, only on the local GameObject's
/// components, and nothing is sent anywhere; PUN sends an RPC to the other clients in the room.
/// </summary>
internal static class PhotonDispatch
{
    private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
    private static readonly Dictionary<Type, List<MethodInfo>> rpcs = new Dictionary<Type, List<MethodInfo>>();

    // Sends a callback to every live active MonoBehaviour, as PUN does; args is null or one argument.
    internal static void Broadcast(string name, object[] args)
    {
        foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            Send(behaviour, name, args);
        }
    }

    internal static void Send(MonoBehaviour behaviour, string name, object[] args)
    {
        if (behaviour == null)
        {
            return;
        }
        MethodInfo method = FindMessage(behaviour.GetType(), name, args == null ? 0 : args.Length);
        if (method == null)
        {
            return;
        }
        try
        {
            method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : args);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
    }

    // The most-derived declaration of that name (public or not) taking the argument, or taking none.
    private static MethodInfo FindMessage(Type type, string name, int argCount)
    {
        string key = type.AssemblyQualifiedName + "|" + name + "|" + argCount;
        MethodInfo found;
        if (messages.TryGetValue(key, out found))
        {
            return found;
        }
        for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(Declared))
            {
                int count = m.GetParameters().Length;
                if (m.Name == name && (count == argCount || count == 0))
                {
                    found = m;
                    break;
                }
            }
        }
        messages[key] = found;
        return found;
    }

    // Calls every [PunRPC] method of that name whose parameters fit, on every MonoBehaviour of the view's GameObject.
    internal static void Rpc(PhotonView view, string methodName, object[] args)
    {
        if (args == null)
        {
            args = new object[0];
        }
        PhotonMessageInfo info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, view);
        bool delivered = false;
        foreach (MonoBehaviour behaviour in view.GetComponents<MonoBehaviour>())
        {
            foreach (MethodInfo method in RpcMethods(behaviour.GetType()))
            {
                object[] callArgs;
                if (method.Name != methodName || !Fit(method.GetParameters(), args, info, out callArgs))
                {
                    continue;
                }
                delivered = true;
                try
                {
                    method.Invoke(behaviour, callArgs);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
        if (!delivered)
        {
            string[] types = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                types[i] = args[i] == null ? "null" : args[i].GetType().Name;
            }
            Debug.LogError("PhotonView with ID " + view.viewID + " has no [PunRPC] method \"" + methodName + "\" taking (" + string.Join(", ", types) + ").");
        }
    }

    // Declared [PunRPC] methods of the type and its bases, an override counted once.
    private static List<MethodInfo> RpcMethods(Type type)
    {
        List<MethodInfo> list;
        if (rpcs.TryGetValue(type, out list))
        {
            return list;
        }
        list = new List<MethodInfo>();
        HashSet<MethodInfo> seen = new HashSet<MethodInfo>();
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(Declared))
            {
                if (Attribute.IsDefined(m, typeof(PunRPC), true) && seen.Add(m.GetBaseDefinition()))
                {
                    list.Add(m);
                }
            }
        }
        rpcs[type] = list;
        return list;
    }

    private static bool Fit(ParameterInfo[] parameters, object[] args, PhotonMessageInfo info, out object[] callArgs)
    {
        callArgs = null;
        int n = parameters.Length;
        bool withInfo = n == args.Length + 1 && parameters[n - 1].ParameterType == typeof(PhotonMessageInfo);
        if (n != args.Length && !withInfo)
        {
            return false;
        }
        object[] values = new object[n];
        for (int i = 0; i < args.Length; i++)
        {
            Type type = parameters[i].ParameterType;
            object arg = args[i];
            if (arg == null ? type.IsValueType : !type.IsInstanceOfType(arg))
            {
                if (arg != null && type.IsEnum && arg.GetType() == Enum.GetUnderlyingType(type))
                {
                    arg = Enum.ToObject(type, arg);
                }
                else if (arg != null && arg.GetType().IsEnum && type == Enum.GetUnderlyingType(arg.GetType()))
                {
                    arg = Convert.ChangeType(arg, type);
                }
                else
                {
                    return false;
                }
            }
            values[i] = arg;
        }
        if (withInfo)
        {
            values[n - 1] = info;
        }
        callArgs = values;
        return true;
    }
}

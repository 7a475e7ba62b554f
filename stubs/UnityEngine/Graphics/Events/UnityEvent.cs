// Stand-in for Unity: UnityEngine.Events.UnityEvent (Invoke calls the persistent listeners that a scene wired, then
// the listeners added at run time, in the order they were added). Instantiate copies the persistent ones, pointed at
// the copy's own objects, as in Unity; the others stay with the original.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<UnityAction> m_Listeners = new List<UnityAction>();
        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void AddListener(UnityAction call)
        {
            m_Listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target != null)
                {
                    call.target.GetType().GetMethod(call.methodName, System.Type.EmptyTypes).Invoke(call.target, null);
                }
            }
            foreach (UnityAction call in m_Listeners.ToArray())
            {
                call();
            }
        }
    }

    // A listener that the scene saved: a public method of an object, by name.
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
    }
}

namespace UnityEditor.Events
{
    // Stand-in for the Unity editor's UnityEventTools: what the host, as the editor, wires into a scene or prefab.
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEngine.Events.UnityEvent unityEvent, UnityEngine.Events.UnityAction call)
        {
            unityEvent.m_PersistentCalls.Add(new UnityEngine.Events.PersistentCall { target = (UnityEngine.Object)call.Target, methodName = call.Method.Name });
        }
    }
}

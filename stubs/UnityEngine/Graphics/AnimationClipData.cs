// Stand-in extra (no Unity counterpart): one clip or animator state as the host describes it, in place of the
// animation assets made in the Unity editor. Used by Animator (as a state) and by Animation (as a clip). An asset:
// clones of a GameObject share it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClipData : Object
    {
        public readonly float length;

        // State entered (Animator) or clip played (Animation) once length has passed; null = stay at the end.
        // Naming the clip itself makes it loop.
        public readonly string next;

        // Animation events, kept in time order: at that time, gameObject.SendMessage(method[, argument]).
        public readonly List<(float time, string method, object argument)> events = new List<(float, string, object)>();

        // Active-state keys, the clip's curves on its children's GameObject.m_IsActive: at that time, the child of that
        // name is shown or hidden.
        public readonly List<(float time, string child, bool active)> activeKeys = new List<(float, string, bool)>();

        public AnimationClipData(string name, float length, string next = null)
        {
            this.name = name;
            this.length = length;
            this.next = next;
        }

        public AnimationClipData Event(float time, string method, object argument = null)
        {
            int i = events.FindLastIndex(e => e.time <= time) + 1;
            events.Insert(i, (time, method, argument));
            return this;
        }

        public AnimationClipData Active(float time, string child, bool active)
        {
            activeKeys.Add((time, child, active));
            return this;
        }
    }
}

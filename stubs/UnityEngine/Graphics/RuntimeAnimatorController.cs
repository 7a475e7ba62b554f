// Stand-in for Unity: UnityEngine.RuntimeAnimatorController, the controller asset an Animator plays. In Unity it is
// made in the editor; here the host describes it (stand-in extra members): its states, the transitions between
// them on a trigger or a bool parameter, and the default state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public string defaultState;
        public readonly List<AnimationClipData> states = new List<AnimationClipData>();

        // from == null means any state; trigger != null means "on that trigger", else "when parameter == value".
        public readonly List<(string from, string trigger, string parameter, bool value, string to)> transitions =
            new List<(string, string, string, bool, string)>();

        // Adds a state (the first one added is the default unless defaultState is set) and returns it for its events.
        public AnimationClipData State(string name, float length, string next = null)
        {
            var state = new AnimationClipData(name, length, next);
            states.Add(state);
            if (defaultState == null)
            {
                defaultState = name;
            }
            return state;
        }

        public RuntimeAnimatorController OnTrigger(string from, string trigger, string to)
        {
            transitions.Add((from, trigger, null, false, to));
            return this;
        }

        public RuntimeAnimatorController OnBool(string from, string parameter, bool value, string to)
        {
            transitions.Add((from, null, parameter, value, to));
            return this;
        }

        internal AnimationClipData Find(string name)
        {
            return states.Find(s => s.name == name);
        }
    }
}

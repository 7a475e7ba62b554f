// Stand-in for Unity: UnityEngine.Animator. Holds its parameters and plays the states of its controller
// (RuntimeAnimatorController, described by the host): time advances by Time.deltaTime, events are sent with
// SendMessage, exits and trigger/bool transitions are followed. With no controller the current state is "".
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private RuntimeAnimatorController m_Controller;
        [NonSerialized] private Dictionary<string, bool> m_Bools;
        [NonSerialized] private HashSet<string> m_Triggers;
        [NonSerialized] private ClipPlayback m_State;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                Enter(value != null ? value.defaultState : null);
            }
        }

        private Dictionary<string, bool> Bools { get { return m_Bools ?? (m_Bools = new Dictionary<string, bool>()); } }
        private HashSet<string> Triggers { get { return m_Triggers ?? (m_Triggers = new HashSet<string>()); } }

        public void SetBool(string name, bool value)
        {
            Bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return Bools.TryGetValue(name, out value) && value;
        }

        // A trigger stays set until a transition uses it.
        public void SetTrigger(string name)
        {
            Triggers.Add(name);
        }

        public void Play(string stateName)
        {
            if (m_Controller != null && m_Controller.Find(stateName) != null)
            {
                Enter(stateName);
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_State != null ? m_State.clip.name : "");
        }

        private void Enter(string stateName)
        {
            if (m_State != null)
            {
                m_State.replaced = true;
            }
            AnimationClipData state = m_Controller != null && stateName != null ? m_Controller.Find(stateName) : null;
            m_State = state != null ? new ClipPlayback(state) : null;
        }

        // Like Unity: enabling (or activating) the Animator starts it again from the default state; disabling it
        // forgets its parameters.
        private void OnEnable()
        {
            Enter(m_Controller != null ? m_Controller.defaultState : null);
        }

        private void OnDisable()
        {
            m_Bools = null;
            m_Triggers = null;
        }

        private void Update()
        {
            if (m_State == null)
            {
                return;
            }
            foreach (var t in m_Controller.transitions)
            {
                if (t.from != null && t.from != m_State.clip.name)
                {
                    continue;
                }
                if (t.trigger != null ? Triggers.Remove(t.trigger) : t.to != m_State.clip.name && GetBool(t.parameter) == t.value)
                {
                    Enter(t.to);
                    break;
                }
            }
            ClipPlayback state = m_State;
            if (state != null && state.Advance(Time.deltaTime, this) && state.clip.next != null)
            {
                Enter(state.clip.next);
            }
        }
    }
}

// Stand-in for Unity: UnityEngine.AnimatorStateInfo (the current state of an Animator layer; IsName only).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly string m_Name;

        internal AnimatorStateInfo(string name)
        {
            m_Name = name;
        }

        // Unity accepts the state name or its full path ("Base Layer.Name"). No state ("") matches nothing.
        public bool IsName(string name)
        {
            return !string.IsNullOrEmpty(m_Name) && (name == m_Name || name == "Base Layer." + m_Name);
        }
    }
}

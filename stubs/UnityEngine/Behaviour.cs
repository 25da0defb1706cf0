// Stand-in for the game engine: a component that can be switched on and off.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Refresh();
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }

        internal override bool isOn { get { return m_Enabled; } }
    }
}

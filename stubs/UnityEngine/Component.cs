// Stand-in for the game engine: a part attached to a GameObject.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool awoken, enableSent, started;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

        public T GetComponent<T>() where T : class { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        internal virtual bool isOn { get { return true; } }

        internal bool live
        {
            get { return !destroyed && !m_GameObject.isPrefab && EngineHost.suspend == 0 && m_GameObject.activeInHierarchy; }
        }

        // Awake once when it first comes alive in an active object, then OnEnable or OnDisable as
        // the object and the component are switched.
        internal void Refresh()
        {
            bool alive = live;
            if (alive && !awoken)
            {
                awoken = true;
                EngineHost.Send(this, "Awake");
            }
            if (destroyed) return;
            bool on = alive && awoken && isOn;
            if (on && !enableSent)
            {
                enableSent = true;
                EngineHost.Send(this, "OnEnable");
            }
            else if (!on && enableSent && EngineHost.suspend == 0)
            {
                enableSent = false;
                EngineHost.Send(this, "OnDisable");
            }
        }
    }
}

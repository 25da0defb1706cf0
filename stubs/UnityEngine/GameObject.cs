// Stand-in for the game engine: an object in a scene (or a prefab) holding components and a transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [SerializeField] internal bool m_ActiveSelf = true;
        [SerializeField] public int layer;
        [SerializeField] public string tag = "Untagged";
        internal List<Component> components = new List<Component>();
        internal bool isPrefab;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, typeof(Transform)) { }
        public GameObject(string name, params Type[] types)
        {
            m_Name = name;
            Type tt = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform);
            m_Transform = (Transform)Activator.CreateInstance(tt, true);
            Attach(m_Transform);
            EngineHost.objects.Add(this);
            foreach (Type t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (ReferenceEquals(m_Transform.m_Parent, null) || m_Transform.m_Parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            RefreshTree();
        }

        internal void Attach(Component c)
        {
            Object.FillSerialized(c);
            c.m_GameObject = this;
            components.Add(c);
            EngineHost.Register(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            Component c = (Component)Activator.CreateInstance(t, true);
            Attach(c);
            c.Refresh();
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components) if (c is T) return c as T;
            return null;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class
        {
            if (!includeInactive && !activeInHierarchy) return null;
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in m_Transform.children)
            {
                T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
        {
            List<T> list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }
        void Collect<T>(List<T> list, bool includeInactive) where T : class
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components) if (c is T) list.Add(c as T);
            foreach (Transform child in m_Transform.children) child.gameObject.Collect(list, includeInactive);
        }

        // Sends Awake, OnEnable and OnDisable to this object and its children as their state asks.
        internal void RefreshTree()
        {
            foreach (Component c in components.ToArray()) c.Refresh();
            foreach (Transform child in m_Transform.children.ToArray()) child.gameObject.RefreshTree();
        }
    }
}

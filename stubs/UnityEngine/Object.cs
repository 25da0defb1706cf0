// Stand-in for the game engine: the base of everything in a scene. A destroyed object compares equal
// to null and converts to false; Instantiate copies an object with its children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [SerializeField] internal string m_Name = string.Empty;
        internal bool destroyed;

        /// <summary>
        /// Reading or setting name on a destroyed object works here, while Unity throws a
        /// MissingReferenceException.
        /// </summary>
        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            // Two distinct destroyed objects compare equal here; Unity compares two non-null
            // references by instance ID, so they would differ.
            if (Dead(a) || Dead(b)) return Dead(a) && Dead(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }

        /// <summary>
        /// This gives the bare name; Unity's ToString adds the type in parentheses.
        /// </summary>
        public override string ToString() { return name; }

        public static void Destroy(Object o) { if (!Dead(o)) EngineHost.QueueDestroy(o); }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, true, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, true, position, rotation);
        }

        static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            EngineHost.suspend++;
            GameObject copy;
            try
            {
                copy = CloneTree(src, map);
                foreach (KeyValuePair<Object, Object> pair in map) CopyFields(pair.Key, pair.Value, map);
                copy.name = src.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, false);
                if (place)
                {
                    copy.transform.position = position;
                    copy.transform.rotation = rotation;
                }
            }
            finally { EngineHost.suspend--; }
            copy.RefreshTree();
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, src.transform.GetType());
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.m_Parent = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        // The fields the engine stores: public or [SerializeField], not readonly or [NonSerialized].
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)) yield return f;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                object v;
                if (CopyValue(f.GetValue(from), f.FieldType, map, out v)) f.SetValue(to, v);
            }
        }

        // As the engine stores them, arrays, lists and strings of a component are never null.
        internal static void FillSerialized(Object c)
        {
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                if (f.FieldType == typeof(string)) f.SetValue(c, string.Empty);
                else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }

        // Copies what the engine serializes: plain values, references (pointed into the copy), and
        // new arrays and lists; anything else keeps the new instance's own value.
        static bool CopyValue(object v, Type type, Dictionary<Object, Object> map, out object result)
        {
            result = v;
            if (v == null) return typeof(Object).IsAssignableFrom(type) || type.IsArray || type.IsClass;
            Object o = v as Object;
            if (o != null)
            {
                Object mapped;
                if (map.TryGetValue(o, out mapped)) result = mapped;
                return true;
            }
            if (type.IsArray)
            {
                Array a = (Array)v;
                Array n = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e;
                    CopyValue(a.GetValue(i), type.GetElementType(), map, out e);
                    n.SetValue(e, i);
                }
                result = n;
                return true;
            }
            if (type.IsGenericType)
            {
                if (type.GetGenericTypeDefinition() != typeof(List<>)) return false;
                IList l = (IList)Activator.CreateInstance(type);
                Type et = type.GetGenericArguments()[0];
                foreach (object e in (IList)v)
                {
                    object ne;
                    CopyValue(e, et, map, out ne);
                    l.Add(ne);
                }
                result = l;
                return true;
            }
            if (type.IsValueType || type == typeof(string)) return true;
            // A [Serializable] class value is passed over as the same instance, so original and
            // copy share it, and a null one stays null. Unity's serializer gives the copy its own
            // new instance.
            return type.IsSerializable;
        }
    }
}

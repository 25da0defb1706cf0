// Stand-in for the game engine: input state that the host sets. The Down forms are true in the first
// frame a key or button is held.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static HashSet<string> held = new HashSet<string>(), heldBefore = new HashSet<string>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;

        /// <summary>Host: holds or releases a key.</summary>
        public static void SetKey(KeyCode key, bool down) { Set("key:" + key, down); }
        /// <summary>Host: holds or releases a named button (Fire, Jump, ...).</summary>
        public static void SetButton(string name, bool down) { Set("button:" + name, down); }
        /// <summary>Host: sets a named axis (Horizontal, Mouse X, ...).</summary>
        public static void SetAxis(string name, float value) { axes[name] = value; }
        /// <summary>Host: releases everything.</summary>
        public static void Clear() { held.Clear(); heldBefore.Clear(); axes.Clear(); }

        static void Set(string id, bool down) { if (down) held.Add(id); else held.Remove(id); }
        static bool Down(string id) { return held.Contains(id) && !heldBefore.Contains(id); }
        internal static void EndFrame() { heldBefore = new HashSet<string>(held); }

        public static bool GetKey(KeyCode key) { return held.Contains("key:" + key); }
        public static bool GetKeyDown(KeyCode key) { return Down("key:" + key); }
        public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
        public static bool GetKey(string name) { return GetKey(Parse(name)); }
        static KeyCode Parse(string name)
        {
            if (name.Length == 1 && char.IsDigit(name[0])) return (KeyCode)System.Enum.Parse(typeof(KeyCode), "Alpha" + name);
            return (KeyCode)System.Enum.Parse(typeof(KeyCode), name, true);
        }
        public static bool GetButton(string name) { return held.Contains("button:" + name); }
        public static bool GetButtonDown(string name) { return Down("button:" + name); }
        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0; }
        public static float GetAxisRaw(string name) { return GetAxis(name); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
    }
}

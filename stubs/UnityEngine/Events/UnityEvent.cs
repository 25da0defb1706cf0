// Stand-in for the game engine: a list of handlers called by Invoke.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
    }
}

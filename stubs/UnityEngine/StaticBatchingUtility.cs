// Stand-in for the game engine: batching is a drawing step; the roots it is given are recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class StaticBatchingUtility
    {
        public static List<GameObject> combined = new List<GameObject>();

        public static void Combine(GameObject root) { combined.Add(root); }
    }
}

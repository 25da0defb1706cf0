// Stand-in for the game engine: layer names from the project settings that the host sets.
namespace UnityEngine
{
    public struct LayerMask
    {
        public static string[] names = new string[32];

        public static int NameToLayer(string name) { return System.Array.IndexOf(names, name); }
        public static string LayerToName(int layer) { return names[layer] ?? string.Empty; }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }
}

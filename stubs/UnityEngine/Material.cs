// Stand-in for the game engine: a material (recorded only).
namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        public int passes;

        public Material(string name) { this.name = name; }

        public bool SetPass(int pass) { passes++; return true; }
    }
}

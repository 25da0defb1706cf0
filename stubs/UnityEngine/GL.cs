// Stand-in for the game engine: immediate drawing; the line vertices and their colours are recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GL
    {
        public const int LINES = 1;
        public static List<Vector3> vertices = new List<Vector3>();
        public static List<Color> colors = new List<Color>();
        public static Color color;

        public static void Begin(int mode) { vertices.Clear(); colors.Clear(); }
        public static void End() { }
        public static void Color(Color c) { color = c; }
        public static void Vertex(Vector3 v) { vertices.Add(v); colors.Add(color); }
    }
}

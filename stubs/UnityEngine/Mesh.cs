// Stand-in for the game engine: mesh data (recorded only).
namespace UnityEngine
{
    public class Mesh : Object
    {
        /// <summary>
        /// These are plain fields here, so changing vertices[i] alters the mesh itself; Unity's
        /// getters return copies.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public Color[] colors = new Color[0];

        internal Mesh Copy()
        {
            return new Mesh { name = name, vertices = (Vector3[])vertices.Clone(), uv = (Vector2[])uv.Clone(), triangles = (int[])triangles.Clone(), colors = (Color[])colors.Clone() };
        }
    }
}

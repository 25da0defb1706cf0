// Stand-in for the game engine: holds a mesh; mesh gives this filter its own copy, as in the engine.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        [SerializeField] public Mesh sharedMesh;
        Mesh own;

        public Mesh mesh
        {
            get
            {
                if (own == null || !ReferenceEquals(own, sharedMesh))
                {
                    own = sharedMesh == null ? new Mesh() : sharedMesh.Copy();
                    sharedMesh = own;
                }
                return own;
            }
            set { own = value; sharedMesh = value; }
        }
    }
}

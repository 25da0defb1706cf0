// Stand-in for the game engine: draws a mesh (recorded only).
namespace UnityEngine
{
    public class MeshRenderer : Renderer { }
}

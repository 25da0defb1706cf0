// Stand-in for the game engine: a box collider.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        [SerializeField] public Vector3 size = Vector3.one;

        internal override Vector3 LocalSize { get { return size; } }
    }
}

// Stand-in for the game engine: a sphere collider, hit as its bounding box.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        [SerializeField] public float radius = 0.5f;

        internal override Vector3 LocalSize { get { return Vector3.one * radius * 2; } }
    }
}

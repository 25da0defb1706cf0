// Stand-in for the game engine: an upright capsule collider, hit as its bounding box.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        [SerializeField] public float radius = 0.5f;
        [SerializeField] public float height = 2f;

        internal override Vector3 LocalSize { get { return new Vector3(radius * 2, Mathf.Max(height, radius * 2), radius * 2); } }
    }
}

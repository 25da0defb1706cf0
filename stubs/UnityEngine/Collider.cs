// Stand-in for the game engine: the base of the colliders; a collider is its world-aligned box.
namespace UnityEngine
{
    public class Collider : Behaviour
    {
        [SerializeField] public Vector3 center;

        internal virtual Vector3 LocalSize { get { return Vector3.zero; } }

        internal bool solid { get { return live && enabled && awoken; } }

        internal void WorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 h = LocalSize * 0.5f;
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
        }
    }
}

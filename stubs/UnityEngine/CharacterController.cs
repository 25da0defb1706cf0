// Stand-in for the game engine: moves an upright capsule axis by axis and stops it at box colliders.
namespace UnityEngine
{
    public class CharacterController : Collider
    {
        [SerializeField] public float radius = 0.5f;
        [SerializeField] public float height = 2f;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        internal override Vector3 LocalSize { get { return new Vector3(radius * 2, height, radius * 2); } }

        public void Move(Vector3 motion)
        {
            Vector3 min, max, moved = Vector3.zero;
            WorldBox(out min, out max);
            bool grounded = false;
            for (int a = 0; a < 3; a++)
            {
                float d = motion[a];
                if (d == 0) continue;
                float allowed = Physics.Sweep(this, min, max, a, d);
                if (allowed != d && a == 1 && d < 0) grounded = true;
                min[a] += allowed;
                max[a] += allowed;
                moved[a] = allowed;
            }
            transform.position += moved;
            isGrounded = grounded;
            velocity = Time.deltaTime > 0 ? moved / Time.deltaTime : Vector3.zero;
        }
    }
}

// Stand-in for the game engine: a body that the fixed step moves by its velocity (and gravity), and
// that calls OnCollisionEnter when it runs into a box collider.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        [SerializeField] public Vector3 velocity;
        [SerializeField] public Vector3 angularVelocity;
        [SerializeField] public bool useGravity = true;
        [SerializeField] public bool isKinematic;
        [SerializeField] public float mass = 1;
        [SerializeField] public RigidbodyInterpolation interpolation;
        internal bool touching;

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        /// <summary>
        /// Velocity changes at once, even when the body is kinematic; Unity applies the force at
        /// the next physics step and skips kinematic bodies.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
        /// <summary>
        /// The position is ignored, so no torque results, unlike Unity.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { AddForce(force, mode); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            // Other force modes do nothing here, unlike Unity.
            if (mode == ForceMode.VelocityChange) angularVelocity += transform.TransformDirection(torque);
        }

        internal void Step(float dt)
        {
            if (isKinematic) return;
            if (useGravity) velocity += Physics.gravity * dt;
            Vector3 step = velocity * dt;
            Collider own = GetComponent<Collider>();
            Vector3 min, max;
            if (own != null && own.enabled) own.WorldBox(out min, out max);
            else min = max = transform.position;
            Collider hit = Physics.Overlap(this, min + step, max + step);
            if (hit != null)
            {
                if (!touching)
                {
                    touching = true;
                    Collision col = new Collision(velocity, hit);
                    foreach (Component c in gameObject.components.ToArray()) EngineHost.Send(c, "OnCollisionEnter", col);
                }
                velocity = Vector3.zero;
                return;
            }
            touching = false;
            transform.position += step;
            if (angularVelocity != Vector3.zero)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * Mathf.Rad2Deg * dt, angularVelocity) * transform.rotation;
        }
    }
}

// Stand-in for the game engine: what OnCollisionEnter is told.
namespace UnityEngine
{
    /// <summary>
    /// Holds only the relative velocity and the collider hit; Unity's Collision also gives contacts
    /// and impulse.
    /// </summary>
    public class Collision
    {
        public Vector3 relativeVelocity { get; private set; }
        public Collider collider { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }

        internal Collision(Vector3 relativeVelocity, Collider collider)
        {
            this.relativeVelocity = relativeVelocity;
            this.collider = collider;
        }
    }
}

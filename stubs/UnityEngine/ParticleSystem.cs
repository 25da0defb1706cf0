// Stand-in for the game engine: particles are counted, not simulated or drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] internal bool emissionEnabled = true;
        public int emitted;

        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
        }

        public EmissionModule emission { get { return new EmissionModule { system = this }; } }

        public void Emit(int count) { emitted += count; }
    }
}

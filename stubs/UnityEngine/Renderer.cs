// Stand-in for the game engine: a renderer records what it is given; nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Behaviour
    {
        [SerializeField] public Material sharedMaterial;
        [SerializeField] public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;

        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
    }
}

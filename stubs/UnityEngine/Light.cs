// Stand-in for the game engine: a light (recorded only).
namespace UnityEngine
{
    public class Light : Behaviour
    {
        [SerializeField] public LightShadows shadows;
    }
}

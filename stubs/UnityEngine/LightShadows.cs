// Stand-in for the game engine: a light's shadow kind.
namespace UnityEngine
{
    public enum LightShadows { None, Hard, Soft }
}

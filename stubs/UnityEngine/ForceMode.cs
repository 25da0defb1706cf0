// Stand-in for the game engine: how a force is applied.
namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
}

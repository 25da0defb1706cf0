// Stand-in for the game engine: drawing smoothing of a body (recorded only).
namespace UnityEngine
{
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
}

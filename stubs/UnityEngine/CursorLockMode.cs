// Stand-in for the game engine: how the cursor is held.
namespace UnityEngine
{
    public enum CursorLockMode { None, Locked, Confined }
}

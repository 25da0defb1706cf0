// Stand-in for the game engine: the mouse cursor's state (recorded only).
namespace UnityEngine
{
    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }
}

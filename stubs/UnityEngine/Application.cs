// Stand-in for the game engine: the running program; the host sets persistentDataPath.
namespace UnityEngine
{
    public static class Application
    {
        public static bool isEditor { get { return false; } }
        public static string persistentDataPath = System.IO.Path.GetTempPath();
    }
}

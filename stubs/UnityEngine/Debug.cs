// Stand-in for the game engine: the log writes a line; drawing calls do nothing.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { System.Console.WriteLine(message); }
        public static void LogWarning(object message) { System.Console.WriteLine(message); }
        public static void LogError(object message) { System.Console.Error.WriteLine(message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }
}

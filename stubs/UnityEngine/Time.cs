// Stand-in for the game engine: frame and fixed-step time, set by EngineHost.Frame.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float unscaledDeltaTime;
        public static float fixedDeltaTime = 0.02f;
        public static float time;
        public static float timeScale = 1f;
        public static int frameCount;
    }
}

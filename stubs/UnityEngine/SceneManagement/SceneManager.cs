// Stand-in for the game engine: loads a scene at the end of the frame through the builder that the
// host registered with EngineHost.AddScene.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { EngineHost.RequestScene(sceneName); }
    }
}

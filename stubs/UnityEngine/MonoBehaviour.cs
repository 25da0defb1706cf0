// Stand-in for the game engine: the base of the game's scripts. Their messages (Awake, Start, Update,
// ...) are called by name, private ones included.
namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }
    }
}

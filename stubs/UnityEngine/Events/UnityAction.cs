// Stand-in for the game engine: a handler with no arguments.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

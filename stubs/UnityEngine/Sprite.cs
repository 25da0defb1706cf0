// Stand-in for the game engine: a picture (a blank placeholder).
namespace UnityEngine
{
    public class Sprite : Object { }
}

// Stand-in for the game engine: a UI picture.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        [SerializeField] public Sprite sprite;
    }
}

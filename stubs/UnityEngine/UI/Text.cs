// Stand-in for the game engine: a UI label.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] public string text = string.Empty;
    }
}

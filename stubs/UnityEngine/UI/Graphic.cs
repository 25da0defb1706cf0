// Stand-in for the game engine: a UI element with a colour (recorded, not drawn).
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] public Color color = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }
}

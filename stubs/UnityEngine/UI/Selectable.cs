// Stand-in for the game engine: a UI element that can hold the focus.
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public static Selectable focused;
        [SerializeField] public bool interactable = true;

        public void Select() { focused = this; }
    }
}

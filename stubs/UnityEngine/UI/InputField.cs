// Stand-in for the game engine: a text field; the host types into text.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [SerializeField] public string text = string.Empty;

        public bool isFocused { get { return ReferenceEquals(focused, this); } }

        public void ActivateInputField() { Select(); }
    }
}

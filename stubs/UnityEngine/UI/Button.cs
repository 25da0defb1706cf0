// Stand-in for the game engine: a button; a click is onClick.Invoke().
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

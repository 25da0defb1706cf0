// Stand-in for the game engine: a slider.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] public float value;
    }
}

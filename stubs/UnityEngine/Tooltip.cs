// Stand-in for the game engine: an editor tooltip for a field.
namespace UnityEngine
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class Tooltip : System.Attribute
    {
        public readonly string tooltip;

        public Tooltip(string tooltip) { this.tooltip = tooltip; }
    }
}

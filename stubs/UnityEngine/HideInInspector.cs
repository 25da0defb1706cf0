// Stand-in for the game engine: hides a field in the editor; it is still stored and copied.
namespace UnityEngine
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class HideInInspector : System.Attribute { }
}

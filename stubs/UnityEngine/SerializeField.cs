// Stand-in for the game engine: marks a private field that the engine stores and copies.
namespace UnityEngine
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SerializeField : System.Attribute { }
}

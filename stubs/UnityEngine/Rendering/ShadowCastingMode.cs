// Stand-in for the game engine: how a renderer casts shadows (recorded only).
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

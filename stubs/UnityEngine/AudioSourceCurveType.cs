// Stand-in for the game engine: which curve of a source.
namespace UnityEngine
{
    public enum AudioSourceCurveType { CustomRolloff, SpatialBlend, ReverbZoneMix, Spread }
}

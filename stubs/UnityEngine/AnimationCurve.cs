// Stand-in for the game engine: a curve that evaluates linearly between its keys.
namespace UnityEngine
{
    [System.Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
        {
            return new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        }

        public float Evaluate(float t)
        {
            if (keys == null || keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (t <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    float span = b.time - a.time;
                    return span <= 0 ? b.value : a.value + (b.value - a.value) * (t - a.time) / span;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}

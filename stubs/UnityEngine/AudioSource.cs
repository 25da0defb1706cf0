// Stand-in for the game engine: plays nothing; isPlaying holds from Play until the clip's length has
// passed, unless it loops.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] public AudioClip clip;
        [SerializeField] public float volume = 1;
        [SerializeField] public float pitch = 1;
        [SerializeField] public bool loop;
        [SerializeField] public float spatialBlend = 1;
        [SerializeField] public float maxDistance = 500;
        [SerializeField] public AnimationCurve rolloff = AnimationCurve.Linear(0, 1, 1, 0);
        bool playing;
        float startTime;

        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Time.time - startTime < clip.length); }
        }

        public void Play() { playing = true; startTime = Time.time; }
        public void Stop() { playing = false; }

        public AnimationCurve GetCustomCurve(AudioSourceCurveType type) { return rolloff; }
    }
}

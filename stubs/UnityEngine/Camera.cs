// Stand-in for the game engine: a camera. Nothing is drawn; each enabled camera gets OnPreCull on its
// object and OnRenderObject everywhere with Camera.current set.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] public float fieldOfView = 60;
        [SerializeField] public Rect rect = new Rect(0, 0, 1, 1);
        [SerializeField] public float depth;

        public static Camera current;

        public static Camera main
        {
            get
            {
                foreach (Component c in EngineHost.components)
                {
                    Camera cam = c as Camera;
                    if (cam != null && cam.live && cam.enabled && cam.tag == "MainCamera") return cam;
                }
                return null;
            }
        }
    }
}

/*
 * Before this camera culls, has each laser check visibility against the camera and each pickup
 * against pid.
 */
using UnityEngine;

public class CustomCuller : MonoBehaviour
{
    public int pid;
    private Camera cam;

    private void Awake()
    {
        cam = GetComponent<Camera>();
    }

    private void OnPreCull()
    {
        foreach (var laser in Laserline2.list)
        {
            laser.CheckVisibility(cam);
        }
        foreach (var pickup in Pickup.list)
        {
            // Pickups get only the pid number, not the camera.
            pickup.CheckVisibility(pid);
        }
    }
}

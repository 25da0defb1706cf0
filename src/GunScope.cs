/*
 * Adds a zoom scope to a gun. A rising edge on the secondary trigger toggles zoom. While zoomed,
 * the scroll wheel or the alt buttons multiply or divide the target zoom by zoomStep within its
 * limits. FixedUpdate eases the shown zoom toward the target, and Update passes it to the
 * soldier's SoldierCamera. While zoomed, particles are turned off and the gun mesh only casts
 * shadows.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class GunScope : MonoBehaviour
{
	public float zoomStep = 2;
	public float zoomSmoothFactor = 0.1f;
	public float zoomMin = 2;
	public float zoomMax = 32;

	Gun gun;
	SoldierCamera cam;
	[HideInInspector]
	public bool zooming;
	float zoomTrue;
	float zoomSmooth;
	MeshRenderer rndr;
	/// <summary>
	/// Holds last frame's trigger state so that holding the button toggles zoom only once.
	/// </summary>
	bool ptrigger;

	void Start()
	{
		rndr = GetComponent<MeshRenderer>();
		gun = GetComponent<Gun>();
		cam = gun.soldier.GetComponent<SoldierCamera>();
		zooming = false;
		zoomTrue = zoomMin;
		zoomSmooth = zoomTrue;
	}

	void FixedUpdate()
	{
		// zoom smooth
		if (Mathf.Abs(zoomSmooth - zoomTrue) < 0.1f)
			zoomSmooth = zoomTrue;
		else
			zoomSmooth = Mathf.Lerp(zoomSmooth, zoomTrue, zoomSmoothFactor);
	}
	
	void Update()
	{
		if (Globals.paused || Globals.is2D || !cam)
			return;

		// toggle zoom on secondary fire
		if (gun.triggerSec && !ptrigger)
			zooming = !zooming;
		ptrigger = gun.triggerSec;
		gun.noParticles = zooming;
		rndr.enabled = true;
		if (!zooming)
			rndr.shadowCastingMode = ShadowCastingMode.On;
		else
			rndr.shadowCastingMode = ShadowCastingMode.ShadowsOnly;

		// cam
		if (!zooming)
		{
			cam.SetScope(1);
			return;
		}

		// zoom
		if (Input.GetAxis("Mouse ScrollWheel") > 0 || Input.GetButtonDown("Wheel Alt Up"))
			zoomTrue = Mathf.Min(zoomMax, zoomTrue * zoomStep);
		else if (Input.GetAxis("Mouse ScrollWheel") < 0 || Input.GetButtonDown("Wheel Alt Down"))
			zoomTrue = Mathf.Max(zoomMin, zoomTrue / zoomStep);

		cam.SetScope(zoomSmooth);
	}

	/// <summary>
	/// Drops to the unzoomed state at once. zoomTrue and zoomSmooth are kept, so the next toggle
	/// resumes the last zoom level.
	/// </summary>
	public void Unzoom()
	{
		if (!cam)
			return;

		zooming = false;
		gun.noParticles = zooming;
		rndr.enabled = !zooming;
		if (!zooming)
			rndr.shadowCastingMode = ShadowCastingMode.On;
		else
			rndr.shadowCastingMode = ShadowCastingMode.ShadowsOnly;
		cam.SetScope(1);
	}
}

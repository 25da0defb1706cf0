using UnityEngine;

/// <summary>
/// Follows the soldier with its camera: over the shoulders in 3D, from the side in 2D, with the
/// explosion shake and the scope's zoom.
/// </summary>
public class SoldierCamera : MonoBehaviour {
	public const float oscillationDecay = 3.0f;
	public const float oscillationStrength = 1.0f;
	public static Vector3 offset3d = new Vector3(1.5f, 1.0f, -6.0f);
	public static Vector3 offset2d = new Vector3(0, 2.0f, -60.0f);

	public Transform camtr;
	[HideInInspector]
	public Camera cam;
	[HideInInspector]
	public float oscillation;
	[HideInInspector]
	public float scope = 1;
	public float defaultFov = 60;

	private Soldier soldier;
	private Transform shoulders;

	void Awake () {
		soldier = GetComponent<Soldier>();
		shoulders = transform.Find("body/shoulders");
		if(camtr) cam = camtr.GetComponent<Camera>();
	}

	void LateUpdate () {
		if(Globals.paused || !camtr || !soldier.isPlayer) return;
		if(Globals.is2D) {
			camtr.position = transform.position + offset2d;
			camtr.rotation = Quaternion.identity;
		} else {
			camtr.position = shoulders.TransformPoint(offset3d / shoulders.lossyScale.y);
			camtr.rotation = shoulders.rotation;
		}
		if(oscillation > 0) {
			camtr.position += Random.insideUnitSphere * oscillation * oscillationStrength;
			oscillation = Mathf.MoveTowards(oscillation, 0, oscillationDecay * Time.deltaTime);
		}
	}

	public void SetScope (float zoom) {
		scope = zoom;
		if(cam) cam.fieldOfView = defaultFov / zoom;
		if(Globals.me.scopeParent && soldier.isPlayer) Globals.me.scopeParent.SetActive(zoom > 1);
	}

	//a cloned local player takes its own split-screen camera
	public void Reassign () {
		camtr = PlayerUI.me.mpCamera[soldier.playerInd].transform;
		cam = camtr.GetComponent<Camera>();
	}
}

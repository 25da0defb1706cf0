using UnityEngine;

/// <summary>
/// Turns the soldier (yaw) and its shoulders (pitch): with the mouse for a player on the standard
/// controls, and toward a point for the bots through AimTo.
/// </summary>
public class MouseLook : MonoBehaviour {
	public float sensitivity = 3.0f;
	public float minPitch = -80.0f;
	public float maxPitch = 80.0f;

	private Soldier soldier;
	private Transform shoulders;
	private float pitch;

	void Awake () {
		soldier = GetComponent<Soldier>();
		shoulders = transform.Find("body/shoulders");
	}

	void Update () {
		if(Globals.paused || !soldier.isPlayer || soldier.deadState) return;
		if(Globals.is2D) {
			//in 2D the soldier faces the way it walks
			float h = soldier.con.m_Input.x;
			if(h != 0) transform.rotation = Quaternion.Euler(0, h > 0 ? 90 : -90, 0);
			return;
		}
		if(!soldier.con.standardControls || Controller.anyDialogs) return;
		transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivity, 0);
		SetPitch(pitch - Input.GetAxis("Mouse Y") * sensitivity);
	}

	void SetPitch (float p) {
		pitch = Globals.ClampAngle(p, minPitch, maxPitch);
		shoulders.localRotation = Quaternion.Euler(pitch, 0, 0);
	}

	//signed shortest turn from b to a, in degrees
	public static float angle_difference (float a, float b) {
		return Mathf.DeltaAngle(b, a);
	}

	public void AimTo (Vector3 point, float maxDegrees) {
		Vector3 dir = point - shoulders.position;
		if(dir.sqrMagnitude < 0.0001f) return;
		float yaw = transform.eulerAngles.y;
		float targetYaw = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
		if(Globals.is2D) targetYaw = dir.x >= 0 ? 90 : -90;
		float dy = angle_difference(targetYaw, yaw);
		transform.rotation = Quaternion.Euler(0, yaw + Mathf.Clamp(dy, -maxDegrees, maxDegrees), 0);
		float flat = Mathf.Sqrt(dir.x * dir.x + dir.z * dir.z);
		float targetPitch = -Mathf.Atan2(dir.y, flat) * Mathf.Rad2Deg;
		SetPitch(pitch + Mathf.Clamp(targetPitch - pitch, -maxDegrees, maxDegrees));
	}
}

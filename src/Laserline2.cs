/*
 * Draws a laser sight. Each Update casts forward up to the initial z scale, stretches the
 * transform to the hit distance, and puts the point marker at the hit. It also turns the line
 * strip about its axis to face the main camera and stretches the UVs so the texture tiles with
 * length. Before casting it toggles every soldier's body collider so the ray passes through the
 * owner, the dead and teammates. Enabled lasers sit in the static list, and CheckVisibility can
 * limit line and point to given cameras.
 */
using UnityEngine;
using System.Collections.Generic;

public class Laserline2 : MonoBehaviour
{
	public static List<Laserline2> list = new List<Laserline2>();
	public float laserStart = 0.2f;
	public GameObject point;
	Vector3 initScale;
	Transform line;
	Soldier soldier;
	public Camera exclusiveCamera;
	public Camera exclusiveDecalCamera;
	Vector2[] uv = new Vector2[4];
	MeshRenderer[] mr = new MeshRenderer[2];

	void Awake()
	{
		line = transform.GetChild(0);

		mr[0] = line.GetComponent<MeshRenderer>();
		mr[1] = point.GetComponent<MeshRenderer>();

		initScale = transform.localScale;
		uv = line.GetComponent<MeshFilter>().mesh.uv;
		// The start of the texture is shifted back by laserStart; the far end u is set per frame
		// as length × 0.1, so a 25-unit beam gets u = 2.5.
		uv[0].x = -laserStart;
		uv[3].x = -laserStart;
		soldier = transform.parent.parent.parent.parent.GetComponent<Soldier>(); // Laser REF > Laser2 REF > GunREF > MODEL > Soldier
	}

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	void Update()
	{
		if (Globals.paused)
			return;

		Refresh();
	}

	public void Refresh()
	{
		// character colliders
		foreach (Soldier soldier in Soldier.list)
		{
			CapsuleCollider col = soldier.bodyCol;
			if (soldier.deadState)
				col.enabled = false;
			else
				col.enabled = soldier.team == 0 || soldier.team != this.soldier.team; // false for friendlies
		}

		// disable self collider
		// The owner's own collider is turned off so the ray does not stop on the carrier.
		soldier.bodyCol.enabled = false;

		// scale
		Vector3 scale = initScale;
		RaycastHit rh;
		if (Physics.Raycast(transform.position, transform.forward, out rh, initScale.z, Globals.layermask))
		{
			scale.z = rh.distance;
			// The point is hidden for hits within 1 unit.
			point.SetActive(rh.distance > 1);
			point.transform.position = transform.position + transform.forward * scale.z;
		}
		else
		{
			point.SetActive(false);
		}
		transform.localScale = scale;

		// laser points to camera
		Vector3 dif = Globals.me.mainCamTr.position - transform.position;
		// Dropping the local z keeps the strip turning only about its forward axis toward the
		// camera.
		dif = transform.InverseTransformDirection(dif);
		dif.z = 0;
		line.LookAt(line.position + transform.TransformDirection(dif), transform.forward);

		// uv
		uv[1].x = scale.z * 0.1f;
		uv[2].x = scale.z * 0.1f;
		line.GetComponent<MeshFilter>().mesh.uv = uv;
	}

	public void CheckVisibility(Camera cam)
	{
		// Without an exclusive camera, the renderers are left as they are.
		if (exclusiveCamera)
		{
			mr[0].enabled = cam == exclusiveCamera;
			mr[1].enabled = cam == exclusiveDecalCamera;
		}
	}
}

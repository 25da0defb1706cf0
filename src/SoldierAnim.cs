/*
 * Each unpaused frame advances the reload and kickback timers, then blends the body's local pose
 * from the stand, crouch, jump and fall poses kept on Globals. Controller and the guns set the
 * blend fields and start the timers, which this script only reads. Recolor paints every child mesh
 * in the soldier's team colour through ApplyColor. Awake needs a shoulders child and a parent
 * holding Soldier and CharacterController.
 */
using UnityEngine;

/// <summary>
/// The body's pose, reload timing and colours. Controller and the guns write the blends; the pose is
/// only drawn.
/// </summary>
public class SoldierAnim : MonoBehaviour {
	public const float reloadDuration = 1.5f;
	public const float kickbackDuration = 0.15f;

	[HideInInspector]
	public float reloadDelta;
	[HideInInspector]
	public float kickback;
	[HideInInspector]
	public float walkTowards;
	[HideInInspector]
	public float walkBlend;
	[HideInInspector]
	public float airBlend;
	[HideInInspector]
	public float crouching;
	[HideInInspector]
	public float sprinting;
	[HideInInspector]
	public Transform shoulderstr;
	public bool leftHanded;
	[HideInInspector]
	public Vector3 handPrimary;
	[HideInInspector]
	public Vector3 handSecondary;
	[HideInInspector]
	public float kickbackAmount;

	public static Color[] teamColors = new Color[]{ new Color(0.8f,0.8f,0.8f), new Color(0.2f,0.4f,1), new Color(1,0.25f,0.2f) };
	public static Color skinColor = new Color(1, 0.8f, 0.6f);

	private Soldier soldier;
	private CharacterController cc;

	void Awake () {
		shoulderstr = transform.Find("shoulders");
		soldier = transform.parent.GetComponent<Soldier>();
		cc = transform.parent.GetComponent<CharacterController>();
	}

	void Update () {
		if(Globals.paused) return;
		if(reloadDelta > 0) {
			// A reloadDelta of 1 runs out after reloadDuration seconds, and only on reaching 0 are
			// the gun reloaded and the sound played.
			reloadDelta -= Time.deltaTime / reloadDuration;
			if(reloadDelta <= 0) {
				reloadDelta = 0;
				if(soldier.gunholder.gun) soldier.gunholder.gun.Reload();
				soldier.au.clip = Globals.me.reloadSound;
				soldier.au.Play();
			}
		}
		if(kickback > 0) {
			// Counts up from any positive start; Sin(PI * kickback) pushes the body back furthest,
			// by kickbackAmount, at 0.5, and back to rest at 1.
			kickback += Time.deltaTime / kickbackDuration;
			if(kickback >= 1) kickback = 0;
		}
		//pose: crouch over stand, then jump or fall over that while in the air
		Vector3[] air = cc.velocity.y > 0 ? Globals.me.pose_jump : Globals.me.pose_fall;
		// Index 0 is the position and index 1 the Euler angles; crouching 0.5 with airBlend 0
		// gives the midpoint of stand and crouch.
		Vector3 pos = Vector3.Lerp(Vector3.Lerp(Globals.me.pose_stand[0], Globals.me.pose_crouch[0], crouching), air[0], airBlend);
		Vector3 rot = Vector3.Lerp(Vector3.Lerp(Globals.me.pose_stand[1], Globals.me.pose_crouch[1], crouching), air[1], airBlend);
		transform.localPosition = pos + Vector3.back * kickbackAmount * Mathf.Sin(Mathf.PI * kickback);
		transform.localEulerAngles = rot;
	}

	public void Recolor () {
		foreach(MeshFilter mf in GetComponentsInChildren<MeshFilter>(true)) ApplyColor(mf, soldier.team, false);
	}

	public static void ApplyColor (MeshFilter mf, int team, bool skin) {
		Mesh m = mf.mesh;
		// The team is clamped, so a team above 2 is painted red and one below 0 grey.
		Color c = skin ? skinColor : teamColors[Mathf.Clamp(team, 0, teamColors.Length - 1)];
		Color[] cols = new Color[m.vertices.Length];
		for(int i = 0; i < cols.Length; i++) cols[i] = c;
		m.colors = cols;
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the bots' waypoint graph from the loaded map's blocks: points where a soldier can stand,
/// linked when near, within a jump up or a drop down, and the way between them is clear.
/// </summary>
public class AIOutliner : MonoBehaviour {
	public static AIOutliner me;
	public static List<Vector3> waypoint = new List<Vector3>();
	public static List<int>[] paths = new List<int>[0];
	public static List<Pickup>[] waypointPickups = new List<Pickup>[0];
	public static bool hasWaypoints;

	public const float spacing = 10.0f;		//distance between points on a block's top
	public const float standHeight = 4.0f;		//a standing soldier's centre above its feet
	public const float linkDist = 15.0f;
	public const float jumpHeight = 25.0f;
	public const float dropHeight = 60.0f;

	public GameObject loader;		//shown while the bots are tested
	public bool testing;

	void Awake () {
		me = this;
	}

	public void Build () {
		waypoint.Clear();
		foreach(Block b in Block.list) {
			Vector3 min = b.transform.position - b.transform.localScale * 0.5f;
			Vector3 max = b.transform.position + b.transform.localScale * 0.5f;
			float zFrom = min.z + Mathf.Min(spacing, max.z - min.z) * 0.5f;
			if(Globals.is2D) {
				if(min.z > 0 || max.z < 0) continue;
				zFrom = 0;
			}
			for(float x = min.x + Mathf.Min(spacing, max.x - min.x) * 0.5f; x < max.x; x += spacing) {
				for(float z = zFrom; z < max.z || z == zFrom; z += spacing) {
					Vector3 floor = new Vector3(x, max.y + 0.1f, z);
					Vector3 p = floor + Vector3.up * standHeight;
					if(!Inside(floor) && !Inside(p) && !Physics.Raycast(floor, Vector3.up, standHeight * 2, 1 << Globals.blockLayer)) waypoint.Add(p);
					if(Globals.is2D) break;
				}
			}
		}
		paths = new List<int>[waypoint.Count];
		waypointPickups = new List<Pickup>[waypoint.Count];
		for(int i = 0; i < waypoint.Count; i++) {
			paths[i] = new List<int>();
			waypointPickups[i] = new List<Pickup>();
		}
		for(int i = 0; i < waypoint.Count; i++) {
			for(int j = 0; j < waypoint.Count; j++) {
				Vector3 d = waypoint[j] - waypoint[i];
				if(i == j || d.x * d.x + d.z * d.z > linkDist * linkDist || d.y > jumpHeight || d.y < -dropHeight) continue;
				if(Way(waypoint[i], waypoint[j])) paths[i].Add(j);
			}
		}
		hasWaypoints = waypoint.Count > 0;
		foreach(Pickup p in Pickup.list) p.RenewWaypoint();
	}

	//the way a soldier goes from a to b: on at a's height, then a drop falls at b and a climb goes up at
	//the face it meets, so the way passes over the block being climbed and not through it
	static bool Way (Vector3 a, Vector3 b) {
		Vector3 on = new Vector3(b.x, a.y, b.z);
		RaycastHit hit;
		if(b.y > a.y && Physics.Raycast(a, on - a, out hit, (on - a).magnitude, 1 << Globals.blockLayer)) on = a + (on - a).normalized * (hit.distance - 1);
		Vector3 up = new Vector3(on.x, b.y, on.z);
		return AIController.LOS(a, on) && AIController.LOS(on, up) && AIController.LOS(up, b);
	}

	static bool Inside (Vector3 p) {
		foreach(Block b in Block.list) {
			Vector3 d = p - b.transform.position;
			Vector3 h = b.transform.localScale * 0.5f;
			if(Mathf.Abs(d.x) < h.x && Mathf.Abs(d.y) < h.y && Mathf.Abs(d.z) < h.z) return true;
		}
		return false;
	}
}

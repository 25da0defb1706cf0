/*
 * Registers spawn points in a global list and in a per-team list indexed by team, skipping points
 * parented to the clipboard or marked as ghost map objects. The mesh is shown only while the map
 * editor is editing.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnPoint : MonoBehaviour {
	public static List<SpawnPoint> list = new List<SpawnPoint>();
	public static List<SpawnPoint>[] group = new List<SpawnPoint>[]{
		new List<SpawnPoint>(), //NEUTRAL
		new List<SpawnPoint>(), //TEAM_FFA
		new List<SpawnPoint>(), //TEAM_CTF
	};
	public int team;
	// Use this for initialization
	void Start () {
		Visibility();
		if ( transform.parent == Clipboard.me.transform ) {
			return;
		}
		MapObject mo = GetComponent<MapObject>();
		if ( mo && mo.isGhost ) {
			return;
		}
		list.Add( this );
		// team must be 0, 1 or 2 to index group.
		group[team].Add ( this );
	}
	private void OnDestroy() {
		list.Remove ( this );
		// This also runs for points that were never added, where Remove finds nothing.
		group[team].Remove ( this );
	}
	public void Visibility () {
		GetComponent<MeshRenderer>().enabled = MapEditor.editing;
	}
}

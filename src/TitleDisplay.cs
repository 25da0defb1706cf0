/*
 * Runs a title-screen demo: Start loads a map from an embedded asset, then Update hides the editor
 * canvas, spawns AI soldiers once spawn points exist, and from then on orbits the camera around
 * focusPoint. While orbiting, it re-arms each soldier that comes back from death with a random
 * gun. canStart and canSpawn step Update through these phases in order, so each phase takes at
 * least one frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class TitleDisplay : MonoBehaviour {
	public TextAsset loadOnStart;
	public int maxSoldiers = 8;
	public Vector3 focusPoint;
	public float distFromCenter = 100;
	private Vector3 baseVec = new Vector3(0,0.75f,-1);
	public float oscAmp = 30f;
	public float oscFrq = 0.05f;
	public float ampOscAmp = 10f;
	public float ampOscFrq = 0.01f;

	private float baseTime;
	private Transform camtr;
	private bool canStart = false;
	private bool canSpawn = false;
	private List<Soldier> dead = new List<Soldier>();
	
	public GameObject[] guns;
	// Use this for initialization
	void Start () {
		Globals.mode = -1;
		camtr = Camera.main.transform;
		// With no asset, canStart stays false, so Update only ever orbits the camera.
		if ( !loadOnStart ) {
			return;
		}
		MemoryStream ms = new MemoryStream( loadOnStart.bytes );
		MapSaveLoad.LoadMapStream( ms, false );
		baseTime = Time.time;
		loadOnStart = null;
		canStart = true;
	}
	
	// Update is called once per frame
	void Update () {
		if ( canStart ) {
			MapEditor.me.mainCanvas.SetActive(false);
			canSpawn = true;
			canStart = false;
		}
		else if ( canSpawn && SpawnPoint.list.Count > 0 ) {
			// Half the spawn points rounded up, capped at maxSoldiers: 5 points give 3 soldiers,
			// and 20 give 8 by default.
			int amt = Mathf.Min( Mathf.CeilToInt( SpawnPoint.list.Count*0.5f ), maxSoldiers); 
			for ( int i = 0; i < amt; i++ ){
				GameObject newOne = Instantiate( Globals.me.defaultSoldier );
				Soldier sol = newOne.GetComponent<Soldier>();
				sol.isPlayer = false;
				sol.team = 0;
				// New soldiers start in dead so that their first revival counts as a return and
				// gives them a gun.
				dead.Add( sol );
				SoldierDeath death = sol.death;
				death.beginAsGhost = false;
			}
			Globals.curGameMode = 0;
			canSpawn = false;
			// baseTime is reset so the camera oscillation starts at phase zero after spawning.
			baseTime = Time.time;
		}
		else {
			// The camera yaw swings sinusoidally by oscAmp degrees, and its distance from
			// focusPoint varies around distFromCenter by ampOscAmp. 6.28 approximates two pi, so
			// oscFrq and ampOscFrq are in cycles per second.
			Vector3 camDir = Quaternion.Euler(0, oscAmp * Mathf.Sin(6.28f*oscFrq*(Time.time-baseTime)), 0)*baseVec;
			float ampnow = distFromCenter - ampOscAmp * Mathf.Sin(6.28f*ampOscFrq*(Time.time-baseTime));
			camtr.position = focusPoint + camDir * ampnow;
			camtr.LookAt(focusPoint);
			// dead tracks which soldiers were last seen dead; a soldier leaving that state gets
			// its shield hidden, invincibility cleared and a random gun equipped.
			foreach ( Soldier s in Soldier.list ) {
				if ( s.deadState ) {
					if ( !dead.Contains( s ) ) {
						dead.Add ( s );
					}
				}
				else if ( dead.Contains( s ) ) {
					s.death.shield.SetActive(false);
					s.death.invincible = 0;
					dead.Remove ( s );
					if ( guns.Length > 0 ) {
						int q = Random.Range(0, guns.Length);
						s.gunholder.Equip(guns[q]);
					}
				}
			}
		}
	}
}

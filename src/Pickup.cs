using UnityEngine;
using System.Collections.Generic;		//for Lists
using System;		//for Predicate<>()

/// <summary>
/// Collectible that each soldier can take once per rechargeTime. Non-ghost instances are kept in
/// the static list and registered with nearby AI waypoints.
/// </summary>
public class Pickup : MonoBehaviour {
	
	public static List<Pickup> list = new List<Pickup>();		//Static list for easier iterating through.
	
	public const float oscFrq = 0.5f;
	public static Vector3 oscAmp = new Vector3(0, 0.5f, 0);
	public const float collectDist = 4.0f;		//Taken from AIController.reachDist.  Weird that there's no global one.
	public float rechargeTime = 20.0f;		//How long it takes for an item respawn.
	public const float spinSpeed = 60.0f;		//Rotation speed for Face mat pickups
	public static float waypointNearDist = 20.0f;
	
	public int action;		//See the Action() function to see what these do.
		//1 = health
		//2 = jetpack
		//3 = equip gun
	public const int action_med = 1;
	public const int action_gun = 3;
	public GameObject fromPrefab;		//If this is 2D (as in, assigned at .Awake(), loaded from a prefab, instantiate it now
	
	private float[] recharger = new float[4];		//Timer for recharging per-player
	public Material matEnabled;
	public Material matDisabled;
	public Renderer rndr;
	public Renderer[] rndrExtras;
	public bool getRenderersFromSubmeshes;
	public bool oscillate = true;
	public bool spin;
	
	[HideInInspector]
	public bool isGhost;
	
	private Transform myobj;
	private Vector3 defPos;
	[HideInInspector]
	public bool init;
	[HideInInspector]
	public int waypoint = -1;
	
	void Awake () {
		// init is serialized, so clones of an already initialised pickup copy it as true and don't
		// spawn a second model.
		if(fromPrefab && !init) {
			GameObject g = Instantiate(fromPrefab);
			g.transform.parent = transform;
			g.transform.localPosition = Vector3.zero;
			// Moved to the front so that GetChild(0) below picks the spawned model.
			g.transform.SetAsFirstSibling();
		}
		
		init = true;
		
		// The visual model is expected to be child 0; it is what gets bobbed, spun and, for guns,
		// equipped.
		myobj = transform.GetChild(0);
		if(myobj) {
			defPos = myobj.localPosition;
			if(!rndr) rndr = myobj.GetComponent<Renderer>();
		} else {
			if(!rndr) rndr = GetComponent<Renderer>();
		}
		
		//for gun scopes
		if(getRenderersFromSubmeshes && myobj) {
			// Any extras already assigned are kept, and the found mesh renderers are appended
			// after them.
			List<Renderer> rl = new List<Renderer>(rndrExtras);
			foreach(MeshRenderer mr in myobj.GetComponentsInChildren<MeshRenderer>()) {
				// The first mesh renderer fills rndr only if none was assigned; every later one
				// becomes an extra.
				if(!rndr) rndr = mr;
				else rl.Add(mr);
			}
			rndrExtras = rl.ToArray();
		}
		
		// With no enabled material assigned, the renderer's load-time material is used.
		if(!matEnabled) matEnabled = rndr.sharedMaterial;
		
		// The gun shown here is a display copy, so its scripts are switched off and its
		// transparent material is used as the collected look.
		if(action == action_gun && myobj) {
			myobj.localPosition = Vector3.zero;
			Gun g = myobj.GetComponent<Gun>();
			matDisabled = g.transparentMat;
			g.enabled = false;
			GunScope c = myobj.GetComponent<GunScope>();
			if(c) c.enabled = false;
		}
	}
	
	void Start () {
		// Ghosts and clipboard copies are never listed or tied to waypoints.
		if(isGhost) return;		//This is an editor-only item
		if(transform.parent==Clipboard.me.transform) return;		//On Clipboard, ignore
		list.Add(this);
		RenewWaypoint();
	}
	
	void OnDestroy () {
		if(isGhost) return;		//This is an editor-only item
		list.Remove(this);
		if(AIOutliner.hasWaypoints) {
			for(int i=0; i<AIOutliner.waypointPickups.Length; i++) {
				AIOutliner.waypointPickups[i].RemoveAll(isMe);
			}
		}
	}
	
	void Update () {
		if(Globals.paused) return;
		
		//Duh, have to be hovering the object.  I guess the editor currently doesn't allow too many in a level?  Hm.
		if(oscillate && !MapEditor.editing) myobj.localPosition = defPos + oscAmp*Mathf.Sin(3.14f*Time.time);
		else myobj.localPosition = defPos;
		
		// The modulo keeps the angle within 0..360 as Time.time keeps growing.
		if(spin && !Globals.is2D) myobj.localEulerAngles = Vector3.up * ((spinSpeed * Time.time)%360);
		
		if(isGhost) return;		//This is an editor-only item - don't do collect detection
	
		for(int p = 0; p < Soldier.list.Count; p++) {
			Soldier s = Soldier.list[p];
			if(!s.deadState && !s.delayedPickup.Contains(this)) {
				// Squared distances are compared: 4 units gives 16.
				if((s.transform.position-transform.position).sqrMagnitude <= collectDist*collectDist) {
					Action(s);
					// The soldier is blocked from this pickup until the matching time in
					// delayedPickupTime.
					s.delayedPickup.Add(this);
					s.delayedPickupTime.Add( Time.time + rechargeTime );
					if(s.isPlayer) {
						// Only players get a visual cooldown, tracked per player index from 0 to
						// 3.
						recharger[s.playerInd] = rechargeTime;
						if(matDisabled && rndr) {
							rndr.sharedMaterial = matDisabled;
							foreach(Renderer r in rndrExtras) r.sharedMaterial = matDisabled;
						}
					}
				}
			}
		}
		for(int i = 0; i < 4; i++) {
			if(recharger[i]>0) {
				recharger[i] -= Time.deltaTime;
				// Only player 0's timer restores the material here; the other timers just run out
				// and are shown through CheckVisibility.
				if(i==0 && recharger[i] <= 0) RechargeNow();
			}
		}
	}
	
	//For players only
	public void RechargeNow (int pid=0) {
		if(isGhost) return;		//This is an editor-only item
		recharger[pid] = 0;
		if(matEnabled && rndr) {
			rndr.sharedMaterial = matEnabled;
			foreach(Renderer r in rndrExtras) r.sharedMaterial = matEnabled;
		}
	}
	
	//Set as an ed-only item
	public void SetAsGhost () {
		isGhost = true;
		if(matDisabled && rndr) {
			rndr.sharedMaterial = matDisabled;
			foreach(Renderer r in rndrExtras) r.sharedMaterial = matDisabled;
		}
	}
	
	//To be called when body moves too!
	public void RenewWaypoint () {
		if(!AIOutliner.hasWaypoints || isGhost) return;
		// Old registrations are cleared so a moved pickup isn't left under waypoints it no longer
		// sits near.
		for(int i=0; i<AIOutliner.waypointPickups.Length; i++) {
			AIOutliner.waypointPickups[i].RemoveAll(isMe);
		}
		
		waypoint = -1;
		// Starting at the radius squared means only waypoints within 20 units (400 squared) can be
		// picked; with none, waypoint stays -1.
		float nearestDist = waypointNearDist * waypointNearDist;
		
		for(int i=0; i<AIOutliner.waypoint.Count; i++) {
			float dist = (transform.position - AIOutliner.waypoint[i]).sqrMagnitude;
			if(dist < waypointNearDist*waypointNearDist) {
				// The pickup is registered with every waypoint in range, but only one in line of
				// sight can become its nearest.
				AIOutliner.waypointPickups[i].Add(this);
			}
			if(dist < nearestDist && AIController.LOS(transform.position,AIOutliner.waypoint[i])) {
				nearestDist = dist;
				waypoint = i;
			}
		}
	}
	
	//Just a convenient predicate method for List<T>.RemoveAll() func
	bool isMe(Pickup p) { return (p==this); }
	
	//Effects
	void Action (Soldier user) {
		if(isGhost) return;		//This is an editor-only item
		if(action == action_med) {		//Health restoration item
			user.health = 1.0f;
			user.death.RegainHead(false);
			if(user.isPlayer) {
				AudioSource a = user.mysc.cam.GetComponent<AudioSource>();
				a.clip = Globals.me.healthSound;
				a.Play();
			}
		}
		if(action == 2) {							//Jetpack item
			user.EquipJetpack();
		}
		if(action == action_gun) {							//Gun item
			// The enabled material is put on while Equip takes the model, then the disabled look
			// is put back.
			bool restoreMat = (rndr.sharedMaterial == matDisabled);
			if(restoreMat) {
				rndr.sharedMaterial = matEnabled;
				foreach(Renderer r in rndrExtras) r.sharedMaterial = matEnabled;
			}
			user.gunholder.Equip(myobj.gameObject);
			if(restoreMat) {
				rndr.sharedMaterial = matDisabled;
				foreach(Renderer r in rndrExtras) r.sharedMaterial = matDisabled;
			}
			user.au.Stop();
			user.au.clip = Globals.me.pickupSound;
			user.au.Play();
		}
	}
	
	//Visible if it can be collected
	public void CheckVisibility (int pid) {
		if(recharger[pid] > 0) {
			rndr.sharedMaterial = matDisabled;
			foreach(Renderer r in rndrExtras) r.sharedMaterial = matDisabled;
		} else {
			rndr.sharedMaterial = matEnabled;
			foreach(Renderer r in rndrExtras) r.sharedMaterial = matEnabled;
		}
	}
	
	void OnDrawGizmosSelected () {
		Color wayptCol = new Color(0.25f,1,0.25f);
		Gizmos.color = wayptCol;
		if(waypoint>=0) {
			Vector3 v = AIOutliner.waypoint[waypoint];
			Gizmos.DrawCube(v, Vector3.one*4);
		}
	}
}

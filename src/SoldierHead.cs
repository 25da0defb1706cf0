/*
 * A detached head that stays idle while it has an owner; once it has none, it can time out, fall
 * out of the world, or be cleared by map editing. Every live instance is kept in a static list
 * from Start to OnDestroy. Duplicate spawns a loose physics copy that keeps this head's velocity
 * and is recolored by the owner's team.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoldierHead : MonoBehaviour {
	public const float lifetimeMax = 30;
	public Soldier owner;

	private float lived = 0;
	public bool inPlace = true;
	// Use this for initialization
	public static List<SoldierHead> list = new List<SoldierHead>();
	void Start () {
		list.Add( this );
	}
	private void OnDestroy() {
		list.Remove ( this );
	}
	
	void Update () {
		// While the game is paused or an owner is set, the head does nothing: no timeout and no
		// fall check.
		if ( Globals.paused || owner ) {
			return;
		}
		if ( MapEditor.editing ) {
			Destroy ( gameObject );
			return;
		}
		if ( transform.position.y < MapEditor.yDeath ) {
			Globals.Blood( transform.position, 0.5f );
			Destroy ( gameObject );
			return;
		}
		// Only a head that is not in place ages. With lifetimeMax 30 it is destroyed with a blood
		// effect on the first frame lived passes 30 seconds, and lived goes back to 0 while it is
		// in place.
		if ( !inPlace ) {
			lived += Time.deltaTime;
			if ( lived > lifetimeMax ) {
				Globals.Blood( transform.position, 0.5f );
				Destroy ( gameObject );
				return;
			}
		}
		else {
			lived = 0;
		}
	}
	public void Duplicate () {
		// Without a Rigidbody on this head, no copy is made.
		Rigidbody body = gameObject.GetComponent<Rigidbody>();
		if ( !body ) {
			return;
		}
		GameObject newOne = Instantiate( Globals.me.defaultHead, transform.position, transform.rotation, transform.parent );
		SoldierHead h = newOne.GetComponent<SoldierHead>();
		// The copy is marked not in place so its lifetime timer runs, and its collider is enabled
		// so it can collide.
		h.inPlace = false;
		newOne.GetComponent<Collider>().enabled = true;
		Rigidbody newbody = newOne.gameObject.GetComponent<Rigidbody>();
		if ( !newbody ) {
			newbody = newOne.gameObject.AddComponent<Rigidbody>();
		}
		newbody.interpolation = RigidbodyInterpolation.Interpolate;
		newbody.velocity = body.velocity;
		// shape-color
		if ( Options.colorblind && owner.team == 2 ) {
			SoldierAnim.ApplyColor( newOne.transform.Find("Sphere").GetComponent<MeshFilter>(), owner.team, false );
		}
		else {
			SoldierAnim.ApplyColor( newOne.transform.Find("Sphere").GetComponent<MeshFilter>(), 0, true );
		}
		SoldierAnim.ApplyColor( newOne.transform.Find ("Outline").GetComponent<MeshFilter>(), owner.team, false );
	}
}

using UnityEngine;

/// <summary>
/// A rocket: flies forward and explodes on the first block or soldier it meets.
/// </summary>
public class Rocket : MonoBehaviour {
	public float speed = 150.0f;
	public float lifetime = 5.0f;
	[HideInInspector]
	public float damage;
	[HideInInspector]
	public float range;
	[HideInInspector]
	public bool flying;
	[HideInInspector]
	public Soldier soldier;

	void FixedUpdate () {
		if(!flying || Globals.paused) return;
		lifetime -= Time.deltaTime;
		float step = speed * Time.deltaTime;
		//a shot's collider rules (each soldier's own aiming turns its own off), which let the rocket out of its shooter
		if(soldier) Gun.SetShotColliders(soldier);
		RaycastHit hit;
		if(Physics.Raycast(transform.position, transform.forward, out hit, step, Globals.layermask)) {
			Globals.Explosion(hit.point, damage, range, soldier, Soldier.hitType.EXPLOSION);
			Destroy(gameObject);
			flying = false;
			return;
		}
		transform.position += transform.forward * step;
		if(lifetime <= 0 || transform.position.y < MapEditor.yDeath) Destroy(gameObject);
	}
}

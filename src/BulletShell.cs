using UnityEngine;

/// <summary>
/// A pooled shell case thrown out of the gun; it flies with its Rigidbody until its time is up.
/// </summary>
public class BulletShell : MonoBehaviour {
	public float lifetime = 3.0f;
	private float timer;

	public void Place (Vector3 pos, Quaternion rot, Vector3 force) {
		transform.position = pos;
		transform.rotation = rot;
		gameObject.SetActive(true);
		Rigidbody rb = GetComponent<Rigidbody>();
		rb.velocity = force;
		rb.angularVelocity = Random.onUnitSphere * 10;
		timer = lifetime;
	}

	void Update () {
		if(Globals.paused) return;
		timer -= Time.deltaTime;
		if(timer <= 0) gameObject.SetActive(false);
	}
}

using UnityEngine;

/// <summary>
/// A pooled tracer from the muzzle to where the bullet ended, shown briefly.
/// </summary>
public class BulletTrail : MonoBehaviour {
	public float showTime = 0.05f;
	private float timer;

	public void Place (Vector3 from, Vector3 to) {
		transform.position = from;
		if(to != from) transform.forward = to - from;
		Vector3 s = transform.localScale;
		s.z = (to - from).magnitude;
		transform.localScale = s;
		timer = showTime;
		gameObject.SetActive(true);
	}

	void Update () {
		if(Globals.paused) return;
		timer -= Time.deltaTime;
		if(timer <= 0) gameObject.SetActive(false);
	}
}

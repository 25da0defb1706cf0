using UnityEngine;

/// <summary>
/// A pooled bullet hole; it stays until the pool reuses it.
/// </summary>
public class BulletHole : MonoBehaviour {
	public void Place (Vector3 pos, Quaternion rot) {
		transform.position = pos;
		transform.rotation = rot;
		gameObject.SetActive(true);
	}
}

using UnityEngine;

/// <summary>
/// Holds copied map objects in the editor; objects under it are not part of the map.
/// </summary>
public class Clipboard : MonoBehaviour {
	public static Clipboard me;

	void Awake () {
		me = this;
		gameObject.SetActive(false);		//shown only while something is copied
	}
}

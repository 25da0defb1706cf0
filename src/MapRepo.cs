/*
 * Exposes the most recently awoken MapRepo through the static me field.
 */
using UnityEngine;

public class MapRepo : MonoBehaviour {
	public static MapRepo me;

	void Awake () {
		me = this;
	}
}

/*
 * When the object is selected in the editor, draws green lines from it to each AIOutliner.waypoint
 * entry whose index is listed in dest.
 */
using UnityEngine;

public class TestWaypoint : MonoBehaviour {
	public int[] dest;

	void OnDrawGizmosSelected () {
		Color c = Color.green;
		Gizmos.color = c;
		for ( int i = 0; i < dest.Length; i++ ){
			Gizmos.DrawLine( transform.position, AIOutliner.waypoint[dest[i]] );
		}
	}

}

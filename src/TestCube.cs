/*
 * Cuts the triangle at index tri out of this object's mesh and moves the object right by twice
 * tri, so copies sit side by side.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestCube : MonoBehaviour {
	public int tri = 0;
	// Use this for initialization
	void Start () {
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		int[] oldtri = mesh.triangles;
		List<int> tris = new List<int>(oldtri);
		for ( int i = 0; i < 3; i++ ){
			// Removing at tri*3 three times drops that triangle's three indices, since later
			// entries shift down; for example, tri 2 removes entries 6, 7 and 8.
			tris.RemoveAt ( tri*3 );
		}
		mesh.triangles = tris.ToArray();
		transform.position += 2*tri*Vector3.right;
		name = "cube"+tri;
	}
}

/*
 * Draws a square grid on this object's local XZ plane with GL lines, only for the camera named
 * "Mapedit Camera". Lines run at every integer offset from -extent to extent in both directions;
 * offsets divisible by steps use lineColor[0], and the rest use lineColor[1].
 */
using UnityEngine;

public class WireframeCustom : MonoBehaviour {
	public Material lineMaterial;
	public Color[] lineColor = new Color[2];
	public float extent = 25f;
	public int steps = 4;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnRenderObject () {
		if (!Camera.current.name.Equals("Mapedit Camera")){return;}
		// SetPass must run before GL.Begin so the lines are drawn with lineMaterial.
		lineMaterial.SetPass(0);
		GL.Begin( GL.LINES );
		GL.Color(lineColor[0]);
		Vector3 tr;
		// With extent 25 and steps 4, the first color covers offsets -24, -20 and so on up to 24,
		// since -24 % 4 is 0. TransformPoint moves each local grid point into world space before
		// it is sent to GL.
		for ( float i = -extent; i <= extent; i++ ){
			if ( i % steps == 0 ) {
				tr = transform.TransformPoint (new Vector3(i,0,-extent));
				GL.Vertex(tr);
				tr = transform.TransformPoint (new Vector3(i,0,extent));
				GL.Vertex(tr);
			}
		}
		// The same offsets again, now as lines parallel to local X.
		for ( float i = -extent; i <= extent; i++ ){
			if ( i % steps == 0 ) {
			tr = transform.TransformPoint (new Vector3(-extent,0,i));
			GL.Vertex(tr);
			tr = transform.TransformPoint (new Vector3(extent,0,i));
			GL.Vertex(tr);
			}
		}
		GL.Color(lineColor[1]);
		// The second color pass fills in the remaining offsets. Vertices are emitted in pairs, and
		// each pair forms one line under GL.LINES.
		for ( float i = -extent; i <= extent; i++ ){
			if ( i % steps != 0 ) {
			tr = transform.TransformPoint (new Vector3(i,0,-extent));
			GL.Vertex(tr);
			tr = transform.TransformPoint (new Vector3(i,0,extent));
			GL.Vertex(tr);
			}
		}
		for ( float i = -extent; i <= extent; i++ ){
			if ( i % steps != 0 ) {
			tr = transform.TransformPoint (new Vector3(-extent,0,i));
			GL.Vertex(tr);
			tr = transform.TransformPoint (new Vector3(extent,0,i));
			GL.Vertex(tr);
			}
		}
		GL.End ();
	}
}

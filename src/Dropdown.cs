using UnityEngine;

public class Dropdown : MonoBehaviour {
	// controls dropdown animation.
	
	
	public float animTime = .2f;
	public float lingerTime = 1f;
	private float linger;
	public RectTransform[] hotspots;
	
	/// <summary>
	/// Starts fully collapsed.
	/// </summary>
	private void Awake () {
		Vector3 scale = transform.localScale;
		scale.y = 0;
		transform.localScale = scale;
	}
	
	/// <summary>
	/// Grows the vertical scale while the mouse is over any hotspot, and for lingerTime after it
	/// leaves, then shrinks it back to 0.
	/// </summary>
	private void Update () {
		if (AIOutliner.me && AIOutliner.me.testing) return;
		
		// if mouse is above me - remain opened and extended  |  & lingering effect
		bool above = false;
		Vector2 mpos = Input.mousePosition;
		
		Vector3[] corns = new Vector3[4];
		
		foreach (RectTransform hotsp in hotspots) {
			hotsp.GetWorldCorners(corns);
			// Corners 0 and 2 are bottom-left and top-right; min edges are inclusive and max edges
			// exclusive.
			if ( (mpos.x >= corns[0].x) && (mpos.x < corns[2].x) && (mpos.y >= corns[0].y) && (mpos.y < corns[2].y) ) {
				above = true;
				break;
			}
		}
		
		if (above) linger = lingerTime;
		
		Vector3 scale = transform.localScale;
		if ( above || linger > 0 ) { // only react when above me, the child element, other elements can pass this condition because they're children of this element - this one collaborates between them. this collaboration reacts when above any of them - but the element is one and only one. (so only other parents with a Dropdown component can pass this condition as well and disturb the collaboration - which shouldn't happen within the same hierarchy)
			scale.y = Mathf.Clamp01(scale.y + Time.deltaTime / animTime);
		}
		else {
			scale.y = Mathf.Clamp01(scale.y - Time.deltaTime / animTime);
		}
		transform.localScale = scale;
		
		// The linger timer does not run down while the left button is held, so a click-drag keeps
		// the menu open.
		if (!Input.GetMouseButton(0)) linger -= Time.deltaTime;
	}
}

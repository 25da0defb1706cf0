using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A box of the map. Its transform's scale is its size.
/// </summary>
public class Block : MonoBehaviour {
	public static List<Block> list = new List<Block>();

	//a ghost is the editor's preview: not part of the map
	public void Init (bool ghost) {
		if(!ghost && !list.Contains(this)) list.Add(this);
		resize(transform.localScale);
	}

	public void resize (Vector3 size) {
		transform.localScale = size;
	}

	void OnDestroy () {
		list.Remove(this);
	}
}

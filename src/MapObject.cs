using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An object placed on the map (spawn point, pickup, ...), listed for saving and the edit history.
/// </summary>
public class MapObject : MonoBehaviour {
	public static List<MapObject> list = new List<MapObject>();

	[HideInInspector]
	public bool isGhost;

	void Start () {
		if(isGhost || transform.parent == Clipboard.me.transform) return;
		list.Add(this);
	}

	void OnDestroy () {
		list.Remove(this);
	}
}

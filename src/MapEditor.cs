using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map editor: whether it is open, the block prefab, the death height of the loaded map, and
/// the message line.
/// </summary>
public class MapEditor : MonoBehaviour {
	public static MapEditor me;
	public static bool editing;
	public static float yDeath = -100;

	public GameObject blockPrefab;
	public GameObject mainCanvas;
	public Transform region;
	[HideInInspector]
	public int curAction;		//2 and above: a region action is running
	public Text message;

	void Awake () {
		me = this;
	}

	public void setMessage (string text) {
		if(message) message.text = text;
		Debug.Log(text);
	}
}

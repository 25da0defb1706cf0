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
	public GameObject editCamera;		//the "Mapedit Camera", on while editing
	[HideInInspector]
	public int curAction;		//2 and above: a region action is running
	public Text message;

	void Awake () {
		me = this;
	}

	void Start () {
		if(editCamera) editCamera.SetActive(editing);
	}

	void Update () {
		if(!editing || Globals.AreDialogsOpen()) return;
		bool ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
		if(ctrl && Input.GetKeyDown(KeyCode.Z)) Undo();
		if(ctrl && Input.GetKeyDown(KeyCode.Y)) Redo();
	}

	//the Undo button and Ctrl+Z
	public void Undo () {
		string step = EditHistory.currentStepInd > 0 ? EditHistory.stepList[EditHistory.currentStepInd - 1].name : string.Empty;
		int r = EditHistory.Undo();
		if(r == 0) setMessage("Nothing to undo");
		else if(r < 0) setMessage("Undone with errors: " + step);
		else setMessage("Undone: " + step);
	}

	//the Redo button and Ctrl+Y
	public void Redo () {
		string step = EditHistory.currentStepInd < EditHistory.stepList.Count ? EditHistory.stepList[EditHistory.currentStepInd].name : string.Empty;
		int r = EditHistory.Redo();
		if(r == 0) setMessage("Nothing to redo");
		else if(r < 0) setMessage("Redone with errors: " + step);
		else setMessage("Redone: " + step);
	}

	//the Cleanup button: merges and removes blocks as one step that can be undone
	public void Cleanup () {
		int before = Block.list.Count;
		EditHistory.StartStep("Cleanup");
		if(message) message.text = string.Empty;
		EditMode.Cleanup();
		EditHistory.EndStep();
		if(message && message.text != string.Empty) return;		//an aborted cleanup has said so
		setMessage("Cleanup: " + (before - Block.list.Count) + " blocks fewer");
	}

	public void setMessage (string text) {
		if(message) message.text = text;
		Debug.Log(text);
	}
}

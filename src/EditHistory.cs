/*
 * Records editor changes as undoable steps in static lists and replays them. Callers wrap a change
 * in StartStep and EndStep and log actions with StepAddAction in between; EndStep stores a
 * nonempty step at currentStepInd. Undo walks a step's actions backwards reversing each, Redo
 * walks them forwards reapplying them; both find cubes by corner bounds and objects by position
 * and name, returning 0 when nothing is available, -1 when a lookup fails and 1 otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditHistory : MonoBehaviour {
	// keeps record of the edit history and allows undos and redos.

	public static EditHistory me;
	public MapEditor mapedit;
	
	[System.Serializable]
	public class EditAction {
		// cube
		public enum ActionType : byte {AddCube, DelCube, ChooseCube, ModCube, AddObj, DelObj, ChooseObj, ModObj, SetSel};
		/// <summary>
		/// Cube actions keep min and max corners in pStart and pEnd; object actions keep a position
		/// in pStart and an index into EditMode.me.availableObjects in kind.
		/// </summary>
		public ActionType action;
		public Vector3 pStart;
		public Vector3 pEnd;
		public int kind = -1;
		// object
		public EditAction (ActionType action, Vector3 start, int kind) {
			this.action = action;
			this.pStart = start;
			this.kind = kind;
		}
		public EditAction (ActionType action, Vector3 start, Vector3 end) {
			this.action = action;
			this.pStart = start;
			this.pEnd = end;
		}
	}
	
	[System.Serializable]
	public class EditStep {
		public string name = "Unknown Action";
		public List<EditAction> actionList = new List<EditAction>();
		public EditStep (string name) {this.name = name;}
	}
	
	/// <summary>
	/// Steps below currentStepInd are done and can be undone; steps at or above it can be redone.
	/// </summary>
	public static List<EditStep> stepList = new List<EditStep>();

	/// <summary>
	/// Nesting count of StartStep calls; only the outermost pair starts and commits a step, so
	/// nested edits fold into one undo entry.
	/// </summary>
	public static int depth = 0;
	public static bool recording = false;
	public static int currentStepInd = 0;
	public static EditStep startedStep;
	
	/// <summary>
	/// Static fields outlive this component, so each new instance resets the history and becomes
	/// the instance used for the block prefab.
	/// </summary>
	private void Awake () {
		me = this;
		stepList.Clear();
		currentStepInd = 0;
		depth = 0;
		recording = false;
	}
	
	public static void Clear () {
		depth = 0;
		recording = false;
		currentStepInd = 0;
		startedStep = new EditStep(string.Empty);
		stepList.Clear();
	}
	
	public static int Undo () {
		if ( currentStepInd <= 0 ) return 0;
		
		currentStepInd--;
		// With depth at -9999, any StartStep or EndStep made while replaying cannot reach 1 or 0,
		// so nothing replayed is recorded as a new step.
		depth = -9999;
		bool error = false;
		Vector3 obp = Vector3.zero, obe = Vector3.zero; int obi = -1;
		int j = stepList[currentStepInd].actionList.Count;
		for (int i = j - 1; i >= 0; i--) {
			EditAction act = stepList[currentStepInd].actionList[i];
			if (act.action == EditAction.ActionType.AddCube) {
				bool found = false;
				foreach (Block block in Block.list) {
					Transform t = block.transform;
					Vector3 p1, p2;
					// A block's bounds are its position plus or minus half its scale, matched
					// against the recorded corners.
					p1 = t.position - t.localScale * 0.5f;
					p2 = t.position + t.localScale * 0.5f;
					if (p1 == act.pStart && p2 == act.pEnd) {
						Destroy ( t.gameObject );
						found = true;
						break;
					}			
				}
				if (!found) {
					error = true;
				}
			}
			if (act.action == EditAction.ActionType.DelCube) {
				// The cube is rebuilt at the corners' midpoint with their difference as scale;
				// corners (0,0,0) and (2,4,2) give position (1,2,1) and scale (2,4,2).
				GameObject go = Instantiate(me.mapedit.blockPrefab, (act.pStart + act.pEnd)*.5f, Quaternion.identity);
				go.transform.localScale = act.pEnd - act.pStart;
				go.GetComponent<Block>().Init(false);
			}
			// A resize is logged as ChooseCube with old corners then ModCube with new ones;
			// walking backwards, ModCube first marks the new corners, then ChooseCube finds the
			// block there and restores the old corners.
			if (act.action == EditAction.ActionType.ChooseCube) {
				bool found = false;
				foreach (Block block in Block.list) {
					Transform t = block.transform;
					Vector3 p1, p2;
					p1 = t.position - t.localScale * 0.5f;
					p2 = t.position + t.localScale * 0.5f;
					if (p1 == obp && p2 == obe) {
						t.position = (act.pStart + act.pEnd)*.5f;
						block.resize(act.pEnd - act.pStart);
						found = true;
						break;
					}
				}
				if (!found) {
					error = true;
				}
			}
			if (act.action == EditAction.ActionType.ModCube) {
				// cube before modification mark
				obp = act.pStart;
				obe = act.pEnd;
			}
			
			// objects
			string name = string.Empty; 
			// Objects are matched by the prefab name for kind, since created instances are renamed
			// to it.
			if (act.kind >= 0 && act.kind < EditMode.me.availableObjects.Count)
				name = EditMode.me.availableObjects[act.kind].name;
			if (act.action == EditAction.ActionType.AddObj) {
				bool found = false;
				foreach (MapObject mo in MapObject.list) {
					Vector3 p1 = mo.transform.position;
					if (p1 == act.pStart && mo.name.Equals(name)) {
						Destroy (mo.gameObject);
						found = true;
						break;
					}
				}
				if (!found) {
					error = true;
				}
			}
			if (act.action == EditAction.ActionType.DelObj) {
				if (act.kind >= 0 && act.kind < EditMode.me.availableObjects.Count) {
					GameObject thing = Instantiate(EditMode.me.availableObjects[act.kind], act.pStart, Quaternion.identity);
					thing.name = EditMode.me.availableObjects[act.kind].name;
				}
			}
			// Same marking scheme as cubes: ModObj marks the moved position and kind, then
			// ChooseObj moves the matching object back.
			if (act.action == EditAction.ActionType.ChooseObj) {
				bool found = false;
				foreach (MapObject mo in MapObject.list) {
					int objectInd = EditMode.getObjectInd(mo.gameObject.name);
					if (mo.transform.position == obp && objectInd == obi) {
						mo.transform.position = act.pStart;
						found = true;
						break;
					}
				}
				if (!found) {
					error = true;
				}
			}
			if (act.action == EditAction.ActionType.ModObj) {
				// object before modification mark
				obp = act.pStart;
				obi = act.kind;
			}
			
		}
		depth = 0;
		
		// A failed lookup does not stop the loop; later actions still run and the step index has
		// already moved.
		if (error) {
			Debug.Log ("Error during Undo.");
			return -1;
		}
		return 1;
	}
	
	public static int Redo () {
		if ( currentStepInd >= stepList.Count ) return 0;
		
		depth = -9999;
		bool error = false;
		Vector3 obp = Vector3.zero, obe = Vector3.zero; int obi = -1;
		int j = stepList[currentStepInd].actionList.Count;
		// Walking forwards, ChooseCube and ChooseObj mark the old state before ModCube and ModObj
		// find it and apply the new values.
		for (int i = 0; i < j; i++) {
			EditAction act = stepList[currentStepInd].actionList[i];
			if (act.action == EditAction.ActionType.AddCube) {
				GameObject go = Instantiate(me.mapedit.blockPrefab, (act.pStart + act.pEnd)*.5f, Quaternion.identity);
				go.transform.localScale = act.pEnd - act.pStart;
				go.GetComponent<Block>().Init(false);
			}
			if (act.action == EditAction.ActionType.DelCube) {
				bool found = false;
				foreach (Block block in Block.list) {
					Transform t = block.transform;
					Vector3 p1, p2;
					p1 = t.position - t.localScale * 0.5f;
					p2 = t.position + t.localScale * 0.5f;
					if (p1 == act.pStart && p2 == act.pEnd) {
						Destroy ( t.gameObject );
						found = true;
						break;
					}			
				}
				if (!found) {
					error = true;
				}
			}
			if (act.action == EditAction.ActionType.ChooseCube) {
				// cube before modification mark
				obp = act.pStart;
				obe = act.pEnd;
			}
			if (act.action == EditAction.ActionType.ModCube) {
				bool found = false;
				foreach (Block block in Block.list) {
					Transform t = block.transform;
					Vector3 p1, p2;
					p1 = t.position - t.localScale * 0.5f;
					p2 = t.position + t.localScale * 0.5f;
					if (p1 == obp && p2 == obe) {
						t.position = (act.pStart + act.pEnd)*.5f;
						block.resize(act.pEnd - act.pStart);
						found = true;
						break;
					}
				}
				if (!found) {
					error = true;
				}
			}
			
			// objects
			string name = string.Empty; 
			if (act.kind >= 0 && act.kind < EditMode.me.availableObjects.Count)
				name = EditMode.me.availableObjects[act.kind].name;
			if (act.action == EditAction.ActionType.AddObj) {
				if (act.kind >= 0 && act.kind < EditMode.me.availableObjects.Count) {
					GameObject thing = Instantiate(EditMode.me.availableObjects[act.kind], act.pStart, Quaternion.identity);
					thing.name = EditMode.me.availableObjects[act.kind].name;
				}
			}
			if (act.action == EditAction.ActionType.DelObj) {
				bool found = false;
				foreach (MapObject mo in MapObject.list) {
					Vector3 p1 = mo.transform.position;
					if (p1 == act.pStart && mo.name.Equals(name)) {
						Destroy (mo.gameObject);
						found = true;
						break;
					}
				}
				if (!found) {
					error = true;
				}
			}
			if (act.action == EditAction.ActionType.ChooseObj) {
				// mark
				obp = act.pStart;
				obi = act.kind;
			}
			if (act.action == EditAction.ActionType.ModObj) {
				bool found = false;
				foreach (MapObject mo in MapObject.list) {
					int objectInd = EditMode.getObjectInd(mo.gameObject.name);
					if (mo.transform.position == obp && objectInd == obi) {
						mo.transform.position = act.pStart;
						found = true;
						break;
					}
				}
				if (!found) {
					error = true;
				}
			}
		}
		currentStepInd++;
		depth = 0;
		
		if (error) {
			Debug.Log ("Error during Undo.");
			return -1;
		}
		return 1;
	}
	
	public static void StartStep (string name) {
		depth++;
		if (depth == 1) {
			recording = true;
			startedStep = new EditStep(name);
		}
	}
	
	public static void EndStep () {
		depth--;
		if (depth == 0) {
			if (recording) {
				if (startedStep.actionList.Count > 0) {
					// An empty step is dropped. Otherwise it is written at currentStepInd and
					// every step above is removed; with five steps and two undos it lands at index
					// 3, leaving four steps.
					if ( stepList.Count <= currentStepInd ) {
						stepList.Add(startedStep);
					}
					else {
						stepList[currentStepInd] = startedStep;
					}
					
					currentStepInd++;
					
					// removing all steps above current position:
					while (stepList.Count > currentStepInd) {
						stepList.RemoveAt(stepList.Count - 1);
					}
				}
			}
			
			recording = false;
		}
	}
	
	public static void StepAddAction (EditAction.ActionType type, Vector3 start, Vector3 end) {
		// Actions logged outside a StartStep and EndStep pair are ignored.
		if (!recording) return;
		
		EditAction act = new EditAction(type, start, end);
		startedStep.actionList.Add(act);
	}
	public static void StepAddAction (EditAction.ActionType type, Vector3 start, int kind) {
		if (!recording) return;
		
		EditAction act = new EditAction(type, start, kind);
		startedStep.actionList.Add(act);
	}
}

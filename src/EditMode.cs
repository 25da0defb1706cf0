/*
 * Tracks the map editor's current tool mode and the selected placeable object, switches them from
 * number keys and bracket keys, and lights the matching button. Mode and simpleMode are static, so
 * they are shared and keep their value when this component is recreated. Awake must run first: it
 * sets the static me used by getObjectInd and caches the indicators and label that SetMode writes.
 * Cleanup is a separate static pass over Block.list that deletes degenerate or enclosed blocks and
 * merges aligned neighbours, recording each change as EditHistory steps.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class EditMode : MonoBehaviour {

  public static EditMode me;
  public static int mode;
  public static bool simpleMode = true;
  public Transform[] modeButton;
  /// <summary>
  /// Holds, for each entry of modeButton, its child named "selected"; both arrays stay
  /// index-aligned so button i lights up for mode i.
  /// </summary>
  private GameObject[] modeSelectedIndicator;
  public GameObject objectPrefab;
  public List<GameObject> availableObjects = new List<GameObject>();
  /// <summary>
  /// Position of objectPrefab in availableObjects, or -1 before any object has been chosen through
  /// SetObject.
  /// </summary>
  private int objectInd = -1;
  public GameObject chosen;
  private Text chosenText;

  void Awake() {
    EditMode.me = this;
    modeSelectedIndicator = new GameObject[modeButton.Length];
    for (int i = 0; i < modeButton.Length; i++) {
      modeSelectedIndicator[i] = modeButton[i].Find("selected").gameObject;
    }
    // The first child of the chosen panel carries the label that shows the selected object's name.
    chosenText = chosen.transform.GetChild(0).GetComponent<Text>();
    // Reapplies the static mode kept from before so the indicators match it; objectPrefab must
    // already be set because SetMode reads its name.
    SetMode(mode);
  }

  void Update() {
    // Hotkeys are ignored outside the editor, during AI testing, and while the pause menu or any
    // dialog is open.
    if (!MapEditor.editing || AIOutliner.me.testing || Globals.AreDialogsOpen()) return;
    if (Input.GetKeyDown("1")) SetMode(0);
    if (Input.GetKeyDown("2")) SetMode(1);
    if (Input.GetKeyDown("3")) SetMode(2);
    if (Input.GetKeyDown("4")) SetMode(3);
    // In object mode the bracket keys step through availableObjects and wrap: with 5 objects, ] on
    // index 4 gives 0 and [ on index 0 gives 4; from the initial -1, ] selects 0 and [ selects the
    // last entry.
    if (mode == 3) {
      int newInd = objectInd;
      if (Input.GetKeyDown(KeyCode.LeftBracket)) {
        newInd--;
      } else if (Input.GetKeyDown(KeyCode.RightBracket)) {
        newInd++;
      }
      if (newInd != objectInd) {
        if (newInd >= availableObjects.Count) newInd = 0;
        if (newInd < 0) newInd = availableObjects.Count - 1;
        SetObject(availableObjects[newInd]);
      }
    } else {
      // In other modes a bracket key only switches to object mode and keeps the current object.
      if (Input.GetKeyDown(KeyCode.LeftBracket) || Input.GetKeyDown(KeyCode.RightBracket)) {
        SetMode(3);
      }
    }
  }

  public void SetMode(int new_mode) {
    mode = new_mode;
    for (int i = 0; i < modeButton.Length; i++) {
      modeSelectedIndicator[i].SetActive(new_mode == i);
    }
    // Only mode 3 shows the chosen-object panel, but its label is refreshed on every call.
    chosen.SetActive(new_mode == 3);
    chosenText.text = objectPrefab.name;
  }

  public void SetObject(GameObject obj) {
    // SetMode runs before objectPrefab changes, so it writes the old name, and the label is
    // written again after the swap.
    SetMode(3);
    objectPrefab = obj;
    chosenText.text = objectPrefab.name;
    // The index is found by reference; an object that is not in the list leaves objectInd at its
    // previous value.
    for (int i = 0; i < availableObjects.Count; i++) if (availableObjects[i] == obj) {
      objectInd = i;
      break;
    }
  }

  /// <summary>
  /// Returns the first entry whose name matches exactly, or -1; it reads the static me, so an
  /// EditMode must already have woken.
  /// </summary>
  public static int getObjectInd(string name) {
    for (int i = 0; i < EditMode.me.availableObjects.Count; i++) {
      if (EditMode.me.availableObjects[i].name.Equals(name)) {
        return i;
      }
    }
    return -1;
  }

  /// <summary>
  /// Repeats whole passes until a pass changes nothing. Each change breaks out of both loops and
  /// restarts from the first block, because removing from Block.list shifts the indices being
  /// walked. After 200 passes it stops and shows a message, leaving the map partly cleaned.
  /// </summary>
  public static void Cleanup() {
    bool finished = false;
    int counter = 0;
    while (!finished) {
      finished = true;
      counter++;
      if (counter > 200) {
        MapEditor.me.setMessage("<size=25>Operation took too many iterations, aborted.</size>");
        break;
      }
      for (int i0 = 0; i0 < Block.list.Count; i0++) {
        Block b0 = Block.list[i0];
        Transform t0 = b0.transform;
        // Bounds are the centre plus or minus half the scale, so the scale is the block's full
        // size in world units.
        Vector3 min0 = t0.position - t0.localScale * 0.5f;
        Vector3 max0 = t0.position + t0.localScale * 0.5f;
        // A block with zero or negative size on any axis is deleted and logged as a DelCube over
        // its bounds.
        if (t0.localScale.x <= 0 || t0.localScale.y <= 0 || t0.localScale.z <= 0) {
          EditHistory.StepAddAction(EditHistory.EditAction.ActionType.DelCube, min0, max0);
          Destroy(t0.gameObject);
          Block.list.RemoveAt(i0);
          finished = false;
          break;
        }
        for (int i1 = 0; i1 < Block.list.Count; i1++) {
          Block b1 = Block.list[i1];
          if (b1 == b0) continue;
          Transform t1 = b1.transform;
          Vector3 min1 = t1.position - t1.localScale * 0.5f;
          Vector3 max1 = t1.position + t1.localScale * 0.5f;
          // If b0 lies wholly inside b1, edges included, b0 is deleted; two identical blocks also
          // pass this test, so the one reached first as b0 is removed.
          if (min0.x >= min1.x && max0.x <= max1.x && min0.y >= min1.y && max0.y <= max1.y && min0.z >= min1.z && max0.z <= max1.z) {
            EditHistory.StepAddAction(EditHistory.EditAction.ActionType.DelCube, min0, max0);
            Destroy(t0.gameObject);
            Block.list.RemoveAt(i0);
            finished = false;
            break;
          }
          // A counter reaches 2 only when both the rounded min and the rounded max agree on that
          // axis, so two blocks with the same cross-section on two axes can be merged along the
          // third.
          int xMatch = 0;
          int yMatch = 0;
          int zMatch = 0;
          if (Mathf.RoundToInt(min0.x) == Mathf.RoundToInt(min1.x)) xMatch++;
          if (Mathf.RoundToInt(min0.y) == Mathf.RoundToInt(min1.y)) yMatch++;
          if (Mathf.RoundToInt(min0.z) == Mathf.RoundToInt(min1.z)) zMatch++;
          if (Mathf.RoundToInt(max0.x) == Mathf.RoundToInt(max1.x)) xMatch++;
          if (Mathf.RoundToInt(max0.y) == Mathf.RoundToInt(max1.y)) yMatch++;
          if (Mathf.RoundToInt(max0.z) == Mathf.RoundToInt(max1.z)) zMatch++;
          if (xMatch > 1 && yMatch > 1) {
              // The merge along z needs the blocks to overlap or touch, meaning the centre gap
              // must not exceed half their summed depths. Example: z spans 0 to 2 and 2 to 4 give
              // centres 1 and 3, a gap of 2 and a half-sum of 2, so they merge into one block from
              // 0 to 4 centred at 2.
              if (Mathf.Abs(t0.position.z - t1.position.z) <= 0.5f * (t0.localScale.z + t1.localScale.z)) {
              Vector3 min2 = Vector3.Min(min0, min1);
              Vector3 max2 = Vector3.Max(max0, max1);
              // The history records the choice of b0, then its resize to the union, then the
              // deletion of b1, in that order.
              EditHistory.StepAddAction(EditHistory.EditAction.ActionType.ChooseCube, min0, max0);
              EditHistory.StepAddAction(EditHistory.EditAction.ActionType.ModCube, min2, max2);
              t0.position = (min2 + max2) * 0.5f;
              b0.resize(max2 - min2);
              EditHistory.StepAddAction(EditHistory.EditAction.ActionType.DelCube, min1, max1);
              Destroy(t1.gameObject);
              Block.list.RemoveAt(i1);
              finished = false;
              break;
            }
          }
          // Same merge along x, for blocks that match on y and z.
          if (yMatch > 1 && zMatch > 1) {
              if (Mathf.Abs(t0.position.x - t1.position.x) <= 0.5f * (t0.localScale.x + t1.localScale.x)) {
              Vector3 min2 = Vector3.Min(min0, min1);
              Vector3 max2 = Vector3.Max(max0, max1);
              EditHistory.StepAddAction(EditHistory.EditAction.ActionType.ChooseCube, min0, max0);
              EditHistory.StepAddAction(EditHistory.EditAction.ActionType.ModCube, min2, max2);
              t0.position = (min2 + max2) * 0.5f;
              b0.resize(max2 - min2);
              EditHistory.StepAddAction(EditHistory.EditAction.ActionType.DelCube, min1, max1);
              Destroy(t1.gameObject);
              Block.list.RemoveAt(i1);
              finished = false;
              break;
            }
          }
          // Same merge along y, for blocks that match on x and z.
          if (xMatch > 1 && zMatch > 1) {
              if (Mathf.Abs(t0.position.y - t1.position.y) <= 0.5f * (t0.localScale.y + t1.localScale.y)) {
              Vector3 min2 = Vector3.Min(min0, min1);
              Vector3 max2 = Vector3.Max(max0, max1);
              EditHistory.StepAddAction(EditHistory.EditAction.ActionType.ChooseCube, min0, max0);
              EditHistory.StepAddAction(EditHistory.EditAction.ActionType.ModCube, min2, max2);
              t0.position = (min2 + max2) * 0.5f;
              b0.resize(max2 - min2);
              EditHistory.StepAddAction(EditHistory.EditAction.ActionType.DelCube, min1, max1);
              Destroy(t1.gameObject);
              Block.list.RemoveAt(i1);
              finished = false;
              break;
            }
          }
        }
        // A change inside the inner loop must also leave the outer loop so that the pass restarts.
        if (!finished) break;
      }
    }
  }
}

/*
 * Lets Enter in a non-empty input field press the linked button.
 */
using UnityEngine;
using UnityEngine.UI;

public class FieldSubmitHandler : MonoBehaviour {

  public Button button;
  InputField field;
  bool allowEnter = false;

	void Awake () {
    field = GetComponent<InputField>();
	}

	/// <summary>
	/// allowEnter holds the previous frame's focus state; it is cleared after a press so that a
	/// held Enter fires only once until the field is focused again.
	/// </summary>
	void Update () {
    if (allowEnter && field.text.Length > 0) {
      if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter)) {
        button.onClick.Invoke();
        allowEnter = false;
        return;
      }
    }
    allowEnter = field.isFocused;
	}

}

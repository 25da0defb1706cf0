/*
 * Dialog panel that, unless hushUp is set, hides every other dialog in Globals.me.dialogs when
 * enabled and then gives focus to initialFocus.
 */
using UnityEngine;

public class DialogBox : MonoBehaviour {
	
	public static bool hushUp = false;
	
	
	public Dialogtype type;
	public enum Dialogtype{Default, OpenSave};
	
	
	private void OnEnable () {
		if (!hushUp)
		// turn off all dialogs!
		foreach (GameObject go in Globals.me.dialogs) {
			if (go != gameObject) go.SetActive(false);
		}
		
		if (initialFocus) foc = true;
	}
	
	
	public UnityEngine.UI.Selectable initialFocus;
	private bool foc;
	
	private void Update () {
		// Focus is applied once, on the first Update after enabling, also activating the input
		// field if the target has one.
		if (foc) { foc = false;
			UnityEngine.UI.InputField field = initialFocus.GetComponent<UnityEngine.UI.InputField>();
			if (field) field.ActivateInputField();
			initialFocus.Select();
		}
	}
	
	
	public void OpenMe () {
		gameObject.SetActive(true);
	}
	public void CloseMe () {
		gameObject.SetActive(false);
	}
}

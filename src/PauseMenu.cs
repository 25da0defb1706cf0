using UnityEngine;

/// <summary>
/// Scenes.Common sets options to the same dialog that Globals lists in dialogs.
/// </summary>
public class PauseMenu : MonoBehaviour {
	public GameObject options;		//the options dialog opened from the pause menu
}

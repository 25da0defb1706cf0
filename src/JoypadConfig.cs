using UnityEngine;

/// <summary>
/// Joypad bindings of the four local players: buttons fire, jump, crouch, sprint, reload, previous,
/// next, drop, pause; axes horizontal and vertical, each with a flip factor.
/// </summary>
public class JoypadConfig : MonoBehaviour {
	public static JoypadConfig me;
	public const int players = 4;
	public const int buttons = 9;

	public static KeyCode[][] btn = Defaults();
	public static string[][] axis = new string[][] {
		new string[] {"Joy1 X", "Joy1 Y"}, new string[] {"Joy2 X", "Joy2 Y"},
		new string[] {"Joy3 X", "Joy3 Y"}, new string[] {"Joy4 X", "Joy4 Y"},
	};
	public static float[][] axisFlip = new float[][] {
		new float[] {1, -1}, new float[] {1, -1}, new float[] {1, -1}, new float[] {1, -1},
	};

	void Awake () {
		me = this;
	}

	static KeyCode[][] Defaults () {
		KeyCode[][] b = new KeyCode[players][];
		for(int p = 0; p < players; p++) {
			b[p] = new KeyCode[buttons];
			for(int i = 0; i < buttons; i++) b[p][i] = KeyCode.Joystick1Button0 + p * 20 + i;
		}
		return b;
	}
}

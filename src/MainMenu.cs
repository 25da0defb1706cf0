using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The title scene's menu: keeps the choices for the next match, and its Play button hands them to
/// the game scene.
/// </summary>
public class MainMenu : MonoBehaviour {
	public static MainMenu me;
	public static bool playReady;
	public static string error = string.Empty;
	public static string playMap = "arena";
	public static int playMode;		//0 free-for-all, 1 teams
	public static int playTime;		//minutes
	public static int playBotCount;
	public static int playBotDiff;		//0-4
	public static string playPlayerName = "Player";
	public static int playPlayerCount = 1;
	public static bool playP1controls;
	public static string[] playPlayerNames = new string[4];
	public static int[] playPlayerTeams = new int[] {1, 2, 1, 2};		//1 blue, 2 red
	public static bool open2dmode;

	public InputField timeInput;
	public InputField botInput;
	public InputField pname3d;
	public InputField timeInput2d;
	public InputField botInput2d;
	public Slider botDiff;
	public Slider botDiff2d;
	public InputField[] pname2d;
	public GameObject[] pteam2d;

	void Awake () {
		me = this;
	}

	public void ChoseMap (string map) {
		playMap = map;
	}

	public void ChoseMode (int mode) {
		playMode = mode;
	}

	public void ChoseDiff () {
		playBotDiff = Mathf.Clamp(Mathf.RoundToInt(open2dmode ? botDiff2d.value : botDiff.value), 0, 4);
	}

	public void ChosePlayers (int count) {
		playPlayerCount = count;
	}

	public void ChoseP1controls (int keyboard) {
		playP1controls = keyboard == 1;
	}

	public void ChosePlayerBlue (int player) {
		playPlayerTeams[player] = 1;
	}

	public void ChosePlayerRed (int player) {
		playPlayerTeams[player] = 2;
	}

	//the Play button
	public void Play () {
		//a field that is not a number counts as 0: no time limit, no bots
		int.TryParse((open2dmode ? timeInput2d : timeInput).text, out playTime);
		int.TryParse((open2dmode ? botInput2d : botInput).text, out playBotCount);
		playTime = Mathf.Max(0, playTime);
		playBotCount = Mathf.Max(0, playBotCount);
		ChoseDiff();
		if(open2dmode) {
			for(int i = 0; i < pname2d.Length; i++) playPlayerNames[i] = pname2d[i].text;
		} else {
			playPlayerName = pname3d.text;
			playPlayerCount = 1;
			playP1controls = true;		//the one 3D player plays with the keyboard and the mouse
		}
		PlayDataStorage.Save(open2dmode);
		Globals.Set2dMode(open2dmode);
		playReady = true;
		Globals.mode = 1;
		MapEditor.editing = false;
		SceneManager.LoadScene("game");
	}

	//the Edit button: the chosen map in the editor, with no bots and no clock
	public void Edit () {
		playBotCount = 0;
		playTime = 0;
		playMode = 0;
		playPlayerCount = 1;
		Globals.Set2dMode(false);
		playReady = true;
		Globals.mode = 0;
		MapEditor.editing = true;
		EditHistory.Clear();
		SceneManager.LoadScene("game");
	}
}

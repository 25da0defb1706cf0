using UnityEngine;

/// <summary>
/// Loads the last-used menu settings into the main menu once, and writes them back on Save.
/// </summary>
public class PlayDataStorage : MonoBehaviour {
	
	public MainMenu menu;
	
	private bool loaded;
	public bool is2d;
	
	void Update () {
		// This is set every frame, before the once-only guard.
		MainMenu.open2dmode = is2d;
		//While the options screen is being built behind the main menu, this will iterate thru Update()s for a bit.
		//To fix that, I've added the loaded bool here.
		if(loaded) return;
		loaded = true;
		//(this could also be fixed by making the options screen actually disabled rather than covered up by the main menu?)
		
		if(!is2d) {
			MainMenu.me.ChoseMap(Options.lastMap);
			menu.ChoseMode(Options.lastMode);
			menu.timeInput.text = Options.lastTimeLim.ToString();
			menu.botDiff.value = Options.lastBotDiff;
			menu.ChoseDiff ();
			menu.botInput.text = Options.lastBotCount.ToString();
			menu.pname3d.text = Options.lastName;
		} else {
			MainMenu.me.ChoseMap(Options.lastMap2d);
			menu.ChoseMode(Options.lastMode2d);
			menu.timeInput2d.text = Options.lastTimeLim2d.ToString();
			menu.botDiff2d.value = Options.lastBotDiff2d;
			menu.ChoseDiff ();
			menu.botInput2d.text = Options.lastBotCount2d.ToString();
			menu.ChosePlayers(Options.lastPlayerCount);
			menu.ChoseP1controls(Options.lastP1controls? 1:0);
			// Options.lastNames2d must be at least as long as menu.pname2d, and lastTeams2d as
			// long as pteam2d.
			for(int i=0; i<menu.pname2d.Length; i++) menu.pname2d[i].text = Options.lastNames2d[i];
			for(int i=0; i<menu.pteam2d.Length; i++) {
				// A team of 1 means blue; any other value means red.
				if(Options.lastTeams2d[i]==1) menu.ChosePlayerBlue(i);
				else menu.ChosePlayerRed(i);
			}
		}
	}
	
	/// <summary>
	/// for2d chooses which set of Options fields is written. Only the 2D set stores player count,
	/// controls, names and teams.
	/// </summary>
	public static void Save (bool for2d=false) {
		if(!for2d) {
			Options.lastMap = MainMenu.playMap;
			Options.lastMode = MainMenu.playMode;
			Options.lastTimeLim = MainMenu.playTime;
			Options.lastBotCount = MainMenu.playBotCount;
			Options.lastBotDiff = MainMenu.playBotDiff;
			Options.lastName = MainMenu.playPlayerName;
		} else {
			Options.lastMap2d = MainMenu.playMap;
			Options.lastMode2d = MainMenu.playMode;
			Options.lastTimeLim2d = MainMenu.playTime;
			Options.lastBotCount2d = MainMenu.playBotCount;
			Options.lastBotDiff2d = MainMenu.playBotDiff;
			Options.lastPlayerCount = MainMenu.playPlayerCount;
			Options.lastP1controls = MainMenu.playP1controls;
			// These loops are bounded by the Options arrays, so the MainMenu arrays must be at
			// least that long.
			for(int i=0; i<Options.lastNames2d.Length; i++) Options.lastNames2d[i] = MainMenu.playPlayerNames[i];
			for(int i=0; i<Options.lastTeams2d.Length; i++) Options.lastTeams2d[i] = MainMenu.playPlayerTeams[i];
		}
		Options.SaveConfig ();
	}
}

using UnityEngine;
using System;
using System.IO;
using System.Reflection;

/// <summary>
/// The options dialog and the settings it keeps, with the menu's last choices. They are written to
/// a config file under Application.persistentDataPath and read back when the program starts.
/// </summary>
public class Options : MonoBehaviour {
	public const string configFile = "config.txt";

	public static bool shadows = true;
	public static bool filters = true;
	public static int shells = 2;		//0 none, 1 no shadows, 2 full
	public static int wpnswitching = 1;		//0 never, 1 only from the default gun, 2 always
	public static bool colorblind = false;

	public static string lastMap = "arena";
	public static int lastMode = 0;
	public static int lastTimeLim = 5;
	public static int lastBotCount = 4;
	public static int lastBotDiff = 2;
	public static string lastName = "Player";
	public static string lastMap2d = "arena";
	public static int lastMode2d = 0;
	public static int lastTimeLim2d = 5;
	public static int lastBotCount2d = 2;
	public static int lastBotDiff2d = 2;
	public static int lastPlayerCount = 2;
	public static bool lastP1controls = true;
	public static string[] lastNames2d = new string[] {"Player 1", "Player 2", "Player 3", "Player 4"};
	public static int[] lastTeams2d = new int[] {1, 2, 1, 2};

	/// <summary>
	/// This runs on the first use of Options, so Application.persistentDataPath must already be set
	/// by then.
	/// </summary>
	static Options () {
		LoadConfig();
	}

	static string ConfigPath () {
		return Path.Combine(Application.persistentDataPath, configFile);
	}

	/// <summary>
	/// Every public static field declared here is a setting; adding one adds it to the file. The
	/// constant configFile is skipped as a literal.
	/// </summary>
	static FieldInfo[] Settings () {
		return typeof(Options).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
	}

	public static void SaveConfig () {
		using(StreamWriter w = new StreamWriter(ConfigPath())) {
			foreach(FieldInfo f in Settings()) {
				if(f.IsLiteral) continue;
				object v = f.GetValue(null);
				Array a = v as Array;
				if(a != null) {
					string[] parts = new string[a.Length];
					for(int i = 0; i < a.Length; i++) parts[i] = Convert.ToString(a.GetValue(i));
					// Array elements are joined with '|': lastTeams2d is written as 1|2|1|2.
					w.WriteLine(f.Name + "=" + string.Join("|", parts));
				} else {
					w.WriteLine(f.Name + "=" + Convert.ToString(v));
				}
			}
		}
	}

	//a missing file keeps the defaults; a line that does not parse keeps that setting's default
	static void LoadConfig () {
		string path = ConfigPath();
		if(!File.Exists(path)) return;
		foreach(string line in File.ReadAllLines(path)) {
			int eq = line.IndexOf('=');
			if(eq < 0) continue;
			// Unknown names and lines without '=' are skipped.
			FieldInfo f = typeof(Options).GetField(line.Substring(0, eq), BindingFlags.Public | BindingFlags.Static);
			if(f == null || f.IsLiteral) continue;
			string val = line.Substring(eq + 1);
			try {
				if(f.FieldType.IsArray) {
					Array a = (Array)f.GetValue(null);
					string[] parts = val.Split('|');
					// Arrays are filled in place and never change length. Extra parts are ignored,
					// and missing parts keep their defaults.
					for(int i = 0; i < a.Length && i < parts.Length; i++) a.SetValue(Convert.ChangeType(parts[i], f.FieldType.GetElementType()), i);
				} else {
					f.SetValue(null, Convert.ChangeType(val, f.FieldType));
				}
			} catch(Exception e) when (e is FormatException || e is OverflowException) {
			}
		}
	}
}

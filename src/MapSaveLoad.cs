using UnityEngine;
using System;
using System.Globalization;
using System.IO;

/// <summary>
/// Loads a map: a version line, then one line for each block ("block" and its two corners) and for
/// each map object ("object", its prefab name and position).
/// </summary>
public class MapSaveLoad : MonoBehaviour {
	public const string version = "MAP 1";
	public const string mapFolder = "maps";
	public const string mapExtension = ".txt";
	public const float deathDepth = 50;		//how far below the lowest block a soldier dies

	//-3 file not found, -2 corrupted or incompatible, -1 other error, otherwise the number of lines read
	public static int LoadMap (string name, bool additive) {
		string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mapFolder, name + mapExtension);
		if(!File.Exists(path)) {
			MainMenu.error = "Map file not found!";
			return -3;
		}
		try {
			using(FileStream fs = File.OpenRead(path)) {
				return LoadMapStream(fs, additive);
			}
		} catch(Exception) {
			MainMenu.error = "Error occurred while loading map!";
			return -1;
		}
	}

	public static int LoadMapStream (Stream stream, bool additive) {
		string[] lines;
		using(StreamReader r = new StreamReader(stream)) {
			lines = r.ReadToEnd().Split('\n');
		}
		if(lines[0].Trim() != version) {
			MainMenu.error = "Map file corrupted or incompatible!";
			return -2;
		}
		if(!additive) Clear();
		float lowest = float.MaxValue;
		int count = 0, kind;
		for(int i = 1; i < lines.Length; i++) {
			string[] w = lines[i].Trim().Split(new char[] {' ', '\t'}, StringSplitOptions.RemoveEmptyEntries);
			if(w.Length == 0) continue;
			try {
				if(w[0] == "block" && w.Length == 7) {
					Vector3 a = new Vector3(Num(w[1]), Num(w[2]), Num(w[3]));
					Vector3 b = new Vector3(Num(w[4]), Num(w[5]), Num(w[6]));
					GameObject go = Instantiate(MapEditor.me.blockPrefab, (a + b) * 0.5f, Quaternion.identity);
					go.name = MapEditor.me.blockPrefab.name;
					go.transform.localScale = Vector3.Max(a, b) - Vector3.Min(a, b);
					go.GetComponent<Block>().Init(false);
					lowest = Mathf.Min(lowest, Mathf.Min(a.y, b.y));
				} else if(w[0] == "object" && w.Length == 5 && (kind = EditMode.getObjectInd(w[1])) >= 0) {
					GameObject prefab = EditMode.me.availableObjects[kind];
					GameObject go = Instantiate(prefab, new Vector3(Num(w[2]), Num(w[3]), Num(w[4])), Quaternion.identity);
					go.name = prefab.name;
				} else {
					throw new FormatException(lines[i]);
				}
			} catch(FormatException) {
				MainMenu.error = "Map file corrupted or incompatible!";
				return -2;
			}
			count++;
		}
		MapEditor.yDeath = (lowest == float.MaxValue ? 0 : lowest) - deathDepth;
		AIOutliner.me.Build();
		return count;
	}

	static float Num (string s) {
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	//the old map is switched off at once: it is destroyed only at the end of the frame, and the
	//waypoints are built before that
	static void Clear () {
		foreach(Block b in Block.list.ToArray()) {
			b.gameObject.SetActive(false);
			Destroy(b.gameObject);
		}
		Block.list.Clear();
		foreach(MapObject mo in MapObject.list.ToArray()) Destroy(mo.gameObject);
		MapObject.list.Clear();
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The players' HUD: the gun panels (one set, or one for each split-screen player), the hit marker,
/// the scoreboards and the split-screen cameras.
/// </summary>
public class PlayerUI : MonoBehaviour {
	public static PlayerUI me;
	public const float hitMarkerTime = 0.2f;

	public GameObject[] mpCamera;
	public GameObject boardFFA;
	public GameObject boardTDM;
	public GameObject gunPanelPrefab;
	public Transform panelParent;
	public Transform[] mpPanelParent;
	public GameObject hitMarker;

	private float hitTimer;

	void Awake () {
		me = this;
	}

	void Update () {
		if(hitTimer > 0) {
			hitTimer -= Time.deltaTime;
			if(hitTimer <= 0) hitMarker.SetActive(false);
		}
		bool show = Clock.timeUp || Input.GetButton("Scoreboard");
		boardFFA.SetActive(show && Globals.curGameMode == 0);
		boardTDM.SetActive(show && Globals.curGameMode == 1);
	}

	public static void MarkHit () {
		me.hitMarker.SetActive(true);
		me.hitTimer = hitMarkerTime;
	}

	//pid -1 is the single HUD
	public static GunPanel CreateGunPanel (Gun gun, int pid) {
		GameObject g = Instantiate(me.gunPanelPrefab, pid < 0 ? me.panelParent : me.mpPanelParent[pid]);
		GunPanel panel = g.GetComponent<GunPanel>();
		panel.AssignGun(gun);
		return panel;
	}

	public static void DeletePanel (GunPanel panel, int pid) {
		Destroy(panel.gameObject);
	}

	public static void DeleteAllPanels () {
		foreach(Transform t in me.panelParent) Destroy(t.gameObject);
	}

	public static void mpDeleteAllPanels (int pid) {
		foreach(Transform t in me.mpPanelParent[pid]) Destroy(t.gameObject);
	}

	public static void RefreshOrder () {
		Order(Soldier.mainPlayer);
	}

	public static void mpRefreshOrder (int pid) {
		Order(Soldier.localPlayer[pid]);
	}

	//panels stack in inventory order, the chosen one in front
	static void Order (Soldier s) {
		GunHolder gh = s.gunholder;
		for(int i = 0; i < gh.inventory.Count; i++) {
			Gun g = gh.inventory[i].GetComponent<Gun>();
			if(!g.gunPanel) continue;
			g.gunPanel.targetDepth = i - gh.invCurrent;
			g.gunPanel.SetOrder(i);
			g.gunPanel.SetChosen(i == gh.invCurrent);
		}
	}

	//each local player gets a part of the screen and its own camera; a split screen also gives each
	//its own panels, while one player keeps the single HUD, where GunHolder puts its panels
	public static void InitMultiplayer () {
		int n = Soldier.localPlayerNum;
		bool split = n > 1;
		Globals.me.mainCamTr.gameObject.SetActive(false);
		if(split) {
			DeleteAllPanels();
			me.panelParent.gameObject.SetActive(false);
		}
		for(int i = 0; i < me.mpCamera.Length; i++) {
			bool on = i < n;
			me.mpCamera[i].SetActive(on);
			me.mpPanelParent[i].gameObject.SetActive(on && split);
			if(!on) continue;
			float w = n > 2 ? 0.5f : 1, h = split ? 0.5f : 1;
			me.mpCamera[i].GetComponent<Camera>().rect = new Rect(n > 2 ? (i % 2) * 0.5f : 0, split && i < (n > 2 ? 2 : 1) ? 0.5f : 0, w, h);
			Soldier.localPlayer[i].mysc.Reassign();
			if(!split) continue;
			//the guns already held get their panels on this player's HUD
			foreach(GameObject g in Soldier.localPlayer[i].gunholder.inventory) {
				Gun gun = g.GetComponent<Gun>();
				gun.gunPanel = CreateGunPanel(gun, i);
			}
			mpRefreshOrder(i);
		}
	}
}

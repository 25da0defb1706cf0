using UnityEngine;
using System.Collections.Generic;	//for dictionaries and queues
using System.Linq;		//for .ToDict() and .OrderByDescending()
using UnityEngine.UI;

/// <summary>
/// Scoreboard column for one team. It is refreshed every frame, adds rows for new soldiers and
/// re-sorts them by score.
/// </summary>
public class PlayerList : MonoBehaviour {
	
	public const float doubleClickInterval = 0.4f;
	public GameObject listItemPrefab;
	
	private float defHeight;
	private RectTransform recttr;
	private RectTransform rectparent;
	public float listItemHeight = 30;
	public int team;
	[HideInInspector]
	public Dictionary<Soldier, PlayerListEntry> listed = new Dictionary<Soldier, PlayerListEntry>();

	void Start () {
		recttr = GetComponent<RectTransform>();
		defHeight = recttr.sizeDelta.y;
		rectparent = transform.parent.GetComponent<RectTransform>();
		Refresh();
	}
	
	void OnEnable () {
		// defHeight is nonzero only after Start, so this skips the first enable, before the rects
		// are cached.
		if(defHeight != 0) Refresh();
	}
	
	// Update is called once per frame
	void Update () {
		Refresh();
	}
	
	public void Refresh (bool fullRebuild = false) {
		if(fullRebuild) {
			// Destroy is deferred to the end of the frame, so the old rows briefly coexist with
			// the new ones.
			foreach(Transform t in transform) Destroy(t.gameObject);		//destroy children
			listed.Clear();
		}
		
		foreach(Soldier s in Soldier.list) {
			if(s.team==team && !listed.ContainsKey(s)) {		//if in list AND not made yet
				GameObject lio = Instantiate(listItemPrefab, transform.position, Quaternion.identity);
				lio.transform.SetParent(transform, false);
				RectTransform ltr = lio.GetComponent<RectTransform>();
				// New rows start in insertion order; the sort below sets where they slide to.
				ltr.anchoredPosition = new Vector2(0, -listItemHeight*listed.Count);
				PlayerListEntry plie = lio.GetComponent<PlayerListEntry>();
				plie.soldier = s;
				plie.team = team;
				plie.plist = this;
				listed.Add(s, plie);
			}
		}
		
		//Sort the list by score and apply that to the item list transforms
		float j = 0;
		foreach(KeyValuePair<Soldier, PlayerListEntry> k in listed.OrderByDescending(key => key.Key.score)) {
			k.Value.ytarget = j;
			j -= listItemHeight;
		}
		
		// The height never drops below defHeight. For example, 5 rows of 30 with defHeight 100 and
		// a parent of 80 gives 150 - 80 = 70.
		recttr.sizeDelta = new Vector2(recttr.sizeDelta.x, Mathf.Max(listItemHeight*listed.Count, defHeight) - rectparent.rect.height);
	}
}

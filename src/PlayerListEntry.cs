/*
 * Keeps one scoreboard row in step with its soldier: it shows name and score (bold for the
 * player), rewrites either text only when that value changes, and slides the row toward the slot
 * PlayerList sets in ytarget. When the soldier is gone or changes team, the row takes itself out
 * of the list's dictionary and destroys itself, so the next Refresh on the matching team's list
 * builds a new row there.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerListEntry : MonoBehaviour {
	
	/// <summary>
	/// Units per second; at 60 fps a row moves 10 units per frame.
	/// </summary>
	public const float moveSpeed = 600;
	public const string playerTagBefore = "<b>";
	public const string playerTagAfter = "</b>";
	
	[HideInInspector]
	public PlayerList plist;
	[HideInInspector]
	public Soldier soldier;
	[HideInInspector]
	public float ytarget;
	
	private RectTransform lit;
	private Text nameText;
	private Text scoreText;
	private string prevName;
	private int prevScore;
	
	public int team;

	void Awake () {
		lit = GetComponent<RectTransform>();
		nameText = transform.Find("name").GetComponent<Text>();
		scoreText = transform.Find("score").GetComponent<Text>();
	}

	void OnEnable () {
		// Snaps to the assigned slot on re-enable instead of sliding there from a stale position.
		lit.anchoredPosition = new Vector2(0, ytarget);
	}

	void Start () {
		if(!soldier.isPlayer) nameText.text = soldier.username;
		else nameText.text = playerTagBefore+soldier.username+playerTagAfter;
		if(!soldier.isPlayer) scoreText.text = soldier.score.ToString();
		else scoreText.text = playerTagBefore+soldier.score.ToString()+playerTagAfter;
		prevName = soldier.username;
		prevScore = soldier.score;
	}
	
	void Update () {
		if(!soldier || soldier.team != team) {		//reclassified! (or, death maybe)
			plist.listed.Remove(soldier);		//remove
			Destroy(gameObject);
			return;
		}
		if(prevName != soldier.username) {		//renamed
			if(!soldier.isPlayer) nameText.text = soldier.username;
			else nameText.text = playerTagBefore+soldier.username+playerTagAfter;
			prevName = soldier.username;
		}
		if(prevScore != soldier.score) {
			if(!soldier.isPlayer) scoreText.text = soldier.score.ToString();
			else scoreText.text = playerTagBefore+soldier.score.ToString()+playerTagAfter;
			prevScore = soldier.score;
		}
		
		float mypos = lit.anchoredPosition.y;
		if(mypos != ytarget) {
			// MoveTowards never overshoots, so mypos ends exactly equal to ytarget and the check
			// above stops further moves.
			mypos = Mathf.MoveTowards(mypos, ytarget, moveSpeed*Time.deltaTime);
			lit.anchoredPosition = new Vector2(0, mypos);
		}
	}
}

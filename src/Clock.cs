using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts a timed match down while it runs and is not paused, and shows the time left as m:ss.
/// </summary>
public class Clock : MonoBehaviour {
	public static float playtime;		//seconds left
	public static bool timeUp;

	private Text text;

	void Awake () {
		timeUp = false;
		text = GetComponent<Text>();
	}

	void OnDestroy () {
		timeUp = false;		//the next match starts with the time running
	}

	void Update () {
		//a match with no time set (0) never runs out
		if(Globals.paused || timeUp || playtime <= 0) return;
		playtime -= Time.deltaTime;
		if(playtime <= 0) {
			playtime = 0;
			timeUp = true;
		}
		int secs = Mathf.CeilToInt(playtime);
		text.text = (secs / 60) + ":" + (secs % 60).ToString("00");
	}
}

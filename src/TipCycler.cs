/*
 * Shows a rotating list of gameplay tips in a UI Text while the menu object is active, fading each
 * tip over its last second before moving to the next. Tips mark highlighted words with << and >>,
 * which GetTip turns into rich text color tags whose alpha follows the same timer. lastTip is
 * static, so the position in the list is shared by all instances.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipCycler : MonoBehaviour {
	private Text text;
	private Color defcol;
	public GameObject menu;

	private float timer = 0;
	private string[] subs = new string[]{ "<<", ">>" };
	
	public string hicol = "00ffff";
	
	public float duration = 5f;
	public static int lastTip = 0;
	public static string[] tips = new string[]{
		"<<Free-For-All>> mode is each soldier on their own. <<Teams>> mode is two-team conflict.",
		"Fragging an enemy gives you <<+1 point>>. Fragging a teammate or yourself costs you <<-1 point>>.",
		"Your <<helmet>> can take some damage before falling off. After that, any headshots will pop your head off.",
		"Pick up your <<head>>, or someone else's head, to avoid bleeding to death after losing your head.",
		"Press <<View Mode>> key (default <<RIGHT MOUSE>>) to toggle first-person mode (and sniper zoom).",
		"Press <<View Side>> key (default <<MIDDLE MOUSE>>) to toggle left-handed view.",
		"Use <<mousewheel>> to change weapons, and zoom (when available). You can also use the <<Wheel Alt>> keys (default <<+ ->>).",
		"Press <<Reload>> key (default <<R>>) to manually reload. This discards remaining clip ammo and loads a new clip.",
		"Press <<Scoreboard>> key (default <<TAB>>) to view per-person scores.",
		"Hold down <<Crouch>> key (default <<LEFT CTRL>>) to crouch. This slightly improves aiming, and prevents you from falling off a ledge.",
		"Hold down <<Sprint>> key (default <<LEFT SHIFT>>) to run. This also auto-jumps when you hit a wall or run off a ledge.",
		"Collect a <<jetpack>> to fly by pressing <<Jump>> (default <<SPACE>>) again after jumping.",
		"Press <<Caps Lock>> to toggle <<slow motion>>.",
		};
	
	void Start () {
		text = GetComponent<Text>();
		defcol = text.color;
		timer = duration;
		GetTip ();
	}
	void Update () {
		if ( !menu.activeInHierarchy ) {
			// Outside the menu the text is cleared and the timer is frozen, so the tip resumes
			// where it stopped when the menu reopens.
			text.text = string.Empty;
			return;
		}
		timer -= Time.deltaTime;
		Color col = defcol;
		// In the final second, alpha is multiplied by the remaining time; for example, 0.5 seconds
		// left gives half the default alpha.
		if ( timer < 1 ) {
			col.a *= timer;
		}
		text.color = col;
		// The text is rebuilt every frame because the highlight color's alpha digits depend on
		// timer.
		GetTip ();
		// The tip advances once the timer reaches 0.1, wrapping to the first tip after the last.
		if ( timer <= 0.1f ) {
			timer = duration;
			lastTip ++;
			if ( lastTip >= tips.Length ) {
				lastTip = 0;
			}
			GetTip ();
		}
	}
	private void GetTip () {
		// The hex alpha is appended to hicol, so with hicol 00ffff and timer 5 the tag reads
		// color=#00ffffFF.
		text.text = tips[lastTip].Replace ( subs[0], "<color=#"+hicol+ToHexString(timer)+">" ).Replace(subs[1], "</color>");
	}
	public static string ToHexString( float x ) {
		// The value is clamped to 0..1, scaled to 0..255 and written as uppercase hex without
		// padding, so 0.03 gives 8 (the ceiling of 7.65) as a single digit.
		return Mathf.CeilToInt( Mathf.Clamp01(x) * 255 ).ToString("X");
	}
}

/*
 * Keeps a sound object's pitch in step with the global slow motion flag and destroys the object
 * once its clip stops when deleteOnSilence is set. It also offers a static helper that sets
 * 2D-mode volume from the nearest local player camera.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SoundControl : MonoBehaviour {
	private AudioSource au;
	private bool slowmo = false;
	public bool deleteOnSilence = true;

	// Use this for initialization
	void Awake () {
		au = gameObject.GetComponent<AudioSource>();
		CheckSlowmo();
	}
	void Update () {
		CheckSlowmo();
		if ( deleteOnSilence && !au.isPlaying ) {
			Object.Destroy ( gameObject );
		}
	}

	public static void ListenAs2d (AudioSource src, float maxVol) {
		if ( !Globals.is2D ) {
			return;
		}
		src.spatialBlend = 0;
		// drag in sideView mode
		Vector3 delta = PlayerUI.me.mpCamera[0].transform.position - src.transform.position;
		delta.z = 0;
		float nearest = delta.sqrMagnitude;
		for ( int i = 1; i < Soldier.localPlayerNum; i++ ) {
			delta = PlayerUI.me.mpCamera[i].transform.position - src.transform.position;
			delta.z = 0;
			float distSq = delta.sqrMagnitude;
			if ( distSq < nearest ) {
				nearest = distSq;
			}
		}
		nearest = Mathf.Sqrt(nearest);
		// Volume follows the source's custom rolloff curve, sampled at distance over maxDistance
		// and scaled by maxVol.
		src.volume = maxVol * src.GetCustomCurve(AudioSourceCurveType.CustomRolloff).Evaluate(nearest / src.maxDistance);
	}
	public void CheckSlowmo () {
		// Pitch changes only when the flag flips, so multiplying on entry and dividing on exit
		// restores the original pitch. Awake calls this first, so a sound created during slow
		// motion is slowed too.
		if ( slowmo != Globals.me.slowmo ) {
			slowmo = Globals.me.slowmo;
			if ( slowmo ) {
				au.pitch *= Globals.slowMultiplier;
			}
			else {
				au.pitch /= Globals.slowMultiplier;
			}
		}
	}
}

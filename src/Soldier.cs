using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One soldier, player or bot: team, score, health, helmet and head, and the parts the other scripts
/// reach through it. Death and respawn are SoldierDeath's.
/// </summary>
public class Soldier : MonoBehaviour {
	/// <summary>
	/// Soldiers join in Awake and leave in OnDestroy.
	/// </summary>
	public static List<Soldier> list = new List<Soldier>();
	public static Soldier mainPlayer;
	public static Soldier[] localPlayer = new Soldier[0];
	public static int localPlayerNum = 1;
	public static int botCount;

	public enum hitType {BULLET, EXPLOSION, BURN, JETPACK};

	public const float helmHealthMax = 0.5f;
	public const float bleedRate = 0.05f;		//health lost per second without a head
	public const float headPickupDist = 4.0f;
	public const float headPickupDelay = 1.0f;		//a head just lost flies off before it can be picked up
	public const float headshotLine = 0.3f;		//share of the hitmask height above its centre where the head starts
	public const float ghostMemory = 1.0f;		//seconds of positions kept for getGhostPosCompensated

	public int team;
	public bool isPlayer = true;
	public int playerInd = -1;
	public string username = "Player";
	public int score;
	[HideInInspector]
	public float health = 1;
	[HideInInspector]
	public float helmHealth = helmHealthMax;
	[HideInInspector]
	public bool hasHelm = true;
	[HideInInspector]
	public bool hasHead = true;
	[HideInInspector]
	public bool deadState;
	[HideInInspector]
	public Soldier lastHitFrom;
	[HideInInspector]
	public hitType lastHitType;
	[HideInInspector]
	public Vector3 lastHitPush;
	[HideInInspector]
	public List<Pickup> delayedPickup = new List<Pickup>();
	[HideInInspector]
	public List<float> delayedPickupTime = new List<float>();

	public GameObject helm;
	public SoldierHead head;
	[HideInInspector]
	public SoldierAnim anim;
	[HideInInspector]
	public SoldierDeath death;
	[HideInInspector]
	public Controller con;
	[HideInInspector]
	public GunHolder gunholder;
	[HideInInspector]
	public CapsuleCollider bodyCol;
	[HideInInspector]
	public Laserline2 laserline;
	[HideInInspector]
	public SoldierCamera mysc;
	[HideInInspector]
	public AudioSource au;

	private float headLostTime;
	private float bled;		//lost by bleeding since the blood last showed
	private List<float> ghostTime = new List<float>();
	private List<Vector3> ghostPos = new List<Vector3>();

	void Awake () {
		list.Add(this);
		Transform body = transform.Find("body");
		anim = body.GetComponent<SoldierAnim>();
		death = body.GetComponent<SoldierDeath>();
		con = GetComponent<Controller>();
		gunholder = con.gunHolderTr.GetComponent<GunHolder>();
		bodyCol = transform.Find("hitmask").GetComponent<CapsuleCollider>();
		laserline = GetComponentInChildren<Laserline2>(true);
		mysc = GetComponent<SoldierCamera>();
		au = GetComponent<AudioSource>();
		// The first player to wake becomes mainPlayer. The Unity null check also treats a
		// destroyed mainPlayer as none.
		if(isPlayer && !mainPlayer) mainPlayer = this;
	}

	void Start () {
		if(!isPlayer) {
			// The shown code only increments botCount, so names count up: the third bot to start
			// is "Bot 3".
			botCount++;
			username = "Bot " + botCount;
		}
		CheckLaser();
	}

	void OnDestroy () {
		list.Remove(this);
	}

	void Update () {
		//a taken pickup can be taken again once its time has passed
		for(int i = delayedPickupTime.Count - 1; i >= 0; i--) {
			if(Time.time >= delayedPickupTime[i]) {
				delayedPickup.RemoveAt(i);
				delayedPickupTime.RemoveAt(i);
			}
		}
		if(Globals.paused || deadState) return;

		ghostTime.Add(Time.time);
		ghostPos.Add(transform.position);
		// At least one sample always stays. Older than 1 second is dropped, which is about 51
		// samples at 0.02-second frames.
		while(ghostTime.Count > 1 && ghostTime[0] < Time.time - ghostMemory) {
			ghostTime.RemoveAt(0);
			ghostPos.RemoveAt(0);
		}

		if(transform.position.y < MapEditor.yDeath) health = 0;

		if(hasHelm && helmHealth <= 0) {		//helmet falls off
			hasHelm = false;
			if(helm) helm.SetActive(false);
		}

		if(!hasHead) {
			health -= bleedRate * Time.deltaTime;
			//the blood shows once the loss makes a particle
			bled += bleedRate * Time.deltaTime;
			// Blood shows only once the amount bled reaches bloodCountPer; the amount is passed on
			// and the count restarts.
			if(bled >= Globals.bloodCountPer) {
				Globals.Blood(transform.position, bled);
				bled = 0;
			}
			if(Time.time - headLostTime > headPickupDelay) foreach(SoldierHead h in SoldierHead.list) {
				// The distance is compared squared: 4 units is 16.
				if(h.owner || (h.transform.position - transform.position).sqrMagnitude > headPickupDist * headPickupDist) continue;
				Destroy(h.gameObject);
				death.RegainHead(true);
				// Only one head is regained per frame.
				break;
			}
		}
	}

	//localY is in the hitmask's own space
	public bool isHeadshot (float localY) {
		// With a height of 8 and the centre at 0, only localY above 2.4 counts.
		return localY > bodyCol.center.y + bodyCol.height * headshotLine;
	}

	public void RequestLoseHead (Vector3 force, Soldier from) {
		// hasHead drops first, so any further call does nothing until the head is regained.
		if(!hasHead) return;
		hasHead = false;
		headLostTime = Time.time;
		Rigidbody rb = head.GetComponent<Rigidbody>();
		rb.velocity = force;
		head.Duplicate();
		//the loose copy leaves the body
		foreach(Transform t in head.transform.parent) {
			SoldierHead h = t.GetComponent<SoldierHead>();
			// A head still marked inPlace stays under the shoulders.
			if(h && !h.inPlace) t.parent = null;
		}
		head.gameObject.SetActive(false);
		au.clip = Globals.me.headpopSound;
		au.Play();
	}

	public void CheckLaser () {
		if(!laserline) return;
		laserline.gameObject.SetActive(isPlayer && Globals.is2D && gunholder.gun && !deadState);
	}

	public void EquipJetpack () {
		// A soldier who already has a jetpack only gets a refill.
		if(con.jetpack) {
			con.jetpack.fuel = Jetpack.fuelMax;
			return;
		}
		GameObject g = Instantiate(Globals.me.defaultJetpack);
		g.transform.SetParent(anim.transform, false);
		g.transform.localPosition = Globals.me.jetpackLocalPos;
		Jetpack jp = g.GetComponent<Jetpack>();
		jp.soldier = this;
		jp.fuel = Jetpack.fuelMax;
		con.jetpack = jp;
	}

	//where the soldier was lag seconds ago
	public Vector3 getGhostPosCompensated (float lag) {
		float t = Time.time - lag;
		// The search runs newest first and returns the latest sample taken at or before now minus
		// lag. If every sample is newer, it returns the oldest; if there are none, the current
		// position.
		for(int i = ghostTime.Count - 1; i >= 0; i--) {
			if(ghostTime[i] <= t) return ghostPos[i];
		}
		return ghostPos.Count > 0 ? ghostPos[0] : transform.position;
	}

	public void ClearGhost () {
		ghostTime.Clear();
		ghostPos.Clear();
	}
}

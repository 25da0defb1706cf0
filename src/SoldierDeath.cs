using UnityEngine;

/// <summary>
/// Death and respawn of the soldier that owns this body: scores the kill, drops the gun and the
/// jetpack, and after the delay brings the soldier back at a spawn point of its team.
/// </summary>
public class SoldierDeath : MonoBehaviour {
	public static float spawnDelayCurrent = 0;		//delay for the next soldier that starts as a ghost
	public const float spawnDelay = 3.0f;
	public const float spawnStagger = 0.5f;		//ghosts joining together come in one after another
	public const float shieldTime = 3.0f;
	public const float discardSpeed = 10.0f;
	public const float discardPush = 20.0f;
	public const float discardLifetime = 10.0f;

	[HideInInspector]
	public bool fallenApart;
	[HideInInspector]
	public float invincible;
	public GameObject shield;
	public bool beginAsGhost = true;
	public Vector3 centralExplosion;		//local point the thrown parts fly away from

	private Soldier soldier;
	private float respawnTimer;

	void Awake () {
		soldier = transform.parent.GetComponent<Soldier>();
	}

	void Start () {
		//every soldier starts dead; a ghost waits for its turn, the others come in at once
		soldier.deadState = true;
		fallenApart = true;
		if(beginAsGhost) {
			respawnTimer = spawnDelayCurrent;
			spawnDelayCurrent += spawnStagger;
		}
		if(shield) shield.SetActive(false);
	}

	void Update () {
		if(Globals.paused) return;
		if(soldier.deadState) {
			respawnTimer -= Time.deltaTime;
			if(respawnTimer <= 0 && SpawnPoint.list.Count > 0 && !MapEditor.editing) Respawn();
			return;
		}
		if(invincible > 0) {
			invincible -= Time.deltaTime;
			if(invincible <= 0 && shield) shield.SetActive(false);
		}
		if(soldier.health <= 0) Die();
	}

	void Die () {
		soldier.deadState = true;
		fallenApart = true;
		respawnTimer = spawnDelay;
		Soldier killer = soldier.lastHitFrom;
		if(killer && killer != soldier && (killer.team == 0 || killer.team != soldier.team)) {
			killer.score++;
			if(Globals.curGameMode == 1 && killer.team > 0) Globals.teamScore[killer.team - 1]++;
		} else if(killer) {
			killer.score--;		//teammate or self
		} else {
			soldier.score--;
		}
		AudioClip[] dies = Globals.me.dieSound;
		if(dies != null && dies.Length > 0) {
			soldier.au.clip = dies[Random.Range(0, dies.Length)];
			soldier.au.Play();
		}
		GunHolder gh = soldier.gunholder;
		if(gh.activeGun) {
			gh.inventory.Remove(gh.activeGun);
			DiscardGun(centralExplosion, soldier.lastHitPush);
		}
		gh.DeleteAll(true);
		if(soldier.con.jetpack) soldier.con.jetpack.Dump();
		soldier.con.ResetInput();
		soldier.CheckLaser();
	}

	void Respawn () {
		SpawnPoint sp = null;
		int t = Mathf.Clamp(soldier.team, 0, SpawnPoint.group.Length - 1);
		if(SpawnPoint.group[t].Count > 0) sp = SpawnPoint.group[t][Random.Range(0, SpawnPoint.group[t].Count)];
		else sp = SpawnPoint.list[Random.Range(0, SpawnPoint.list.Count)];
		soldier.transform.position = sp.transform.position;
		soldier.ClearGhost();
		soldier.health = 1;
		soldier.hasHelm = true;
		soldier.helmHealth = Soldier.helmHealthMax;
		if(soldier.helm) soldier.helm.SetActive(true);
		RegainHead(false);
		soldier.lastHitFrom = null;
		soldier.lastHitPush = Vector3.zero;
		soldier.deadState = false;
		fallenApart = false;
		invincible = shieldTime;
		if(shield) shield.SetActive(true);
		soldier.con.ResetInput();
		AIController ai = soldier.GetComponent<AIController>();
		if(ai) ai.mustReset = true;
		if(!soldier.gunholder.activeGun) soldier.gunholder.EquipDefault();
		soldier.CheckLaser();
	}

	//throws the active gun away from the body's centre
	public void DiscardGun (Vector3 center, Vector3 push) {
		GameObject g = soldier.gunholder.activeGun;
		if(!g) return;
		g.transform.parent = null;
		Rigidbody rb = g.GetComponent<Rigidbody>();
		if(!rb) rb = g.AddComponent<Rigidbody>();
		Vector3 away = g.transform.position - transform.TransformPoint(center);
		rb.velocity = away.normalized * discardSpeed + push * discardPush;
		g.GetComponent<Gun>().SetAsDiscarded(discardLifetime);
	}

	public void RegainHead (bool withSound) {
		if(soldier.hasHead) return;
		soldier.hasHead = true;
		soldier.head.gameObject.SetActive(true);
		if(withSound) {
			soldier.au.clip = Globals.me.headpopSound;
			soldier.au.Play();
		}
	}
}

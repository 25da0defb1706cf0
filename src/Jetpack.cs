/*
 * Handles jetpack fuel, lift, sound and its behaviour after being dumped. The carrier calls
 * Propell with its CharacterController and gets back an upward velocity; this burns fuel, and
 * running dry calls Dump. Dump detaches the pack, adds a Rigidbody carrying the carrier's velocity
 * and a random spin, and clears the soldier's reference to it. A dumped pack falls with extra
 * gravity and explodes on a hard hit or below the death height. It is also destroyed when its
 * lifetime runs out or when the editor is active. Propell holds the sound's target volume up for a
 * short lock, and Update fades toward that target, stops silent playback and adjusts pitch for
 * slow motion.
 */
using UnityEngine;

public class Jetpack : MonoBehaviour
{
	public const float fuelMax = 7;
	public const float explodeMinForce = 40;
	public const float explodeDamage = 2;
	public const float explodeRange = 25;

	public float liftForce = 5;
	public float maxSpeedNormal = 60;
	public float maxSpeedIdle = 80;
	public float extraGrav = 80;
	public float lifetime = 10;
	public static float soundFadeDur = 0.2f;
	ParticleSystem prt;
	int layermask;
	[HideInInspector]
	public float fuel;
	bool dumped;
	Rigidbody rb;
	public Vector3 dumpMaxSpin;
	public AudioClip sound;
	AudioSource au;
	/// <summary>
	/// auVolLock is the time left before the target volume drops back to 0.
	/// </summary>
	float auTargetVol;
	float auVolLock;
	float saveVol;
	bool pausevol;
	bool slowmo;
	[HideInInspector]
	public Soldier soldier;

	void Awake()
	{
		prt = transform.GetChild(0).GetComponent<ParticleSystem>();
		// Only the block layer blocks lift from above.
		layermask = (1 << Globals.blockLayer);
		fuel = fuelMax;

		// sound
		if (sound && !au)
		{
			GameObject g = Instantiate(Globals.me.defaultSoundSource, transform.position, transform.rotation, transform);
			au = g.GetComponent<AudioSource>();
			au.clip = sound;
			au.loop = true;
			au.volume = 0;
			g.GetComponent<SoundControl>().deleteOnSilence = false;
		}
	}

	void Update()
	{
		if (!au)
			return;

		// pause
		if (Globals.paused != pausevol)
		{
			pausevol = Globals.paused;
			if (pausevol)
			{
				saveVol = au.volume;
				au.volume = 0;
			}
			else
				au.volume = saveVol;
		}
		if (Globals.paused)
			return;

		// slowmo
		CheckSlowmo();

		// volume
		if (auVolLock == 0)
			auTargetVol = 0;
		// Propell sets the lock to one fixed step, so the sound holds only while thrust keeps
		// being requested.
		auVolLock = Mathf.Max(0, auVolLock - Time.deltaTime);
		if (soundFadeDur <= 0)
			au.volume = auTargetVol;
		else
			au.volume = Mathf.MoveTowards(au.volume, auTargetVol, Time.deltaTime / soundFadeDur);
		if (au.volume == 0)
		{
			// pause sound
			if (au.isPlaying)
				au.Stop();
		}
		else
		{
			// play sound
			if (!au.isPlaying)
				au.Play();
		}
	}

	void FixedUpdate()
	{
		if (Globals.paused)
			return;

		// dumped = normal gravity + extra
		if (dumped)
		{
			if (MapEditor.editing)
			{
				Destroy(gameObject);
				return;
			}
			// As an acceleration this adds Physics.gravity times extraGrav times the step; with a
			// 0.02 s step and extraGrav 80, that is 1.6 times gravity.
			rb.AddForce(Physics.gravity * extraGrav * Time.fixedDeltaTime, ForceMode.Acceleration);
			lifetime -= Time.deltaTime;
			if (lifetime <= 0)
				Destroy(gameObject);
		}

		// fall
		if (dumped)
		{
			if (transform.position.y < MapEditor.yDeath)
			{
				Globals.Explosion(transform.position, explodeDamage, explodeRange, soldier, Soldier.hitType.JETPACK);
				Destroy(gameObject);
			}
		}
	}

	public Vector3 Propell(bool propell, CharacterController con, float deltaTime)
	{
		if (dumped || fuel <= 0)
			return Vector3.zero;

		// particles
		ParticleSystem.EmissionModule e = prt.emission;
		e.enabled = propell;

		if (propell)
		{
			// sound
			auTargetVol = 1;
			auVolLock = Time.fixedDeltaTime;

			// velocity
			float v = Mathf.Lerp(liftForce, 0, (con.velocity.y - maxSpeedNormal) / (maxSpeedIdle - maxSpeedNormal));
			if (v > 0)
			{
				// obstruction
				Ray raycyl = new Ray(con.transform.position + con.center, Vector3.up);
				// A block above, within half the controller height, cancels lift, and no fuel is
				// spent.
				if (Physics.SphereCast(raycyl, con.radius, con.height * 0.5f, layermask))
					return Vector3.zero;

				// fuel
				fuel -= deltaTime;
				if (fuel <= 0)
					Dump();

				return Vector3.up * v;
			}
		}
		return Vector3.zero;
	}

	public void Dump()
	{
		if (dumped)
			return;

		dumped = true;

		// particles
		ParticleSystem.EmissionModule e = prt.emission;
		e.enabled = false;

		// de-parent
		transform.parent = null;

		// rigidbody
		rb = gameObject.AddComponent<Rigidbody>();
		rb.interpolation = RigidbodyInterpolation.Interpolate;
		// spin
		Vector3 vspin = dumpMaxSpin;
		vspin.x *= Random.value;
		vspin.y *= Random.value;
		vspin.z *= Random.value;
		if (Random.value > 0.5f)
			vspin.x = -vspin.x;
		if (Random.value > 0.5f)
			vspin.y = -vspin.y;
		if (Random.value > 0.5f)
			vspin.z = -vspin.z;
		// velocity
		if (soldier)
		{
			CharacterController con = soldier.GetComponent<CharacterController>();
			if (con)
				rb.velocity = con.velocity;
		}
		// apply spin
		rb.AddRelativeTorque(vspin, ForceMode.VelocityChange);

		// carrier no longer refers to this jetpack
		if (soldier)
			soldier.con.jetpack = null;
	}

	public void CheckSlowmo()
	{
		// Pitch changes only when slow motion toggles, so the multiplier is not applied again
		// every frame.
		if (slowmo == Globals.me.slowmo)
			return;

		slowmo = Globals.me.slowmo;
		if (slowmo)
			au.pitch *= Globals.slowMultiplier;
		else
			au.pitch /= Globals.slowMultiplier;
	}

	public void OnCollisionEnter(Collision col)
	{
		// Impacts slower than explodeMinForce only bounce.
		if (col.relativeVelocity.magnitude < explodeMinForce)
			return;

		Globals.Explosion(transform.position, explodeDamage, explodeRange, soldier, Soldier.hitType.JETPACK);
		Destroy(gameObject);
	}
}

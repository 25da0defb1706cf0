/*
 * Runs one held weapon. Init places the gun at holdPos, mirrored for left-handed soldiers, and
 * builds its audio sources. Fire first checks the trigger, the shot interval, invincibility and
 * ammo. It then enables hit colliders through SetShotColliders and raycasts each pellet to apply
 * damage. It also places tracers and shells, plays the sound and widens the spread. Update decays
 * spread and delay, fades a looping sound and runs the destroy timer of a discarded gun. GunHolder
 * and GunFlamer read and set the public trigger, delay, ammo and clips fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class Gun : MonoBehaviour
{
    public string title;
    public Vector3 holdPos;
    public Vector3 handPrimary;
    public Vector3 handSecondary;
    public float kickbackAmount = 0.5f;
    public Vector3 shellPos;
    public GameObject shellPrefab;
    public Vector3 shellForce;
    /// <summary>
    /// Cached length of shellForce from Init; the random shell jitter in Fire is scaled by 10% of
    /// it.
    /// </summary>
    private float shellForceMag;
    public ParticleSystem muzzleFlash;
    public ParticleSystem muzzleSmoke;
    public int smokeCount = 5;
    public GameObject bulletPrefab;
    public const float minBulletTrailLength = 5f;

    private Transform muzzle;
    private int layermask;

    public float range = 500;
    public float damage = 0.2f;
    public int pelletCount = 1;
    public float headshotMultiplier = 1.5f;
    public const int hitmaskLayer = 9;

    /// <summary>
    /// Current spread, kept between inaccuracyMin and inaccuracyMax: each shot adds inaccuracyAdd
    /// and Update removes inaccuracyDec per second.
    /// </summary>
    private float inaccuracy;
    public float inaccuracyMin;
    public float inaccuracyMax;
    public float inaccuracyAdd;
    public float inaccuracyDec;
    public const float inaccuracyCrouchFactor = 0.75f;
    public const float inaccuracyFactor2d = 2f;

    public int ammoMax;
    [HideInInspector]
    public int ammo;
    public bool canReload;
    [Tooltip("Extra clips included with gun (-1 = infinite)")]
    public int clips;

    public bool isRocketLauncher;
    private GunRocketLauncher rocketLauncher;

    public bool isFlamer;
    private GunFlamer flamer;

    [HideInInspector]
    public GunScope scope;

    public bool semiAuto;
    /// <summary>
    /// Set by Fire while firing is requested; a semi-automatic gun fires again only after
    /// Fire(false) clears it, and GunFlamer reads it to switch its flame on.
    /// </summary>
    [HideInInspector]
    public bool trigger;
    public float minInterval;
    /// <summary>
    /// Seconds until the next shot is allowed; Fire sets it to minInterval and Update counts it
    /// down, and GunHolder sets 0.5 after a switch.
    /// </summary>
    [HideInInspector]
    public float delay;
    [HideInInspector]
    public bool triggerSec;

    [HideInInspector]
    public bool noParticles;
    private bool discarded;
    private Rigidbody rb;
    public float extraGrav;
    [HideInInspector]
    public float tillDestroy;

    [HideInInspector]
    public Soldier soldier;

    public Material transparentMat;
    [HideInInspector]
    public Material defMat;

    public Sprite icon;
    public Color iconColor;
    [HideInInspector]
    public GunPanel gunPanel;
    public float panelSort;

    public AudioClip sound;
    public bool continuousSound;
    public float soundFadeInDur;
    public float soundFadeOutDur;
    public const int audioCountMax = 5;
    public const float soundVol = 0.75f;
    /// <summary>
    /// Looping-sound state: Fire sets auTargetVol to 1 and auVolLock to minInterval; Update counts
    /// the lock down and drops the target to 0 only once it reaches 0, so the loop keeps playing
    /// while shots keep coming.
    /// </summary>
    private float auTargetVol;
    private float auVolLock;
    private AudioSource[] au;
    private int audioCount;
    /// <summary>
    /// Next AudioSource in the round robin of one-shot sounds.
    /// </summary>
    private int audioNext;
    private float saveVol;
    private bool pausevol;
    /// <summary>
    /// Slow-motion state last applied to the sources' pitch, so CheckSlowmo scales pitch once per
    /// change.
    /// </summary>
    private bool slowmo;

    void Awake()
    {
        MeshRenderer mr = GetComponent<MeshRenderer>();
        if (mr)
        {
            defMat = mr.sharedMaterial;
        }

        // A missing companion component clears the flag, so Fire never calls into an absent
        // launcher or flamer.
        if (isRocketLauncher)
        {
            rocketLauncher = GetComponent<GunRocketLauncher>();
            if (!rocketLauncher) isRocketLauncher = false;
        }
        if (isFlamer)
        {
            flamer = GetComponent<GunFlamer>();
            if (!flamer) isFlamer = false;
        }
        scope = GetComponent<GunScope>();
    }

    void Start()
    {
        Init();
    }
    public void Init()
    {
        // Refills the magazine and resets the pose; GunHolder.Equip calls it on a new gun after
        // setting soldier, and Start calls it as well.
        ammo = ammoMax;
        transform.localPosition = holdPos;
        if(soldier && soldier.anim.leftHanded)
        {
            // Left-handed soldiers hold the gun mirrored across local x, so holdPos (0.3, -0.2,
            // 0.5) becomes (-0.3, -0.2, 0.5).
            Vector3 leftPos = holdPos;
            leftPos.x = -leftPos.x;
            transform.localPosition = leftPos;
        }
        else
        {
            transform.localPosition = holdPos;
        }
        transform.localRotation = Quaternion.identity;

        shellForceMag = shellForce.magnitude;
        if (muzzleFlash)
        {
            muzzle = muzzleFlash.transform;
        }
        layermask = Globals.layermask;

        if (!sound) return;
        if (continuousSound)
        {
            // A looping sound uses one source that starts silent; Update fades it and starts or
            // stops it, and deleteOnSilence is cleared so the source survives silent stretches.
            au = new AudioSource[1];
            GameObject go = Instantiate(Globals.me.defaultSoundSource, transform.position, transform.rotation, transform);
            au[0] = go.GetComponent<AudioSource>();
            au[0].clip = sound;
            au[0].loop = true;
            au[0].volume = 0f;
            go.GetComponent<SoundControl>().deleteOnSilence = false;
        }
        else
        {
            // Enough sources to cover overlapping plays of one clip, capped at audioCountMax: a
            // 1.2 s clip at minInterval 0.5 gives ceil(2.4) = 3, while at 0.1 it gives 12, capped
            // to 5. The 0.01 floor keeps a zero interval from dividing by zero.
            audioCount = Mathf.CeilToInt(sound.length / Mathf.Max(minInterval, 0.01f));
            audioCount = Mathf.Min(audioCount, audioCountMax);
            au = new AudioSource[audioCount];
            for (int i = 0; i < au.Length; i++)
            {
                GameObject go = Instantiate(Globals.me.defaultSoundSource, transform.position, transform.rotation, transform);
                au[i] = go.GetComponent<AudioSource>();
                au[i].clip = sound;
            }
        }
        // Applies the current slow-motion pitch to the new sources.
        CheckSlowmo();
    }

    void OnDestroy()
    {
        // Removes this gun from every soldier's inventory so no GunHolder keeps listing it.
        foreach (Soldier s in Soldier.list)
        {
            s.gunholder.inventory.Remove(gameObject);
        }
    }

    void FixedUpdate()
    {
        if (Globals.paused) return;
        if (discarded)
        {
            // A discarded gun falls with extra downward acceleration, and entering the map editor
            // destroys it.
            rb.AddForce(Vector3.down * extraGrav, ForceMode.Acceleration);
            if (MapEditor.editing)
            {
                Destroy(gameObject);
                return;
            }
        }
    }
    void Update()
    {
        if(continuousSound && Globals.paused != pausevol)
        {
            pausevol = Globals.paused;
            if(pausevol)
            {
                saveVol = au[0].volume;
                au[0].volume = 0f;
            }
            else
            {
                au[0].volume = saveVol;
            }
        }
        if (Globals.paused) return;

        CheckSlowmo();
        // Spread decays toward inaccuracyMin: with inaccuracyDec 0.2 per second, 0.1 falls to 0.08
        // after 0.1 s.
        inaccuracy = Mathf.Max(inaccuracyMin, inaccuracy - inaccuracyDec * Time.deltaTime);
        if (delay > 0f)
        {
            delay -= Time.deltaTime;
        }
        if (continuousSound)
        {
            // The target stays at 1 only while the lock from the last shot is running.
            if (auVolLock == 0)
            {
                auTargetVol = 0;
            }
            auVolLock = Mathf.Max(0f, auVolLock - Time.deltaTime);
            if (au[0].volume < auTargetVol)
            {
                if (soundFadeInDur <= 0f)
                {
                    au[0].volume = auTargetVol;
                }
                else
                {
                    // The step is deltaTime divided by the fade duration, so going from 0 to 1
                    // takes soundFadeInDur seconds; a duration of zero or less jumps at once.
                    au[0].volume = Mathf.MoveTowards(au[0].volume, auTargetVol, Time.deltaTime / soundFadeInDur);
                }
            }
            else if(au[0].volume > auTargetVol)
            {
                if (soundFadeOutDur <= 0f)
                {
                    au[0].volume = auTargetVol;
                }
                else
                {
                    au[0].volume = Mathf.MoveTowards(au[0].volume, auTargetVol, Time.deltaTime / soundFadeOutDur);
                }
            }
            // The looping source plays only while it is audible.
            if (au[0].volume == 0f)
            {
                if (au[0].isPlaying)
                {
                    au[0].Stop();
                }
            }
            else
            {
                if (!au[0].isPlaying)
                {
                    au[0].Play();
                }
            }
        }
        // Countdown started by SetAsDiscarded.
        if(tillDestroy > 0f)
        {
            tillDestroy -= Time.deltaTime;
            if(tillDestroy <= 0f)
            {
                Destroy(gameObject);
            }
        }
    }
    public bool Fire(bool enable = true)
    {
        // Returns true only when a shot is fired. Passing false, or running out of match time,
        // releases the trigger, which re-arms a semi-automatic gun.
        if (enable == false || Clock.timeUp)
        {
            trigger = false;
            return false;
        }

        if (semiAuto && trigger)
        {
            return false;
        }
        if (delay > 0f)
        {
            return false;
        }
        if (soldier.death.invincible > 0f)
        {
            return false;
        }
        // The trigger counts as held even with an empty magazine. An empty gun therefore requests
        // a reload once (reloadDelta from 0 to 1) when clips remain or are infinite (-1).
        trigger = true;

        if (ammo <= 0)
        {
            if (canReload && clips != 0 && soldier.anim.reloadDelta == 0f)
            {
                soldier.anim.reloadDelta = 1f;
            }
            return false;
        }

        ammo--;
        delay = minInterval;
        // Enables the body colliders this shot may hit before any raycast.
        SetShotColliders(soldier);

        GameObject g;
        RaycastHit hit;
        Vector3 oldmuzzle = transform.position;
        if(muzzle) oldmuzzle = muzzle.position;
        Quaternion oldrot = transform.rotation;
        // With crosshair aim the gun is briefly turned toward aimPoint so pellets head there; its
        // rotation is restored after the pellets.
        if(!Globals.is2D && soldier.gunholder.aimByCrosshair)
        {
            transform.forward = soldier.gunholder.aimPoint - transform.parent.position;
        }
        for (int p = 0; p < pelletCount; p++)
        {
            float bulletLength = range;
            // Each pellet deviates from local forward by inaccuracy times a random point in the
            // unit circle, doubled in 2D. In 2D the world z is then flattened so the ray stays in
            // the play plane.
            Vector3 bulletDir = transform.TransformDirection(Vector3.forward + (Vector3)(inaccuracy * (Globals.is2D ? inaccuracyFactor2d : 1f) * Random.insideUnitCircle));
            if(Globals.is2D)
            {
                bulletDir.z = 0f;
            }
            bulletDir.Normalize();
            // The ray starts at the parent's position, not at the muzzle; the muzzle position only
            // sets where the tracer begins.
            if (Physics.Raycast(transform.parent.position, bulletDir, out hit, range, layermask))
            {
                bulletLength = hit.distance;
                g = hit.collider.gameObject;
                if (g.layer == hitmaskLayer)
                {
                    // Layer 9 colliders are soldier hit boxes whose parent carries the Soldier,
                    // and the hit's local y decides whether it is a headshot.
                    Soldier s = g.transform.parent.GetComponent<Soldier>();
                    Vector3 localhit = g.transform.InverseTransformPoint(hit.point);
                    s.lastHitFrom = soldier;
                    s.lastHitType = Soldier.hitType.BULLET;
                    if(soldier.isPlayer)
                    {
                        PlayerUI.MarkHit();
                    }
                    if (s.hasHead && s.isHeadshot(localhit.y))
                    {
                        // A helmet takes the plain damage and shows a spark. Otherwise a headshot
                        // deals damage times headshotMultiplier, such as 0.2 × 1.5 = 0.3. It also
                        // asks the head off with an impulse of bulletDir × 50 × damage, here of
                        // length 10.
                        if(s.hasHelm)
                        {
                            s.helmHealth -= damage;
                            Globals.Spark(hit.point, hit.normal);
                        }
                        else
                        {
                            s.health -= damage * headshotMultiplier;
                            Globals.Blood(hit.point, damage * headshotMultiplier);
                            s.RequestLoseHead(bulletDir * 50f * damage, soldier);
                        }
                    }
                    else
                    {
                        s.health -= damage;
                        Globals.Blood(hit.point, damage);
                    }
                }
                else
                {
                    Globals.Dust(hit.point, hit.normal);
                }
            }
            // Tracers no longer than minBulletTrailLength are skipped; a miss draws the full
            // range.
            if (!noParticles && bulletLength > minBulletTrailLength)
            {
                Globals.me.trailPool[Globals.me.trailPoolIndex].Place(oldmuzzle, transform.parent.position + bulletDir * bulletLength);
                Globals.me.trailPoolIndex++;
                // The tracer pool is a ring, so the oldest tracer is reused.
                if (Globals.me.trailPoolIndex >= Globals.trailPoolSize)
                {
                    Globals.me.trailPoolIndex = 0;
                }
            }
        }
        // The launcher and flamer add their own projectile to the shot.
        if(isRocketLauncher)
        {
            rocketLauncher.Fire();
        }
        if(isFlamer)
        {
            flamer.Fire();
        }

        if (!Globals.is2D && soldier.gunholder.aimByCrosshair)
        {
            transform.rotation = oldrot;
        }
        if (!noParticles)
        {
            if (muzzleFlash) muzzleFlash.Emit(1);
            if (muzzleSmoke) muzzleSmoke.Emit(smokeCount);
            if(Options.shells > 0 && shellPrefab)
            {
                // Ejection force is jittered by up to 10% of its own length in a random direction
                // and mirrored in x for left-handed soldiers. It is then turned into world space.
                Vector3 shellForceDir = shellForce + Random.onUnitSphere * (0.1f * shellForceMag);
                if(soldier.anim.leftHanded)
                {
                    shellForceDir.x = -shellForceDir.x;
                }
                shellForceDir = transform.TransformDirection(shellForceDir);
                if (shellPrefab == Globals.me.shellPrefab)
                {
                    Globals.me.shellPool[Globals.me.shellPoolIndex].Place(transform.TransformPoint(shellPos), transform.rotation, shellForceDir);
                    Globals.me.shellPoolIndex++;
                    // The shell pool is a ring. Only the shared default shell prefab is
                    // pooled; other prefabs are instantiated.
                    if (Globals.me.shellPoolIndex >= Globals.shellPoolSize)
                    {
                        Globals.me.shellPoolIndex = 0;
                    }
                }
                else
                {
                    g = Instantiate(shellPrefab, transform.TransformPoint(shellPos), transform.rotation);
                    Rigidbody rb = g.GetComponent<Rigidbody>();
                    rb.AddForceAtPosition(shellForceDir, rb.transform.position + 1f * Random.onUnitSphere, ForceMode.VelocityChange);
                    // Shell setting 1 keeps instantiated shells but turns off their shadows.
                    if (Options.shells == 1)
                    {
                        MeshRenderer mr = g.GetComponent<MeshRenderer>();
                        mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    }
                }
            }
        }
        if (continuousSound)
        {
            auTargetVol = 1f;
            auVolLock = minInterval;
        }
        else if (audioCount > 0)
        {
            // Each shot plays on the next source in the ring, so a new shot does not cut off the
            // previous one's sound.
            au[audioNext].volume = soundVol;
            SoundControl.ListenAs2d(au[audioNext], soundVol);
            au[audioNext].Play();
            audioNext++;
            if (audioNext >= audioCount)
            {
                audioNext = 0;
            }
        }

        // Each shot widens spread by inaccuracyAdd, or by 75% of it when fully crouched (crouching
        // at 1 or more), capped at inaccuracyMax. An inaccuracyAdd of 0.04 gives +0.04 standing
        // and +0.03 crouched.
        if (soldier.anim.crouching < 1f)
        {
            inaccuracy = Mathf.Min(inaccuracyMax, inaccuracy + inaccuracyAdd);
        }
        else
        {
            inaccuracy = Mathf.Min(inaccuracyMax, inaccuracy + inaccuracyAdd * inaccuracyCrouchFactor);
        }

        return true;
    }

    // The colliders a shot of this soldier meets; a rocket in flight sets them too.
    public static void SetShotColliders(Soldier soldier)
    {
        // Dead and invincible soldiers cannot be hit, and of the rest the shooter's teammates are
        // skipped except on team 0.
        foreach (Soldier s in Soldier.list)
        {
            CapsuleCollider col = s.bodyCol;
            if (s.deadState || s.death.invincible > 0f)
            {
                col.enabled = false;
            }
            else
            {
                col.enabled = s.team == 0 || s.team != soldier.team; //team No1 doesn't protect from friendly fire
            }
        }
        // The shooter's own collider is switched off last, so its rays cannot hit itself.
        soldier.bodyCol.enabled = false;
    }

    public void Reload()
    {
        // Clips 0 means no reserve, and -1 means infinite, so -1 is never decremented. Delay is
        // cleared so the gun can fire at once.
        if (!canReload || clips == 0) return;
        ammo = ammoMax;
        if (clips > 0) clips--;
        delay = 0f;
    }
    public void SetAsDiscarded(float lifetime)
    {
        // Detaches the gun from its soldier; FixedUpdate then adds extra gravity through rb, and
        // Update destroys the gun after lifetime seconds.
        soldier = null;
        discarded = true;
        rb = gameObject.GetComponent<Rigidbody>();
        tillDestroy = lifetime;
    }

    public void CheckSlowmo()
    {
        if(!sound)
        {
            return;
        }
        // Pitch is scaled only when the global slow-motion flag changes; multiplying on entry and
        // dividing on exit returns the starting pitch.
        if(slowmo == Globals.me.slowmo)
        {
            return;
        }
        slowmo = Globals.me.slowmo;
        for (int i = 0; i < au.Length; i++)
        {
            if(slowmo)
            {
                au[i].pitch *= Globals.slowMultiplier;
            }
            else
            {
                au[i].pitch /= Globals.slowMultiplier;
            }
        }
    }
}

using UnityEngine;

// this class controls the sprite (body and head etc) to face towards my target, which it
// selects from a list of soldiers.

public class AIAimer : MonoBehaviour
{
    // ideal behaviour on each difficulty
    // on easier difficulty, increases aim imprecision and object perception lag

    public const float diffAimImprovement = 0.5f; // how much to multiply scope improvement by

    public const float flucAimImprovement = 0.2f; // fluctuation in improvement (+/-)
    public const float flucCycle = 0.05f; // fluctuation in firing duty cycle
    public const float flucLag = 0.03f; // fluctuation in perception lag
    public const float flucOffset = 0.008f; // fluctuation in aiming offset

    public const float cycleDurationMin = 0.5f; // minimum duration for each duty cycle phase
    public const float cycleDurationMax = 2f; // maximum duration for each duty cycle phase

    public const float FieldOfView = 70f;		// maximum angle allowed for my field of view
    public const float FieldOfView2d = 120f;		// maximum angle allowed for my field of view

    public const float range = 1000f;	// my visual range in 3d
    public const float range2d = 200f;	// my visual range in 2d

    public const float accuracyToFire = 10f;	// how accurate they should be (how many degrees) before firing
    public const float persistFire = 0.5f;	// how long they continue to fire (in response to the trigger) past the initial state change

    public const float turnSpeed = 180f;	// default turning speed
    public const float turnSpeedFast = 360f;	// turning speed when tracking
    public const float angleChangeDelayMin = 0.8f;	// minimum time before switching angle when looking around
    public const float angleChangeDelayMax = 2f; // maximum time before switching angle when looking around

    public const int maxIterationsPerFrame = 20; // maximum iterations of soldiers to check per frame
    public const int maxRaycastsPerFrame = 4; // maximum LOS checks per frame

    public const float distanceFactorToSwitch = 0.6f; // factor to multiply by to determine whether a new target is closer

    public const float delayBeforeReconsideringMin = 2f; // range of delay before reconsidering which gun to use
    public const float delayBeforeReconsideringMax = 5f;
    public const float allowRangeFactorMin = 1f; // range of allowed target distance factor before changing guns
    public const float allowRangeFactorMax = 2f;
    public const float sameGunScoreMin = 0f; // range of preference for the gun already in use
    public const float sameGunScoreMax = 4f;
    public const float gunValueRandomizer = 1.2f; // random variation applied to each gun's value

    private bool holdFire;
    private float nextCycle;
    private float firingDutyCycle = 0.5f;

    private float persist;

    private float perceptionLag = 0.2f; // how long it takes them to register seeing a target (allowing you to hide behind cover & pop out)
    private float inaccOffset = 0.05f;      // determines how accurate they'll be
    private float scopeAimImprovement = 0.05f; // do not change (calculated on start based on difficulty)

    private float angleChangeNext;
    private Quaternion angleLook = Quaternion.identity;
    public float offsetChangeMin = 0.7f; // for varying the inaccuracy over time
    public float offsetChangeMax = 1.2f;
    private Vector3 offset;
    private float offsetTimer;

    public float maxTargetLinger = 2f; // how long to keep pursuing someone after last LOS

    private MouseLook look;
    private AIController ai;
    private Controller con;
    private Transform shoulders;

    private Soldier curTarget;
    private float curTargetLinger;
    private int curCheck;
    private Vector3 aimOffset = Vector3.zero;
    private Vector3 headOffset;

    private Soldier soldier;

    // for choosing guns
    private GunHolder gunholder;
    private float reconsiderTimer;
    private float delayBeforeReconsideringGun;

    private float allowRangeFactor; // how far away (as a factor) the target can be before they want to change guns
    private float sameGunScore; // how much they like the one they're already using (added to gun score)

    private float healthprev; // for detecting changes
    private float healthhelmprev;


    public static float[] diffDutyCycles = { 0.3f, 0.4f, 0.5f, 0.6f, 0.7f }; // how often they fire vs hold their fire
    public static float[] diffLags = { 0.3f, 0.25f, 0.2f, 0.15f, 0.1f }; // takes me longer to react on easier difficulty
    public static float[] diffOffsets = { 0.1f, 0.075f, 0.05f, 0.025f, 0.01f }; // spread of bullets

    public static int difficulty = 0; // range 0-4
    public static Vector2 lookAroundAngle = new Vector2(45f, 30f); // how far they look around

    void Awake()
    {
        shoulders = transform.Find("body").Find("shoulders");
        soldier = GetComponent<Soldier>();
        look = GetComponent<MouseLook>();
        ai = GetComponent<AIController>();
        con = GetComponent<Controller>();
    }

    // Use this for initialization
    void Start()
    {
        gunholder = soldier.gunholder;
        headOffset = Vector3.up * soldier.bodyCol.height * 0.3f; // same proportion as GhostPos

        // The duty cycle is the share of each on/off cycle spent firing; difficulty must stay 0-4
        // or these array lookups throw.
        firingDutyCycle = diffDutyCycles[difficulty] + Random.Range(-flucCycle, flucCycle);
        perceptionLag = diffLags[difficulty] + Random.Range(-flucLag, flucLag);
        inaccOffset = diffOffsets[difficulty] + Random.Range(-flucOffset, flucOffset);
        scopeAimImprovement = diffAimImprovement + Random.Range(-flucAimImprovement, flucAimImprovement);

        delayBeforeReconsideringGun = Random.Range(delayBeforeReconsideringMin, delayBeforeReconsideringMax);

        allowRangeFactor = Random.Range(allowRangeFactorMin, allowRangeFactorMax);
        sameGunScore = Random.Range(sameGunScoreMin, sameGunScoreMax);
    }

    void Update()
    {
        if (Globals.paused || soldier.deadState)
        {
            return;
        }

        if (reconsiderTimer > 0f)
        {
            reconsiderTimer -= Time.deltaTime;
        }

        nextCycle -= Time.deltaTime;

        if (nextCycle < 0f)
        {
            holdFire = !holdFire;
            nextCycle = Random.Range(cycleDurationMin, cycleDurationMax);
            if (holdFire)
            {
                // Hold phases are scaled by the non-firing share. At duty 0.5 a 2s roll gives 1s
                // of holding, and at duty 0.7 it gives 0.6s.
                nextCycle *= (1f - firingDutyCycle);
            }
            else
            {
                nextCycle *= (firingDutyCycle);
            }

        }

        offsetTimer -= Time.deltaTime;

        if (offsetTimer < 0f)
        {
            offsetTimer = Random.Range(offsetChangeMin, offsetChangeMax);
            // A fresh random direction every 0.7-1.2s makes the miss wander over time instead of
            // staying fixed to one side.
            offset = Random.onUnitSphere;
        }


        bool inLOS = false;

        float distToTarget = 0f;

        if (persist > 0f)
        {
            persist -= Time.deltaTime;
        }
        else
        {
            // The trigger is only released once persist runs out, so a burst carries on for
            // persistFire seconds after the aim leaves the target.
            con.trigger = false;
        }

        if (curTarget)
        {
            distToTarget = (curTarget.transform.position - shoulders.position).magnitude;
            if (!Globals.is2D)
            {
                inLOS = distToTarget < range;
            }
            else
            {
                inLOS = distToTarget < range2d;
            }

            if (inLOS)
            {
                // The LOS ray goes to the point actually visible (body or head), not always the
                // feet pivot, so a target seen only by its head stays in sight.
                inLOS = AIController.LOS(shoulders.position, curTarget.transform.position + aimOffset);
            }

            // Aiming at the lagged ghost position lets a target duck behind cover before the
            // soldier reacts.
            Vector3 aimAt = curTarget.getGhostPosCompensated(perceptionLag) + aimOffset;

            float offsetCalc = inaccOffset;

            if (gunholder.activeGun && gunholder.activeGun.GetComponent<GunScope>())
            {
                // A scope multiplies the spread by roughly 0.3-0.7, so scoped shots land tighter.
                offsetCalc *= scopeAimImprovement;
            }

            // The error grows with distance, so the angular error stays about constant. At 0.05
            // and 40m the aim point is off by 2m.
            aimAt += offsetCalc * distToTarget * offset;

            look.AimTo(aimAt, turnSpeedFast * Time.deltaTime);
            // Invincible targets are tracked but never fired at.
            if (inLOS && curTarget.death.invincible <= 0f)
            {
                float actualAngle = Vector3.Angle(shoulders.forward, (aimAt - shoulders.position));

                // The trigger needs the shoulders within accuracyToFire degrees of the aim point.
                if (actualAngle < accuracyToFire)
                {
                    if (reconsiderTimer <= 0f)
                    {
                        // Guns are only reconsidered while actually on target, so weapon swaps
                        // happen mid-engagement rather than at idle.
                        EvaluateGuns(distToTarget);
                    }

                    con.trigger = !holdFire;

                    persist = persistFire;
                }
            }

            if (curTarget.deadState)
            {
                curTarget = null;
            }

            // Linger counts the time since the target was last in sight.
            curTargetLinger = inLOS ? 0f : curTargetLinger + Time.deltaTime;

            if (curTargetLinger > maxTargetLinger)
            {
                curTarget = null;
            }
        }
        else
        {
            angleChangeNext -= Time.deltaTime;

            if (angleChangeNext < 0f)
            {
                angleChangeNext = Random.Range(angleChangeDelayMin, angleChangeDelayMax);

                if (!Globals.is2D)
                {
                    angleLook = Quaternion.Euler(Random.Range(-lookAroundAngle.y, lookAroundAngle.y), Random.Range(-lookAroundAngle.x, lookAroundAngle.x), 0f);
                }
                else
                {
                    // In 2D the yaw is either 0 or turnSpeed (180), so the soldier glances forward
                    // or back along the single axis.
                    angleLook = Quaternion.Euler(Random.Range(-lookAroundAngle.y, lookAroundAngle.y), (Random.value < 0.5f ? 0f : turnSpeed), 0f);
                }
            }
            // While idle, the soldier looks along its walking direction with a random tilt, so it
            // scans ahead of where it moves.
            look.AimTo(shoulders.position + angleLook * ai.moveTo, turnSpeed * Time.deltaTime);
        }

        // update targeting

        if (healthprev > soldier.health || healthhelmprev > soldier.helmHealth)
        {
            // Damage only redirects the soldier when it has no target in sight, so it does not get
            // pulled off a fight it is winning.
            if (!curTarget || !inLOS)
            {
                Soldier from = soldier.lastHitFrom;
                if (from && from != soldier)
                {
                    // Team 0 counts as no team: its members can target each other and be targeted
                    // by anyone.
                    if (from.team == 0 || from.team != soldier.team)
                    {
                        if (!from.deadState)
                        {
                            if (soldier.lastHitType == Soldier.hitType.BULLET || soldier.lastHitType == Soldier.hitType.EXPLOSION || soldier.lastHitType == Soldier.hitType.BURN)
                            {
                                // by design, if you're in the middle of firing at someone, a random hit from someone else won't distract them.
                                // For this behaviour, use LOS instead of inLOS

                                curTarget = soldier.lastHitFrom;
                                curTargetLinger = 0f;
                                aimOffset = Vector3.zero;
                            }
                        }
                    }
                }
            }
        }

        // Snapshots are taken every frame, even with no hit, so the next frame only reacts to new
        // damage.
        healthprev = soldier.health;
        healthhelmprev = soldier.helmHealth;

        int iterations = 0;

        // update list of targets
        for (int j = 0; j < maxIterationsPerFrame && j < Soldier.list.Count; j++)
        {
            // This returns rather than breaks; nothing follows the loop, but any code added after
            // it would be skipped on busy frames.
            if (iterations >= maxRaycastsPerFrame)
                return;

            // curCheck persists between frames, so the roster is swept round-robin a few soldiers
            // per frame instead of all at once.
            curCheck++;
            if (curCheck >= Soldier.list.Count)
                curCheck = 0;

            Soldier s = Soldier.list[curCheck];

            // A visible current target is skipped, so it cannot be replaced by itself and have its
            // linger reset here.
            if (s == soldier || s.deadState || (inLOS && s == curTarget)) // do not reconsider current target at this moment
                continue;

            if (s.team != 0 && s.team == soldier.team)
                continue; // do not target team members

            float dist = (s.transform.position - shoulders.position).magnitude;

            if (!Globals.is2D)
            {
                if (dist > range)
                    continue; // if it's out of range, it can't be seen

            }
            else
            {
                if (dist > range2d)
                    continue; // if it's out of range, it can't be seen
            }

            if (inLOS)
            {
                // With a target in sight, a newcomer must be under 60% of its distance. At 50m,
                // only soldiers nearer than 30m can take over.
                if (dist > distToTarget * distanceFactorToSwitch)
                {
                    continue; // out of range vs my current target
                }
            }

            float angle = Vector3.Angle(shoulders.forward, s.transform.position - shoulders.position);

            if (angle > (Globals.is2D ? FieldOfView2d : FieldOfView) * 0.5f)
                continue; // out of field of view

            // Each LOS raycast counts toward maxRaycastsPerFrame; a blocked body ray plus a head
            // ray costs two.
            iterations++;

            if (AIController.LOS(shoulders.position, s.transform.position))
            {
                aimOffset = Vector3.zero;
            }
            else
            {
                iterations++;
                if (AIController.LOS(shoulders.position, s.transform.position + headOffset))
                {
                    // The head is tried only when the body is hidden; the chosen offset is kept
                    // for both aiming and later LOS checks.
                    aimOffset = headOffset;
                }
                else
                {
                    continue; // don't target
                }
            }

            curTarget = s;
            curTargetLinger = 0f;
            inLOS = true;
        }
    }

    // this function decides which gun to use, by analysing my current target, my current inventory and how much I like
    // each type of gun
    void EvaluateGuns(float tardist)
    {
        // The timer is reset even if the gun stays the same, so choices are spaced by a
        // per-soldier delay of 2-5s.
        reconsiderTimer = delayBeforeReconsideringGun;
        int bestMatch = -1;
        float bestScore = 0f;

        for (int i = 0; i < gunholder.inventory.Count; i++)
        {
            Gun g = gunholder.inventory[i].GetComponent<Gun>();

            if (!g)
                continue;

            if (g.range * allowRangeFactor < tardist) continue; // no use, the target is outside my range with this weapon

            // Value is damage per second; the 0.001 floor stops a zero interval from dividing by
            // zero.
            float value = g.damage / Mathf.Max(0.001f, g.minInterval);

            if (g.pelletCount > 0)
            {
                // For shotguns, value counts every pellet as a hit.
                value *= g.pelletCount;
            }

            if (gunholder.inventory[i] == gunholder.activeGun)
                value += sameGunScore; // preference to the current gun

            // A random factor of 1/1.2 to 1.2 lets near-equal guns trade places between
            // evaluations.
            value *= Random.Range(1f / gunValueRandomizer, gunValueRandomizer);

            // bestScore starts at 0, so guns scoring 0 or less are never picked; if nothing
            // qualifies, the current gun is kept.
            if (value > bestScore)
            {
                bestMatch = i;
                bestScore = value;
            }
        }

        if (bestMatch != -1 && gunholder.inventory[bestMatch] != gunholder.activeGun)
        {
            gunholder.Change(bestMatch, false);
        }
    }
}

/*
 * Drives a flamethrower on the same object as a Gun. While a live soldier holds it, Update keeps
 * the particle emission in step with the gun's trigger. It also places the emitter at the parent
 * and aims it at the crosshair point. Each Gun.Fire calls Fire, which spawns a flame object with
 * random spread and hands it the owner, team, damage and size settings.
 */
using UnityEngine;

// attach the particle system here
public class GunFlamer : MonoBehaviour
{
    public ParticleSystem prt;
    private Transform prtTr;
    private ParticleSystem.EmissionModule em;
    private Gun gun;

    public GameObject flamePrefab;
    public float lifetime = 1.5f;

    public float damageRange = 10f;
    public float damageRate = 1f;

    public float maxAngle = 10f; // tilt in random direction, but only up to maxAngle
    public float maxSize = 40f;
    public float initVelocity = 60f;
    public AnimationCurve sizeCurve;
    public AnimationCurve velCurve;
    public AnimationCurve damageCurve;
    public AnimationCurve rangeCurve;

    void Awake()
    {
        prtTr = prt.transform;
        // EmissionModule writes through to its particle system, so this cached copy can switch
        // emission later.
        em = prt.emission;
        em.enabled = false;
        gun = GetComponent<Gun>();
    }

    void Update()
    {
        if (gun.soldier && !gun.soldier.deadState && transform.parent != null)
        {
            em.enabled = gun.trigger;
            prtTr.position = transform.parent.position;
            if (!Globals.is2D && gun.soldier.gunholder.aimByCrosshair)
            {
                prtTr.forward = gun.soldier.gunholder.aimPoint - transform.parent.position;
            }
        }
        else
        {
            em.enabled = false;
        }
    }

    public void Fire()
    {
        if (!flamePrefab) return;
        GameObject flameGo = Instantiate(flamePrefab, transform.parent.position, Quaternion.identity);
        Rigidbody rb = flameGo.GetComponent<Rigidbody>();
        if (rb)
        {
            // A random roll about forward followed by a tilt of up to maxAngle about right gives a
            // direction inside a cone of half-angle maxAngle around local forward. That direction
            // is scaled by initVelocity and turned into world space.
            Vector3 flameRot = Quaternion.Euler(Random.value * 360 * Vector3.forward) * (Quaternion.Euler(Vector3.right * Random.Range(-maxAngle, maxAngle)) * Vector3.forward);
            rb.velocity = transform.TransformDirection(flameRot * initVelocity);
        }

        FlamerParticle fp = flameGo.GetComponent<FlamerParticle>();
        fp.owner = gun.soldier;
        fp.team = gun.soldier.team;
        fp.lifetime = lifetime;
        fp.damageRange = damageRange;
        fp.damageRate = damageRate;
        fp.maxSize = maxSize;
        fp.sizeCurve = sizeCurve;

        fp.initVelocity = initVelocity;
        fp.velCurve = velCurve;
        fp.damageCurve = damageCurve;
        fp.rangeCurve = rangeCurve;
    }
}

/*
 * Drives one flamethrower particle over its lifetime. It slows the rigidbody, grows the collider
 * and burns nearby soldiers, with each effect scaled by curves sampled at the elapsed fraction of
 * lifetime, and then destroys itself.
 */
using UnityEngine;

public class FlamerParticle : MonoBehaviour {

  public Soldier owner;
  public int team;
  private float timer = 0;
  public float lifetime;
  public float damageRange;
  public float damageRate;
  public float maxSize;
  public AnimationCurve sizeCurve;
  public float initVelocity;
  public AnimationCurve velCurve;
  public AnimationCurve damageCurve;
  public AnimationCurve rangeCurve;
  Rigidbody rb;
  SphereCollider sphere;
  public const float soldierWidthHeightRatio = 0.5f;

  void Awake() {
    rb = transform.GetComponent<Rigidbody>();
    sphere = transform.GetComponent<SphereCollider>();
  }

  void FixedUpdate() {
    timer += Time.deltaTime;
    if (timer >= lifetime) {
      Destroy(gameObject);
      return;
    }
    //Shrink velocity
    float vel = initVelocity * velCurve.Evaluate(timer / lifetime);
    float cur = rb.velocity.magnitude;
    // The curve can only lower the speed; a particle already slower than the target is left alone.
    if (cur > 0 && vel < cur) {
      rb.velocity *= vel / cur;
    }
    //Increase size
    sphere.radius = Mathf.Max(0.1f, maxSize * sizeCurve.Evaluate(timer / lifetime));
    //Apply heat damage
    float rangeModified = damageRange * rangeCurve.Evaluate(timer / lifetime);
    foreach (Soldier s in Soldier.list) {
      if (s.deadState || s == owner) continue;
      // Team 0 skips the teammate check, so every other living soldier can be burned.
      if (team != 0 && s.team == team) continue; //don't damage team mate
      if (s.death.invincible > 0) continue; //don't damage invincible soldiers
      Vector3 diff = transform.position - s.transform.position;
      // Halving the vertical offset lets heat reach twice as far up or down as it does sideways.
      diff.y *= soldierWidthHeightRatio;
      float magn = diff.sqrMagnitude;
      if (magn >= rangeModified * rangeModified) continue;
      magn = Mathf.Sqrt(magn);
      // Damage falls off linearly with distance: with range 4 and distance 1, k is 0.75.
      float k = (rangeModified - magn) / rangeModified;
      s.lastHitFrom = owner;
      s.lastHitType = Soldier.hitType.BURN;
      s.lastHitPush = Vector3.zero;
      // damageRate is per second, scaled by frame time, the damage curve and the falloff.
      s.health -= damageRate * damageCurve.Evaluate(timer / lifetime) * k * Time.deltaTime;
      if (owner.isPlayer && owner != s) {
        PlayerUI.MarkHit();
      }
    }
  }

  void OnDrawGizmos() {
    Gizmos.color = new Color(1, 0, 0, 0.3f);
    Gizmos.DrawSphere(transform.position, sphere.radius);
  }

}

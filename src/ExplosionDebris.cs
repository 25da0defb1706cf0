/*
 * Moves a debris particle emitter along a random outward path under gravity, stops its emission
 * when lifetime runs out, and destroys it after linger more seconds.
 */
using UnityEngine;

public class ExplosionDebris : MonoBehaviour {

  public float startSpeedMin;
  public float startSpeedMax;
  private Vector3 speed;
  public float speedMax;
  public float lifetime;
  public Vector3 gravity;
  public float linger;

  void Start() {
    speed = Random.insideUnitSphere * Random.Range(startSpeedMin, startSpeedMax);
    // Flipping a negative z keeps the start direction in the local forward half before it is
    // turned into world space.
    if (speed.z < 0) speed.z = -speed.z;
    speed = transform.TransformDirection(speed);
  }

  void FixedUpdate() {
    // Motion stops once lifetime is negative; after that only the linger countdown in Update
    // continues.
    if (Globals.paused || lifetime < 0) return;
    transform.position += speed * Time.deltaTime;
    speed += gravity * Time.deltaTime;
    float sp = speed.magnitude;
    // Speed is capped at speedMax by rescaling, which keeps its direction.
    if (sp > speedMax) {
      speed *= speedMax / sp;
    }
  }

  void Update() {
    if (Globals.paused) return;
    if (lifetime >= 0) {
      lifetime -= Time.deltaTime;
      if (lifetime < 0) {
        ParticleSystem.EmissionModule emission = gameObject.GetComponent<ParticleSystem>().emission;
        emission.enabled = false;
      }
    } else {
      linger -= Time.deltaTime;
      if (linger < 0) {
        Destroy(gameObject);
      }
    }
  }

}

/*
 * Drives a rocket-launcher gun. The rocket child is visible only while the gun is ready and has
 * ammo, or when the gun has no soldier. Fire clones that rocket as a free-flying Rocket carrying
 * this launcher's damage, range and owner. The renderers are fetched in Awake but the Gun only in
 * Start, so Update needs Start to have run.
 */
using UnityEngine;

public class GunRocketLauncher : MonoBehaviour
{
	public ParticleSystem smokePrt;
	public int smokePrtEmit;
	public GameObject rocket;
	public float damage;
	public float range;
	Renderer rocketRndr;
	Renderer myRndr;
	Gun gun;
	bool showRocket = true;

	void Awake()
	{
		rocketRndr = rocket.GetComponent<Renderer>();
		myRndr = transform.GetComponent<Renderer>();
	}

	void Start ()
	{
		gun = GetComponent<Gun>();
	}
	
	void Update ()
	{
		if (Globals.paused)
			return;

		// rocket
		bool canShow = gun.delay <= 0 && gun.ammo > 0 || !gun.soldier;
		if (canShow != showRocket)
		{
			rocket.SetActive(canShow);
			showRocket = canShow;
		}
		if (showRocket && rocketRndr)
		{
			// If the rocket still has the gun's default or transparent material, it takes the
			// launcher's current material so the two match.
			if (rocketRndr.sharedMaterial == gun.defMat || rocketRndr.sharedMaterial == gun.transparentMat)
				rocketRndr.sharedMaterial = myRndr.sharedMaterial;
		}
	}

	public void Fire()
	{
		if (smokePrt)
			smokePrt.Emit(smokePrtEmit);

		GameObject g = Instantiate(rocket, transform.parent.position, rocket.transform.rotation);
		g.transform.parent = null;
		Rocket r = g.GetComponent<Rocket>();
		r.damage = damage;
		r.range = range;
		r.flying = true;
		r.soldier = gun.soldier;
		// The clone copies the source rocket's active state, which may be hidden, so it is
		// switched on here.
		if (!g.activeSelf)
			g.SetActive(true);
	}
}

/*
 * Manages a soldier's weapons: inventory holds gun objects sorted by panelSort and then by name.
 * invCurrent indexes the active gun, and only activeGun's object is active. Equip merges a
 * repeated pickup into the held gun's clips or instantiates a new one. Change cycles through the
 * list, and Update throws away an empty gun through DeleteCurrent. FixedUpdate casts a camera ray
 * to set aimPoint, which Gun and GunFlamer read for crosshair aiming. Each switch refreshes the
 * main player's or the split-screen player's gun panels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GunHolder : MonoBehaviour
{
    /// <summary>
    /// Orders guns by Gun.panelSort with object name as the tie-break; sorts 1 and 2 compare as -1,
    /// and equal sorts fall back to name order.
    /// </summary>
    public class Reorder : IComparer<GameObject>
    {
        public int Compare(GameObject x, GameObject y)
        {
            int r= x.GetComponent<Gun>().panelSort.CompareTo(y.GetComponent<Gun>().panelSort);
            if(r==0)
            {
                return x.name.CompareTo(y.name);
            }
            return r;
        }
    }

    public GameObject activeGun;
    [HideInInspector]
    public Gun gun;
    SoldierCamera cam;
    SoldierAnim anim;
    Soldier soldier;
    [HideInInspector]
    public List<GameObject> inventory = new List<GameObject>();
    /// <summary>
    /// Index of activeGun in inventory, -1 when empty; it is looked up again after every sort.
    /// </summary>
    [HideInInspector]
    public int invCurrent = -1;

    /// <summary>
    /// Switch animation progress: set to 1 on a change and counted down over switchDuration
    /// seconds; FixedUpdate skips aiming while it runs.
    /// </summary>
    [HideInInspector]
    public float switchPhase;
    public const float switchDuration = 0.5f;

    public static bool switchGunOnPickup = true;
    public bool aimByCrosshair;
    [HideInInspector]
    public Vector3 aimPoint;
    public const float aimRange = 1000f;

    void Awake()
    {
        // Expects to sit two levels under the SoldierAnim object and three under the Soldier.
        anim = transform.parent.parent.GetComponent<SoldierAnim>();
        soldier = transform.parent.parent.parent.GetComponent<Soldier>();
        cam = soldier.GetComponent<SoldierCamera>();
    }
    void Start()
    {
        if(activeGun)
        {
            gun = activeGun.GetComponent<Gun>();
            if(!inventory.Contains(activeGun))
            {
                inventory.Add(activeGun);
            }
            invCurrent = inventory.IndexOf(activeGun);
        }
        else
        {
            EquipDefault();
        }
    }
    void Update()
    {
        if (Globals.paused) return;
        if(switchPhase > 0f)
        {
            switchPhase -= Time.deltaTime / switchDuration;
        }
        if(activeGun)
        {
            // Once the gun is ready, empty and without reserve clips, it is thrown away;
            // DeleteCurrent leaves slot 0 in place.
            if(gun.delay <= 0f && gun.ammo <= 0 && gun.clips == 0 )
            {
                DeleteCurrent(true);
            }
        }
    }
    void FixedUpdate()
    {
        // Enables the same colliders as Gun.SetShotColliders, without the invincibility check, so
        // the camera ray can land on eligible soldiers. A miss aims at a point aimRange ahead.
        if (!aimByCrosshair || Globals.is2D || Globals.paused || soldier.deadState || switchPhase > 0f) return;
        CapsuleCollider col;
        foreach (Soldier s in Soldier.list)
        {
            col = s.bodyCol;
            if (s.deadState)
            {
                col.enabled = false;
            }
            else
            {
                col.enabled = s.team == 0 || s.team != soldier.team; //team No1 doesn't protect from friendly fire
            }
        }
        soldier.bodyCol.enabled = false;

        RaycastHit hit;
        if (Physics.Raycast(cam.camtr.position, cam.camtr.forward, out hit, aimRange, Globals.facemask))
        {
            aimPoint = hit.point;
        }
        else
        {
            aimPoint = cam.camtr.position + cam.camtr.forward * aimRange;
        }
    }

    public void setActiveGun(GameObject go)
    {
        if(activeGun && activeGun.activeSelf)
        {
            activeGun.SetActive(false);
        }
        activeGun = go;
        if(!activeGun.activeSelf)
        {
            activeGun.SetActive(true);
        }
        gun = activeGun.GetComponent<Gun>();
        // The animator takes the new gun's hand positions and kickback.
        anim.handPrimary = gun.handPrimary;
        anim.handSecondary = gun.handSecondary;
        anim.kickbackAmount = gun.kickbackAmount;
    }
    public void EquipDefault()
    {
        Equip(Globals.me.defaultGun);
    }
    public void Equip(GameObject gunPrefab)
    {
        // Switches to the pickup when switchGunOnPickup is set or nothing is held, but not while a
        // scoped gun is zoomed (cam.scope above 1). For a player, weapon-switch option 0 never
        // switches, and option 1 switches only away from the default gun.
        bool newGunActivated = switchGunOnPickup || !activeGun;
        if(gun && gun.scope && cam.scope > 1f)
        {
            newGunActivated = false;
        }

        if(soldier.isPlayer && activeGun)
        {
            if(Options.wpnswitching == 0 || (Options.wpnswitching == 1 && !activeGun.name.Equals(Globals.me.defaultGun.name)))
            {
                newGunActivated = false;
            }
        }

        Gun g = gunPrefab.GetComponent<Gun>();
        foreach(GameObject go in inventory)
        {
            if(go)
            {
                Gun g2 = go.GetComponent<Gun>();
                // A pickup with the same title merges into the held gun. Infinite (-1) clips win;
                // otherwise the pickup's clips plus one for its loaded magazine are added, so 2
                // held and 1 picked up gives 4.
                if (g2.title.Equals(g.title))
                {
                    if (g.clips == -1)
                    {
                        g2.clips = -1;
                    }
                    else if (g2.clips != -1)
                    {
                        g2.clips += g.clips + 1;
                    }

                    if (newGunActivated && activeGun != go)
                    {                          // switching per duplicate pickup
                        if (activeGun) activeGun.SetActive(false);
                        invCurrent = inventory.IndexOf(go);
                        setActiveGun(go);
                        switchPhase = 1f;
                        gun.delay = 0.5f;
                        soldier.CheckLaser();
                        if (soldier.isPlayer)
                        {
                            if (Soldier.localPlayerNum < 2)
                            {
                                PlayerUI.RefreshOrder();
                            }
                            else
                            {
                                PlayerUI.mpRefreshOrder(soldier.playerInd);
                            }
                        }
                    }

                    // Only the first match is merged.
                    return;
                }
            }
        }
        GameObject equip = Instantiate(gunPrefab);
        // The kept name is what Reorder's tie-break and the default-gun name check compare.
        equip.name = gunPrefab.name; // copy prefab name over Instantiate
        equip.transform.parent = transform;
        Gun equipGun = equip.GetComponent<Gun>();
        equipGun.enabled = true;
        equipGun.soldier = soldier;
        equipGun.Init();

        GunScope gs = equip.GetComponent<GunScope>();
        if (gs)
        {
            gs.enabled = true;
        }

        if (activeGun && newGunActivated)
        {
            activeGun.SetActive(false);
        }
        if(!newGunActivated)
        {
            equip.SetActive(false);
        }

        inventory.Add(equip);
        IComparer<GameObject> gc = new Reorder();
        // Sorting moves entries, so invCurrent is looked up again below.
        inventory.Sort(gc);

        if(newGunActivated)
        {
            invCurrent = inventory.IndexOf(equip);
            setActiveGun(equip);
            switchPhase = 1f;
            gun.delay = 0.5f;
        }
        else
        {
            invCurrent = inventory.IndexOf(activeGun);
        }
        soldier.CheckLaser();

        // A gun panel is created for the main player with fewer than two local players, or
        // otherwise for the split-screen player's own index.
        if (Soldier.localPlayerNum < 2)
        {
            if (soldier == Soldier.mainPlayer)
            {
                equipGun.gunPanel = PlayerUI.CreateGunPanel(equipGun, -1);
                PlayerUI.RefreshOrder();
            }
        }
        else if (soldier.playerInd >= 0)
        {
            equipGun.gunPanel = PlayerUI.CreateGunPanel(equipGun, soldier.playerInd);
            PlayerUI.mpRefreshOrder(soldier.playerInd);
        }
    }

    public void Change(int shift, bool relative = true)
    {
        // No switching while reloading. Indices wrap: past the end goes to 0 and below 0 goes to
        // the last, so with 3 guns index 2 plus 1 gives 0; an absolute index out of range wraps
        // the same way.
        if (soldier.anim.reloadDelta > 0f) return;
        int next = invCurrent;
        if (relative)
        {
            next += shift;
        }
        else
        {
            next = shift;
        }
        if (next >= inventory.Count)
        {
            next = 0;
        }
        if (next < 0)
        {
            next = inventory.Count - 1;
        }
        if (next == invCurrent)
        {
            return;
        }
        if (gun && gun.scope)
        {
            gun.scope.Unzoom();
        }
        if (activeGun)
        {
            activeGun.SetActive(false);
        }
        invCurrent = next;
        setActiveGun(inventory[next]);
        activeGun.SetActive(true);
        switchPhase = 1f;
        soldier.CheckLaser();
        gun.delay = 0.5f;
        if (Soldier.localPlayerNum < 2)
        {
            if (Soldier.mainPlayer == soldier)
            {
                PlayerUI.RefreshOrder();
            }
        }
        else if (soldier.playerInd >= 0)
        {
            PlayerUI.mpRefreshOrder(soldier.playerInd);
        }
    }

    public void DeleteCurrent(bool throwAway)
    {
        if (!activeGun)
        {
            return;
        }
        // Slot 0 is never removed.
        if(invCurrent == 0)
        {
            return;
        }
        if (gun && gun.scope)
        {
            gun.scope.Unzoom();
        }

        if (Soldier.localPlayerNum < 2)
        {
            if (soldier == Soldier.mainPlayer && gun.gunPanel)
            {
                PlayerUI.DeletePanel(gun.gunPanel, -1);
            }
        }
        else if (soldier.playerInd >= 0 && gun.gunPanel)
        {
            PlayerUI.DeletePanel(gun.gunPanel, soldier.playerInd);
        }

        inventory.Remove(activeGun);
        if (throwAway)
        {
            soldier.death.DiscardGun(soldier.death.centralExplosion, Vector3.zero);
        }
        else
        {
            Destroy(activeGun);
        }
        activeGun = null;
        // The index now points at the gun after the removed one or is clamped to the last: with 3
        // guns, removing index 2 leaves 2 and selects index 1.
        if (invCurrent >= inventory.Count)
        {
            invCurrent = inventory.Count - 1;
        }
        setActiveGun(inventory[invCurrent]);
        activeGun.SetActive(true);
        switchPhase = 1f;
        soldier.CheckLaser();
        gun.delay = 0.5f;
        if (Soldier.localPlayerNum < 2)
        {
            if (Soldier.mainPlayer == soldier)
            {
                PlayerUI.RefreshOrder();
            }
        }
        else if (soldier.playerInd >= 0)
        {
            PlayerUI.mpRefreshOrder(soldier.playerInd);
        }
    }

    public void DeleteAll(bool activeToo = false)
    {
        if (gun && gun.scope)
        {
            gun.scope.Unzoom();
        }
        if (Soldier.localPlayerNum < 2)
        {
            if (soldier == Soldier.mainPlayer)
            {
                PlayerUI.DeleteAllPanels();
            }
        }
        else if (soldier.playerInd >= 0)
        {
            PlayerUI.mpDeleteAllPanels(soldier.playerInd);
        }
        // Inactive guns are destroyed, and the active one only when activeToo is set; otherwise it
        // stays in the scene but leaves the list.
        foreach (GameObject go in inventory)
        {
            if (activeToo || !go.activeSelf)
            {
                Destroy(go);
            }
        }
        inventory.Clear();
        activeGun = null;
        gun = null;
        invCurrent = -1;
    }
}

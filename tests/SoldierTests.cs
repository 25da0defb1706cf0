/*
 * Checks how soldiers walk, jump, crouch and sprint, and covers pickups, the jetpack, helmet and
 * head loss, death and respawn, reloading and the headshot line. Each fact places the player or
 * bots with World helpers, drives them through input axes and buttons, and steps the game by
 * frames or by seconds through Program.Run. Positions are checked within ranges or to one decimal
 * place. Many waits are built from the game's own constants, such as rechargeTime, spawnDelay,
 * shieldTime or reloadDuration, often with a 0.1 second margin.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SoldierTests
{
    /// <summary>
    /// Returns the first pickup with that name; First throws if there is none, which fails the
    /// fact.
    /// </summary>
    static Pickup PickupNamed(string name) { return Pickup.list.First(p => p.name == name); }

    [Fact]
    public void ThePlayerWalksJumpsAndFallsBackOnTheFloor()
    {
        World.Match();
        Soldier p = World.Player(new Vector3(0, 4, 0));
        // Holding Vertical at 1 for 25 frames must carry the player 10 to 16 units along z while
        // its height stays at the floor level of 4.
        Input.SetAxis("Vertical", 1);
        World.Frames(25);
        Input.SetAxis("Vertical", 0);
        Assert.InRange(p.transform.position.z, 10, 16);
        Assert.Equal(4, p.transform.position.y, 1);
        Input.SetButton("Jump", true);
        World.Frames(10);
        Input.SetButton("Jump", false);
        // Ten frames of Jump must lift the player above 10, and 100 more frames must bring it back
        // down to 4.
        Assert.True(p.transform.position.y > 10);
        World.Frames(100);
        Assert.Equal(4, p.transform.position.y, 1);
    }

    [Fact]
    public void CrouchingStopsAtALedgeAndSprintingIsFaster()
    {
        World.Match();
        Soldier p = World.Player(new Vector3(-30, 12, 0));
        World.Frames(5);
        // Starting at (-30, 12, 0), walking right while crouched must stop between x -22 and -20
        // and keep height 12 instead of falling.
        Input.SetButton("Crouch", true);
        Input.SetAxis("Horizontal", 1);
        World.Frames(100);
        Assert.Equal(12, p.transform.position.y, 1);
        Assert.InRange(p.transform.position.x, -22, -20);
        // Input.Clear lets go of Crouch before the sprint part, so the two do not mix.
        Input.Clear();
        p.transform.position = new Vector3(-60, 4, -20);
        World.Frames(5);
        Input.SetButton("Sprint", true);
        Input.SetAxis("Vertical", 1);
        World.Frames(25);
        Input.Clear();
        // 25 frames of sprinting must cover 18 to 24 units, more than the 10 to 16 of the plain
        // walk.
        Assert.InRange(p.transform.position.z, -20 + 18, -20 + 24);
    }

    [Fact]
    public void PickupsHealGiveAJetpackAndAGunAndComeBackAfterTheirTime()
    {
        World.Match();
        Soldier p = World.Player(new Vector3(0, 4, 0));
        // Health is lowered first so that the medkit's heal back to 1 can be seen.
        p.health = 0.3f;
        p.transform.position = PickupNamed("Medkit").transform.position;
        World.Frames(2);
        Assert.Equal(1, p.health);
        Pickup med = PickupNamed("Medkit");
        // The used medkit waits in delayedPickup until its rechargeTime has passed.
        Assert.Contains(med, p.delayedPickup);
        p.transform.position = PickupNamed("JetpackPickup").transform.position;
        World.Frames(2);
        Assert.NotNull(p.con.jetpack);
        p.transform.position = PickupNamed("RiflePickup").transform.position;
        World.Frames(2);
        Assert.Contains(p.gunholder.inventory, g => g.GetComponent<Gun>().title == "Rifle");
        Assert.Equal("Rifle", p.gunholder.gun.title);		// from the default gun, a pickup takes over
        // The player is moved off the pickups before the wait, so nothing is picked up again
        // during it.
        p.transform.position = new Vector3(0, 4, 0);
        Program.Run(med.rechargeTime + 0.1f);
        Assert.DoesNotContain(med, p.delayedPickup);
    }

    [Fact]
    public void AJetpackLiftsWhileItsFuelLastsThenIsDropped()
    {
        World.Match();
        Soldier p = World.Player(new Vector3(0, 4, 0));
        p.EquipJetpack();
        Jetpack jp = p.con.jetpack;
        // Jump is pressed, let go and pressed again before being held for 100 frames, after which
        // fuel must be below fuelMax and height above 30.
        Input.SetButton("Jump", true);
        World.Frames(3);
        Input.SetButton("Jump", false);
        World.Frames(2);
        Input.SetButton("Jump", true);
        World.Frames(100);
        Assert.True(jp.fuel < Jetpack.fuelMax);
        Assert.True(p.transform.position.y > 30);
        // With 0.05 fuel left, five frames empty it, and the jetpack must come off the soldier and
        // lose its parent.
        jp.fuel = 0.05f;
        World.Frames(5);
        Input.Clear();
        Assert.Null(p.con.jetpack);
        Assert.Null(jp.transform.parent);
        // The explosion count is taken before the fall, so a higher count afterwards shows the
        // dropped jetpack exploded before being destroyed within the wait of up to 400.
        int blasts = Globals.me.explosion.GetComponent<ParticleSystem>().emitted;
        Assert.True(Program.RunUntil(() => jp == null, 400));
        Assert.True(Globals.me.explosion.GetComponent<ParticleSystem>().emitted > blasts);		// it hit the floor hard
    }

    [Fact]
    public void TheHelmetTakesHeadshotsThenTheHeadPopsAndItsOwnerBleedsUntilAHeadIsPickedUp()
    {
        World.Match(bots: 1);
        Soldier p = World.Player(new Vector3(0, 3, 0));
        Soldier b = World.Bot(new Vector3(0, 4, -20));
        Gun g = b.gunholder.gun;
        // Up to three shots are fired while the helmet lasts. Fire(false) lets go of the trigger
        // and delay 0 clears the wait between shots, so each Fire(true) shoots; the player is put
        // back in place before every shot.
        for (int i = 0; i < 3 && p.hasHelm; i++)
        {
            p.transform.position = new Vector3(0, 3, 0);
            g.Fire(false);
            g.delay = 0;
            Assert.True(g.Fire(true));
            World.Frames(1);
        }
        Assert.False(p.hasHelm);
        // Health is still 1 because the helmet took every hit.
        Assert.Equal(1, p.health);
        p.transform.position = new Vector3(0, 3, 0);
        g.Fire(false);
        g.delay = 0;
        g.Fire(true);
        Assert.False(p.hasHead);
        // Without a helmet, a head shot costs damage times headshotMultiplier; for example, damage
        // 0.2 with multiplier 2 would leave 1 - 0.4 = 0.6.
        Assert.Equal(1 - g.damage * g.headshotMultiplier, p.health, 3);
        World.Frames(1);
        // Single fails unless exactly one head has no owner.
        SoldierHead loose = SoldierHead.list.Single(h => !h.owner);
        Assert.False(loose.inPlace);
        float before = p.health;
        int blood = Globals.me.blood.GetComponent<ParticleSystem>().emitted;
        // The player is moved away from the loose head so it is not picked up before the bleeding
        // is measured.
        p.transform.position = new Vector3(40, 4, 30);
        // Waiting bloodCountPer / bleedRate seconds plus 0.1 must be long enough for health to
        // drop and for new blood particles to be emitted.
        Program.Run(Globals.bloodCountPer / Soldier.bleedRate + 0.1f);
        Assert.True(p.health < before);
        Assert.True(Globals.me.blood.GetComponent<ParticleSystem>().emitted > blood);
        p.transform.position = loose.transform.position;
        World.Frames(2);
        Assert.True(p.hasHead);
        // A destroyed Unity object compares equal to null, which shows that the picked-up head
        // object was removed.
        Assert.True(loose == null);
    }

    [Fact]
    public void ALooseHeadIsGoneAfterItsLifetime()
    {
        World.Match(bots: 1);
        Soldier b = World.Bot(new Vector3(0, 4, 0));
        // The bot is made to lose its head with an upward direction and a null second argument.
        b.RequestLoseHead(Vector3.up, null);
        World.Frames(1);
        SoldierHead loose = SoldierHead.list.Single(h => !h.owner);
        // The bot is moved far away so it cannot take its head back before the lifetime runs out.
        b.transform.position = new Vector3(60, 4, 0);
        Program.Run(SoldierHead.lifetimeMax + 1);
        Assert.True(loose == null);
    }

    [Fact]
    public void DeathScoresByTeamDropsTheGunAndRespawnsWithAShieldAtATeamSpawn()
    {
        World.Match(mode: 1, bots: 3);
        Soldier p = World.Player(new Vector3(0, 4, 0));
        Soldier enemy = Soldier.list.First(s => s.team == 2);
        Soldier mate = Soldier.list.First(s => s.team == 1 && !s.isPlayer);
        // The AI is turned off on every bot so that no bot moves or shoots during the fact.
        foreach (Soldier s in Soldier.list) if (!s.isPlayer) { s.GetComponent<AIAimer>().enabled = false; s.GetComponent<AIController>().enabled = false; }
        // Waits up to 200 for the chosen enemy and mate to be alive before anything is done to
        // them.
        Program.RunUntil(() => !enemy.deadState && !mate.deadState, 200);
        p.gunholder.Equip(Prefabs.rifle);
        GameObject rifle = p.gunholder.activeGun;
        // lastHitFrom decides who is credited when health reaches 0; here the enemy gains 1 and so
        // does team 2's score at index 1.
        p.lastHitFrom = enemy;
        p.health = 0;
        World.Frames(1);
        Assert.True(p.deadState);
        Assert.Equal(1, enemy.score);
        Assert.Equal(1, Globals.teamScore[1]);
        // The held rifle is dropped into the world, unparented and given a Rigidbody, and the
        // inventory is left empty.
        Assert.Null(rifle.transform.parent);
        Assert.NotNull(rifle.GetComponent<Rigidbody>());
        Assert.Empty(p.gunholder.inventory);

        mate.lastHitFrom = mate;		// a soldier that kills itself, or a teammate, loses a point
        mate.health = 0;
        World.Frames(1);
        Assert.Equal(-1, mate.score);

        // After spawnDelay plus 0.1, the player must be back at full health with the Pistol and an
        // active shield, near a team 1 spawn point: a squared distance under 2*2+1 = 5, about 2.24
        // units.
        Program.Run(SoldierDeath.spawnDelay + 0.1f);
        Assert.False(p.deadState);
        Assert.Equal(1, p.health);
        Assert.True(p.death.invincible > 0);
        Assert.True(p.death.shield.activeSelf);
        Assert.Equal("Pistol", p.gunholder.gun.title);
        Assert.Contains(SpawnPoint.group[1], sp => (sp.transform.position - p.transform.position).sqrMagnitude < 2 * 2 + 1);
        // The shield must be off once shieldTime has also passed.
        Program.Run(SoldierDeath.shieldTime);
        Assert.False(p.death.shield.activeSelf);
    }

    [Fact]
    public void FallingBelowTheMapKills()
    {
        World.Match();
        Soldier p = World.Player(new Vector3(0, 4, 0));
        // One unit below yDeath kills, and with no one credited for the kill, the player's own
        // score drops to -1.
        p.transform.position = new Vector3(0, MapEditor.yDeath - 1, 0);
        World.Frames(2);
        Assert.True(p.deadState);
        Assert.Equal(-1, p.score);
    }

    [Fact]
    public void AReloadRunsDownThenFillsTheGunFromAClip()
    {
        World.Match();
        Soldier p = World.Player(new Vector3(0, 4, 0));
        p.gunholder.Equip(Prefabs.rifle);
        Gun g = p.gunholder.gun;
        // Waiting switchDuration lets the rifle finish coming out before the reload.
        Program.Run(GunHolder.switchDuration);
        g.ammo = 3;
        Input.SetButton("Reload", true);
        World.Frames(2);
        Input.SetButton("Reload", false);
        // A reloadDelta above 0 means a reload is running, and it must be back at 0 after
        // reloadDuration plus 0.1.
        Assert.True(p.anim.reloadDelta > 0);
        Program.Run(SoldierAnim.reloadDuration + 0.1f);
        Assert.Equal(0, p.anim.reloadDelta);
        Assert.Equal(g.ammoMax, g.ammo);
        // The magazine is full again and one clip has been used, leaving 2.
        Assert.Equal(2, g.clips);
        Assert.Equal(Globals.me.reloadSound, p.au.clip);
    }

    [Fact]
    public void TheHeadshotLineIsAboveThreeTenthsOfTheHitmask()
    {
        World.Match();
        Soldier p = World.Player(new Vector3(0, 4, 0));
        // The hit heights 2.5 and 2.3 fall on either side of the headshot line for a soldier
        // standing at 4.
        Assert.True(p.isHeadshot(2.5f));
        Assert.False(p.isHeadshot(2.3f));
    }
}

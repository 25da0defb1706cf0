/*
 * Checks bullets, the inventory, rockets, explosions, flames, scopes, debris and the tracer pool
 * by placing a player and bots, firing guns directly through Gun.Fire, and stepping the game.
 * Shoot makes every call fire at once. BotOfTeam waits for a team to be alive and moves one of its
 * bots that still has AI on, and Others parks the remaining such bots far away with their AI off.
 * Pool indexes and particle counts are read before an action, so that a rise of one shows one
 * tracer, hole or blast was used.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WeaponTests
{
    static void Shoot(Gun g)
    {
        // Fire(false) lets go of the trigger first, since a semi-automatic gun fires only on a
        // fresh pull, and delay 0 clears the wait between shots; the assert fails if no shot goes
        // off.
        g.Fire(false);
        g.delay = 0;
        Assert.True(g.Fire(true));
    }

    static Soldier BotOfTeam(int team, Vector3 at)
    {
        // Waits up to 200 for every bot of the team to be alive, then takes the first one whose
        // AIAimer is still enabled.
        Program.RunUntil(() => Soldier.list.Where(s => !s.isPlayer && s.team == team).All(s => !s.deadState), 200);
        Soldier b = Soldier.list.First(s => !s.isPlayer && s.team == team && s.GetComponent<AIAimer>().enabled);
        // World.Bot expects the bot's index among non-player soldiers, in Soldier.list order.
        return World.Bot(at, Soldier.list.Where(s => !s.isPlayer).ToList().IndexOf(b));
    }

    // the bots the test does not place stand far off with their AI off
    static void Others()
    {
        foreach (Soldier s in Soldier.list.Where(s => !s.isPlayer && s.GetComponent<AIAimer>().enabled))
        {
            s.GetComponent<AIAimer>().enabled = false;
            s.GetComponent<AIController>().enabled = false;
            // ResetInput clears whatever the AI last pressed, so the parked bots stand still.
            s.con.ResetInput();
            s.transform.position = new Vector3(-70, 4, 30);
        }
    }

    [Fact]
    public void ABulletPassesTeammatesAndHitsTheEnemyBehindThem()
    {
        World.Match(mode: 1, bots: 3);
        Soldier p = World.Player(new Vector3(0, 4, 0));
        // The shooter at z 30 is turned 180 degrees to face the player at 0, with its teammate at
        // 15 in between.
        Soldier shooter = BotOfTeam(2, new Vector3(0, 4, 30));
        Soldier mate = BotOfTeam(2, new Vector3(0, 4, 15));
        shooter.transform.rotation = Quaternion.Euler(0, 180, 0);
        Others();
        float trails = Globals.me.trailPoolIndex;
        Shoot(shooter.gunholder.gun);
        // The teammate is unhurt while the player loses one shot's damage, so the bullet went past
        // the teammate; one tracer is used.
        Assert.Equal(1, mate.health);
        Assert.Equal(1 - shooter.gunholder.gun.damage, p.health, 3);
        Assert.Equal(shooter, p.lastHitFrom);
        Assert.Equal(Soldier.hitType.BULLET, p.lastHitType);
        Assert.Equal(trails + 1, Globals.me.trailPoolIndex);
    }

    [Fact]
    public void InFreeForAllTheFirstSoldierInLineIsHitAndABlockTakesABulletHole()
    {
        World.Match(bots: 2);
        Soldier p = World.Player(new Vector3(0, 4, 0));
        // Bot 0 shoots and bot 1 stands in the way; in free-for-all the first soldier in line is
        // the one hit.
        Soldier shooter = World.Bot(new Vector3(0, 4, 30), 0);
        Soldier between = World.Bot(new Vector3(0, 4, 15), 1);
        shooter.transform.rotation = Quaternion.Euler(0, 180, 0);
        Shoot(shooter.gunholder.gun);
        Assert.True(between.health < 1);
        Assert.Equal(1, p.health);
        shooter.transform.rotation = Quaternion.Euler(0, 90, 0);		// toward the wall
        int holes = Globals.me.holePoolIndex;
        Shoot(shooter.gunholder.gun);
        // The hole is taken from holePool at the index held before the shot.
        Assert.Equal(holes + 1, Globals.me.holePoolIndex);
        Assert.True(Globals.me.holePool[holes].gameObject.activeSelf);
    }

    [Fact]
    public void ASemiAutomaticGunNeedsTheTriggerReleasedAndAnEmptyGunAsksForAReload()
    {
        World.Match(bots: 1);
        Soldier b = World.Bot(new Vector3(0, 4, 0));
        Gun g = b.gunholder.gun;
        Shoot(g);
        g.delay = 0;
        // Without letting go of the trigger, a second shot fails even with no delay, and an empty
        // gun fails too and starts a reload at a reloadDelta of 1.
        Assert.False(g.Fire(true));
        g.ammo = 0;
        g.Fire(false);
        Assert.False(g.Fire(true));
        Assert.Equal(1, b.anim.reloadDelta);
    }

    [Fact]
    public void TheInventorySortsAddsClipsForADuplicateWrapsAroundAndNeverDropsSlotZero()
    {
        World.Match();
        Soldier p = World.Player(new Vector3(0, 4, 0));
        GunHolder gh = p.gunholder;
        gh.Equip(Prefabs.shotgun);
        gh.Equip(Prefabs.rifle);
        // The inventory stays sorted as Pistol, Rifle, Shotgun, whatever order the guns were
        // picked up in.
        Assert.Equal(new[] { "Pistol", "Rifle", "Shotgun" }, gh.inventory.Select(g => g.GetComponent<Gun>().title));
        Assert.Equal("Shotgun", gh.gun.title);		// the rifle came while the shotgun, not the default gun, was held
        Gun rifle = gh.inventory[1].GetComponent<Gun>();
        gh.Equip(Prefabs.rifle);
        // A second rifle adds to the existing rifle's clips, 3 + 3 + 1 = 7, instead of taking a
        // new slot.
        Assert.Equal(3 + 3 + 1, rifle.clips);
        Assert.Equal(3, gh.inventory.Count);
        Program.Run(0.6f);
        Input.SetAxis("Mouse ScrollWheel", 1);		// the wheel past the last gun wraps to the first
        World.Frames(1);
        Input.SetAxis("Mouse ScrollWheel", 0);
        Assert.Equal(0, gh.invCurrent);
        // Change(-1, true) from slot 0 wraps back to the last slot, 2.
        gh.Change(-1, true);
        Assert.Equal(2, gh.invCurrent);
        gh.Change(0, false);
        // Slot 0 is never dropped, so the count stays at 3.
        gh.DeleteCurrent(true);
        Assert.Equal(3, gh.inventory.Count);
        gh.Change(1, false);
        GameObject dropped = gh.activeGun;
        // Dropping slot 1 puts the rifle into the world, unparented with a Rigidbody.
        gh.DeleteCurrent(true);
        Assert.Equal(2, gh.inventory.Count);
        Assert.Null(dropped.transform.parent);
        Assert.NotNull(dropped.GetComponent<Rigidbody>());
    }

    [Fact]
    public void AnEmptyGunWithNoClipsIsThrownAway()
    {
        World.Match();
        Soldier p = World.Player(new Vector3(0, 4, 0));
        p.gunholder.Equip(Prefabs.rifle);
        Gun rifle = p.gunholder.gun;
        World.Frames(1);
        // With no ammo and no clips, the rifle is thrown away within 0.6 seconds and the Pistol is
        // held again.
        rifle.ammo = 0;
        rifle.clips = 0;
        Program.Run(0.6f);
        Assert.Equal("Pistol", p.gunholder.gun.title);
        Assert.Single(p.gunholder.inventory);
        // A second soldier is built by hand and given the rifle before it starts, so its slot 0 is
        // that rifle.
        Soldier b = Object.Instantiate(Globals.me.defaultSoldier).GetComponent<Soldier>();
        GameObject held = Object.Instantiate(Prefabs.rifle, b.gunholder.transform);		// handed to the holder before it starts
        held.GetComponent<Gun>().soldier = b;
        b.gunholder.activeGun = held;
        World.Frames(1);
        rifle = b.gunholder.gun;
        rifle.ammo = 0;
        rifle.clips = 0;
        Program.Run(0.6f);
        // No errors may be logged when a soldier's only gun runs empty.
        Assert.Empty(EngineHost.errors);
        Assert.Equal(held, b.gunholder.activeGun);		// its only gun, slot 0, stays
    }

    [Fact]
    public void WithSwitchingOffAPickupDoesNotTakeOver()
    {
        World.Match();
        Soldier p = World.Player(new Vector3(0, 4, 0));
        int saved = Options.wpnswitching;
        // wpnswitching is static, so it is put back straight after the Equip to keep other facts
        // from seeing 0.
        Options.wpnswitching = 0;
        p.gunholder.Equip(Prefabs.rifle);
        Options.wpnswitching = saved;
        Assert.Equal("Pistol", p.gunholder.gun.title);
        Assert.Equal(2, p.gunholder.inventory.Count);
    }

    [Fact]
    public void ThePlayersPanelsShowAmmoClipsAndReloadingWithTheChosenOneInFront()
    {
        World.Match();
        Soldier p = World.Player(new Vector3(0, 4, 0));
        p.gunholder.Equip(Prefabs.rifle);
        World.Frames(2);
        // There are two panels, one per gun, and the held rifle's panel is the second child.
        Assert.Equal(2, PlayerUI.me.panelParent.childCount);
        GunPanel panel = p.gunholder.gun.gunPanel;
        // A new rifle shows 30 rounds and x3 clips.
        Assert.Equal("30", panel.transform.Find("ammo").GetComponent<Text>().text);
        Assert.Equal("x3", panel.transform.Find("clips").GetComponent<Text>().text);
        Assert.Equal(panel.transform, PlayerUI.me.panelParent.GetChild(1));
        p.anim.reloadDelta = 1;
        World.Frames(1);
        // While reloadDelta is above 0, the ammo text shows reloadText instead.
        Assert.Equal(GunPanel.reloadText, panel.transform.Find("ammo").GetComponent<Text>().text);
        p.anim.reloadDelta = 0;
        Program.Run(0.5f);
        p.gunholder.DeleteCurrent(true);
        World.Frames(1);
        // After the rifle is dropped, a single panel remains.
        Assert.Equal(1, PlayerUI.me.panelParent.childCount);
    }

    [Fact]
    public void AHitMarksTheHudBriefly()
    {
        World.Match();
        PlayerUI.MarkHit();
        // The marker is shown at once and hidden after hitMarkerTime.
        Assert.True(PlayerUI.me.hitMarker.activeSelf);
        Program.Run(PlayerUI.hitMarkerTime + 0.05f);
        Assert.False(PlayerUI.me.hitMarker.activeSelf);
    }

    [Fact]
    public void ARocketFliesAndExplodesOnTheSoldierInItsWayWhoIsUnhurtUntilItArrives()
    {
        World.Match(bots: 1);
        Soldier p = World.Player(new Vector3(70, 4, 0));
        Soldier b = World.Bot(new Vector3(40, 4, 0));
        // The bot at x 40 is turned 90 degrees to face +x, toward the player at 70, and takes the
        // rocket launcher.
        b.transform.rotation = Quaternion.Euler(0, 90, 0);
        b.gunholder.Equip(Prefabs.rocketLauncher);
        Program.Run(0.6f);
        int blasts = Globals.me.explosion.GetComponent<ParticleSystem>().emitted, trails = Globals.me.trailPoolIndex;
        Shoot(b.gunholder.gun);
        Assert.Equal(1, p.health);		// the rocket is still on its way
        // No damage and no tracer right after firing: the hit only comes when the rocket arrives,
        // within the wait of up to 30 for a new explosion.
        Assert.Equal(trails, Globals.me.trailPoolIndex);
        Assert.True(Program.RunUntil(() => Globals.me.explosion.GetComponent<ParticleSystem>().emitted > blasts, 30));
        Assert.True(p.health < 1);
        Assert.Equal(Soldier.hitType.EXPLOSION, p.lastHitType);
        // The push points along +x, away from the blast, and the shooter stays unhurt.
        Assert.True(p.lastHitPush.x > 0);
        Assert.True(p.mysc.oscillation > 0);
        Assert.Equal(1, b.health);
    }

    [Fact]
    public void AnExplosionFallsOffWithDistanceAndSparesWhoIsOutOfRange()
    {
        World.Match(bots: 1);
        Soldier p = World.Player(new Vector3(5, 4, 0));
        Soldier b = World.Bot(new Vector3(-20, 4, 0));
        // With arguments 1 and 10, the player at distance 5, half of 10, loses 0.5 and is pushed
        // (0.5, 0, 0), while the bot at distance 20 is left untouched.
        Globals.Explosion(new Vector3(0, 4, 0), 1, 10, b, Soldier.hitType.EXPLOSION);
        Assert.Equal(0.5f, p.health, 3);
        Assert.Equal(1, b.health);
        Assert.Equal(new Vector3(0.5f, 0, 0), p.lastHitPush);
    }

    [Fact]
    public void FlamesBurnEnemiesInReachButNotTheirOwnerTeammatesOrTheShielded()
    {
        World.Match(mode: 1, bots: 3);
        Soldier p = World.Player(new Vector3(3, 4, 0));
        Soldier shooter = BotOfTeam(2, new Vector3(0, 4, -12));
        Soldier mate = BotOfTeam(2, new Vector3(-3, 4, 0));
        Soldier far = BotOfTeam(1, new Vector3(0, 4, 8));		// in the line of fire, beyond the flames
        Others();
        shooter.gunholder.Equip(Prefabs.flamer);
        Program.Run(0.6f);
        // The trigger is held for 0.5 seconds and then a further second passes, and only the enemy
        // player in reach may be burned.
        shooter.con.trigger = true;
        Program.Run(0.5f);
        shooter.con.trigger = false;
        Program.Run(1);
        Assert.True(p.health < 1);
        Assert.Equal(Soldier.hitType.BURN, p.lastHitType);
        Assert.Equal(1, mate.health);
        Assert.Equal(1, shooter.health);
        Assert.Equal(1, far.health);
        // Back at full health but with invincible set, the player must come out of the same burst
        // untouched.
        p.health = 1;
        p.death.invincible = 10;
        shooter.con.trigger = true;
        Program.Run(0.5f);
        shooter.con.trigger = false;
        Program.Run(1);
        Assert.Equal(1, p.health);
    }

    [Fact]
    public void ViewModeTogglesTheScopeTheWheelZoomsAndSwitchingUnzooms()
    {
        World.Match(bots: 1);
        Soldier p = World.Player(new Vector3(0, 4, 0));
        p.gunholder.Equip(Prefabs.sniper);
        World.Bot(new Vector3(30, 4, 0)).gunholder.Equip(Prefabs.sniper);		// unzoomed, it leaves the player's overlay alone
        Program.Run(0.6f);
        Camera cam = Globals.me.mainCamTr.GetComponent<Camera>();
        // View Mode turns the scope on, narrowing the view from 60 to 30; the wheel zooms to 15,
        // and changing guns goes back to 60 and hides the scope overlay.
        Input.SetButton("View Mode", true);
        World.Frames(2);
        Input.SetButton("View Mode", false);
        World.Frames(1);
        Assert.True(p.gunholder.gun.scope.zooming);
        Assert.Equal(30, cam.fieldOfView, 1);
        Assert.True(Globals.me.scopeParent.activeSelf);
        Input.SetAxis("Mouse ScrollWheel", 1);
        World.Frames(1);
        Input.SetAxis("Mouse ScrollWheel", 0);
        Program.Run(1);
        Assert.Equal(15, cam.fieldOfView, 1);
        Assert.Equal("Sniper", p.gunholder.gun.title);
        p.gunholder.Change(-1, true);
        Assert.Equal(60, cam.fieldOfView, 1);
        Assert.False(Globals.me.scopeParent.activeSelf);
    }

    [Fact]
    public void DebrisFliesStopsEmittingAfterItsLifetimeAndIsGoneAfterItLingers()
    {
        World.Match();
        GameObject go = new GameObject("debris", typeof(ParticleSystem));
        ExplosionDebris d = go.AddComponent<ExplosionDebris>();
        // The debris flies at a fixed speed of 10 for a lifetime of 0.5 seconds and lingers
        // another 0.5 seconds.
        d.startSpeedMin = d.startSpeedMax = d.speedMax = 10;
        d.lifetime = 0.5f;
        d.linger = 0.5f;
        Program.Run(0.3f);
        Assert.NotEqual(Vector3.zero, go.transform.position);
        // After 0.3 seconds it has moved forward along +z.
        Assert.True(go.transform.position.z > 0);
        Program.Run(0.3f);
        // At 0.6 seconds, past its 0.5-second lifetime, emission is off; at 1.2 seconds, past the
        // lifetime plus the linger, the object is gone.
        Assert.False(go.GetComponent<ParticleSystem>().emission.enabled);
        Program.Run(0.6f);
        Assert.True(go == null);
    }

    [Fact]
    public void TheTracerPoolIsARingThatReusesItsOldestSlot()
    {
        World.Match(bots: 1);
        Soldier b = World.Bot(new Vector3(0, 4, 0));
        // With the index on the last slot, one shot uses that slot and wraps the index to 0.
        Globals.me.trailPoolIndex = Globals.trailPoolSize - 1;
        Shoot(b.gunholder.gun);
        Assert.Equal(0, Globals.me.trailPoolIndex);
        Assert.True(Globals.me.trailPool[Globals.trailPoolSize - 1].gameObject.activeSelf);
    }
}

/*
 * Drives the bots' navigation and aiming through simulated maps and matches. Map writes a map text
 * that MapSaveLoad.LoadMap or World.Match can then load by name. The first two tests read the
 * waypoint list that AIOutliner holds after a load, and its paths lists, where paths[i] holds the
 * waypoints linked from waypoint i. The rest start a match, place soldiers, enable only the AI
 * parts under test, and run the loop with Program.Run or RunUntil until a condition holds or the
 * limit passes. Private AIAimer members are reached by reflection, so those tests depend on the
 * exact member names.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BotTests
{
    /// <summary>
    /// The file goes into MapSaveLoad.mapFolder under AppContext.BaseDirectory, named by the map
    /// name plus mapExtension, and replaces any earlier file of that name; File.WriteAllText does
    /// not create a missing folder, so that folder must already exist.
    /// </summary>
    static void Map(string name, string text)
    {
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, MapSaveLoad.mapFolder, name + MapSaveLoad.mapExtension), text);
    }

    /// <summary>
    /// Only the AIAimer is switched on and the facing is set by the caller, so a test can tell what
    /// the bot sees by whether its ammo drops.
    /// </summary>
    static Soldier Aimer(Vector3 at, Quaternion facing)
    {
        Soldier b = World.Bot(at);
        b.GetComponent<AIAimer>().enabled = true;
        b.transform.rotation = facing;
        return b;
    }

    /// <summary>The bot's gun choice for a target this far, with no liking for the gun in hand and no range allowance.</summary>
    static void ChooseGun(Soldier b, float distance)
    {
        AIAimer ai = b.GetComponent<AIAimer>();
        // GetField and GetMethod return null once a private name changes, and SetValue or Invoke
        // on that null then throws NullReferenceException.
        typeof(AIAimer).GetField("sameGunScore", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ai, 0f);
        typeof(AIAimer).GetField("allowRangeFactor", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ai, 1f);
        // EvaluateGuns is called directly with the distance, and the caller asserts the gun in
        // hand right after, with no frames run in between.
        typeof(AIAimer).GetMethod("EvaluateGuns", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ai, new object[] { distance });
    }

    [Fact]
    public void TheGraphLinksNearPointsInSightAndOnlyDropsFromAHighLedge()
    {
        // The floor's top is at y 0, a wall stands from x 19 to 21 up to y 30, and a small ledge
        // sits at x 40 to 41 near y 30, as the waypoint positions asserted below bear out.
        World.Title();
        Map("graph", "MAP 1\nblock 0 -2 0 40 0 10\nblock 19 0 0 21 30 10\nblock 40 28 0 41 30 10\nobject Medkit 5 3 5\n");
        MapSaveLoad.LoadMap("graph", false);
        Assert.True(AIOutliner.hasWaypoints);
        Assert.Equal(6, AIOutliner.waypoint.Count);
        // Floor waypoints stand at 0.1 above the floor top plus standHeight, compared to three
        // decimal places; the remaining two are the wall top at x 20 and the ledge at x 40.5.
        Assert.All(AIOutliner.waypoint.Take(4), w => Assert.Equal(0.1f + AIOutliner.standHeight, w.y, 3));
        int a = AIOutliner.waypoint.FindIndex(w => w.x == 5), b = AIOutliner.waypoint.FindIndex(w => w.x == 15);
        int behindWall = AIOutliner.waypoint.FindIndex(w => w.x == 25 && w.y < 10);
        int top = AIOutliner.waypoint.FindIndex(w => w.x == 20), ledge = AIOutliner.waypoint.FindIndex(w => w.x == 40.5f);
        int below = AIOutliner.waypoint.FindIndex(w => w.x == 35);
        Assert.Contains(b, AIOutliner.paths[a]);
        Assert.Contains(a, AIOutliner.paths[b]);
        // The wall hides x 25 from x 15, and its top at x 20 gets no link from the floor point
        // beside it.
        Assert.DoesNotContain(behindWall, AIOutliner.paths[b]);
        Assert.DoesNotContain(top, AIOutliner.paths[b]);
        // The medkit's link to waypoint a is asserted only after two frames have run.
        World.Frames(2);
        Assert.Contains(AIOutliner.waypointPickups[a], p => p.action == Pickup.action_med);
        // The ledge gives a one-way drop: from x 40.5 down to x 35, with no link back up.
        Assert.Contains(below, AIOutliner.paths[ledge]);
        Assert.DoesNotContain(ledge, AIOutliner.paths[below]);
    }

    [Fact]
    public void TheGraphClimbsAFaceAndDropsFromAnEdgeButNeverGoesUpThroughABlock()
    {
        World.Title();
        Map("climb", "MAP 1\nblock 0 -2 0 60 0 10\nblock 10 0 0 30 20 10\nblock 40 14 0 60 16 10\n");
        MapSaveLoad.LoadMap("climb", false);
        // Matches x exactly and y within 1; FindIndex gives -1 when no point matches, and
        // paths[-1] would then throw ArgumentOutOfRangeException.
        Func<float, float, int> at = (x, y) => AIOutliner.waypoint.FindIndex(w => w.x == x && Mathf.Abs(w.y - y) < 1);
        int floor = at(5, 4), top = at(15, 24), between = at(35, 4), under = at(45, 4), slab = at(45, 20);
        // The 20-high block is both climbed from the floor at x 5 and dropped from back to it, so
        // the links run both ways.
        Assert.Contains(top, AIOutliner.paths[floor]);
        Assert.Contains(floor, AIOutliner.paths[top]);
        // The slab at y 14 to 16 gives a drop link from its top down to x 35, but no link up from
        // x 35, nor from x 45, which lies under the slab.
        Assert.Contains(between, AIOutliner.paths[slab]);
        Assert.DoesNotContain(slab, AIOutliner.paths[between]);
        Assert.DoesNotContain(slab, AIOutliner.paths[under]);
    }

    [Fact]
    public void ABotComesDownFromTheBridgeAndGoesUpForTheSniper()
    {
        World.Match(bots: 1);
        World.Player(new Vector3(-75, 4, 35)).death.invincible = 1000;
        // The bot starts at height 20 with its whole AIController on and must first get below y
        // 10, while the player stands far off with a large invincible value.
        Soldier b = World.Bot(new Vector3(0, 20, -15));
        b.GetComponent<AIController>().enabled = true;
        Assert.True(Program.RunUntil(() => b.transform.position.y < 10, 500));
        Pickup sniper = Pickup.list.Single(p => p.name.StartsWith("SniperPickup"));
        // All pickups but the sniper are destroyed, so it is the only one left to fetch; ToArray
        // copies the selection first, since Destroy may change Pickup.list while it is being
        // walked.
        foreach (Pickup p in Pickup.list.Where(p => p != sniper).ToArray()) UnityEngine.Object.Destroy(p.gameObject);
        Assert.True(Program.RunUntil(() => b.delayedPickup.Contains(sniper), 15000));
    }

    [Fact]
    public void AHurtBotFindsItsWayToAMedkit()
    {
        // A flat corridor 120 wide, with the spawn at x -50 and the medkit at x 50, 100 apart.
        Map("corridor", "MAP 1\nblock -60 -2 -10 60 0 10\nobject Spawn -50 4.5 0\nobject Medkit 50 3 0\n");
        World.Match(bots: 1, map: "corridor");
        Soldier bot = Soldier.list.First(s => !s.isPlayer);
        // Waits for the bot to be alive; the outcome is not asserted, and the later RunUntil
        // bounds the test.
        Program.RunUntil(() => !bot.deadState, 200);
        Soldier.mainPlayer.transform.position = new Vector3(-50, 4, 8);
        Soldier.mainPlayer.GetComponent<CharacterController>().enabled = false;
        // With its AIAimer off the bot does not shoot, and at half health it heads for the only
        // pickup.
        bot.GetComponent<AIAimer>().enabled = false;
        bot.health = 0.5f;
        Pickup med = Pickup.list.Single();
        Assert.True(Program.RunUntil(() => bot.delayedPickup.Contains(med), 1500));
        // After the bot takes the medkit, its health reads 1.
        Assert.Equal(1, bot.health);
    }

    [Fact]
    public void ABotShootsAnEnemyInSightAndNotOneBehindAWall()
    {
        World.Match(bots: 1);
        Soldier p = World.Player(new Vector3(-10, 4, 0));
        // Euler(0, 90, 0) turns forward to +x, so the bot at x -60 faces the player at x -10; full
        // ammo after two seconds shows that a wall between them blocks its sight.
        Soldier b = Aimer(new Vector3(-60, 4, 0), Quaternion.Euler(0, 90, 0));
        Program.Run(2);
        Assert.Equal(b.gunholder.gun.ammoMax, b.gunholder.gun.ammo);
        p.transform.position = new Vector3(-60, 4, 30);
        // With identity rotation the bot faces +z, where the player now stands 30 ahead.
        b.transform.rotation = Quaternion.identity;
        Assert.True(Program.RunUntil(() => b.gunholder.gun.ammo < b.gunholder.gun.ammoMax, 150));
    }

    [Fact]
    public void ABotSeesNothingBehindItsFieldOfViewNorAnyTeammate()
    {
        World.Match(mode: 1, bots: 1);
        Soldier p = World.Player(new Vector3(-60, 4, -30));
        // The player at z -30 is behind a bot facing +z, and mode 1 puts the bot on team 2, as
        // asserted.
        Soldier b = Aimer(new Vector3(-60, 4, 0), Quaternion.identity);
        Assert.Equal(2, b.team);
        Program.Run(2);
        Assert.Equal(b.gunholder.gun.ammoMax, b.gunholder.gun.ammo);
        // Now on the bot's team and 30 ahead of it, the player must still draw no fire.
        p.team = 2;
        p.transform.position = new Vector3(-60, 4, 30);
        Program.Run(2);
        Assert.Equal(b.gunholder.gun.ammoMax, b.gunholder.gun.ammo);
    }

    [Fact]
    public void ANewTargetMustBeWellUnderTheDistanceOfTheOneInSight()
    {
        World.Match(bots: 2);
        Soldier p = World.Player(new Vector3(-77, 4, -38));		// out of sight while an old target lapses
        p.death.invincible = 100;		// tracked, never fired at
        Soldier other = World.Bot(new Vector3(60, 4, -30), 1);
        Soldier b = Aimer(new Vector3(-75, 4, 25), Quaternion.Euler(0, 90, 0));
        FieldInfo target = typeof(AIAimer).GetField("curTarget", BindingFlags.NonPublic | BindingFlags.Instance);
        Program.Run(2.5f);
        // The facing is set back, and p is moved straight ahead from the bot at (-75, 25) to (25,
        // 25), 100 away.
        b.transform.rotation = Quaternion.Euler(0, 90, 0);
        p.transform.position = new Vector3(25, 4, 25);
        Assert.True(Program.RunUntil(() => (Soldier)target.GetValue(b.GetComponent<AIAimer>()) == p, 100));
        // At (-5, 4, 28) the other bot is about 70.1 away (dx 70, dz 3) against p's 100, and the
        // target stays p.
        other.transform.position = new Vector3(-5, 4, 28);
        Program.Run(0.5f);
        Assert.Equal(p, (Soldier)target.GetValue(b.GetComponent<AIAimer>()));
        // At (-35, 4, 28) it is about 40.1 away (dx 40, dz 3), and the target switches to it
        // within the limit.
        other.transform.position = new Vector3(-35, 4, 28);
        Assert.True(Program.RunUntil(() => (Soldier)target.GetValue(b.GetComponent<AIAimer>()) == other, 50));
    }

    [Fact]
    public void TheGunChoiceSwitchesToTheChosenGunByItsIndex()
    {
        World.Match(bots: 1);
        Soldier b = World.Bot(new Vector3(0, 4, 0));
        b.gunholder.Equip(Prefabs.rifle);
        b.gunholder.Equip(Prefabs.shotgun);
        // Equipping puts each new gun in hand, so the shotgun is in slot 2 and the rifle has to be
        // switched to by its own index.
        Assert.Equal(2, b.gunholder.invCurrent);
        ChooseGun(b, 130);
        Assert.Equal("Rifle", b.gunholder.gun.title);
    }

    [Fact]
    public void TheGunChoiceWeighsTheLauncherByWhatItsRocketDealsAndLeavesOutAGunThatCannotReach()
    {
        World.Match(bots: 1);
        Soldier b = World.Bot(new Vector3(0, 4, 0));
        b.gunholder.Equip(Prefabs.flamer);
        Assert.Equal("Flamer", b.gunholder.gun.title);
        // At 20 the flamer in hand is left out and the pistol chosen.
        ChooseGun(b, 20);
        Assert.Equal("Pistol", b.gunholder.gun.title);
        b.gunholder.Equip(Prefabs.rocketLauncher);
        // Change(0, false) puts slot 0, the pistol, back in hand, so the choice at 100 must switch
        // to the launcher itself.
        b.gunholder.Change(0, false);
        Assert.Equal("Pistol", b.gunholder.gun.title);
        ChooseGun(b, 100);
        Assert.Equal("Rocket Launcher", b.gunholder.gun.title);
    }
}

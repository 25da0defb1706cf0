/*
 * Builds the game's audio clips and prefabs once and keeps them in static fields, which the scene
 * builders then read. Ensure creates them in dependency order. Clips come first. The shell prefab
 * is built before any gun, because Gun stores the shot clip and the shell prefab. Guns come before
 * the map objects, because Item copies a gun prefab. Head is used both for the standalone head
 * prefab and inside each soldier. Each gun is turned into a prefab only after its extra parts are
 * added, so the prefab includes them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's prefabs, built in code from the project's components: just the objects, components
/// and children that the scripts look up. Built once, from inside a scene builder.
/// </summary>
public static class Prefabs
{
    public static GameObject block, player, bot, head, jetpack, soundSource, soundSourceNoFilter;
    public static GameObject hole, trail, shell, gunPanel, listEntry;
    public static GameObject pistol, rifle, shotgun, sniper, rocketLauncher, flamer;
    public static GameObject[] guns, mapObjects;
    public static AudioClip shot, reload, pickup, explode, die, headpop, health;

    public static void Ensure()
    {
        // Both scene builders call Ensure through Common. Once block is set, later calls return
        // here and build nothing new.
        if (block != null) return;
        shot = Build.Clip("shot", 0.3f);
        reload = Build.Clip("reload", 0.5f);
        pickup = Build.Clip("pickup", 0.3f);
        explode = Build.Clip("explode", 1.5f);
        die = Build.Clip("die", 0.8f);
        headpop = Build.Clip("headpop", 0.4f);
        health = Build.Clip("health", 0.5f);

        block = Build.Obj("Block", null, typeof(BoxCollider), typeof(MeshRenderer), typeof(Block));
        // The block and its "face" child carry their colliders on two separate layers, blockLayer
        // and blockFaceLayer.
        block.layer = Globals.blockLayer;
        Build.Obj("face", block.transform, typeof(BoxCollider)).layer = Globals.blockFaceLayer;
        Build.Prefab(block);

        soundSource = SoundSource("Sound Source");
        soundSourceNoFilter = SoundSource("Sound Source (no filters)");

        hole = Build.Prefab(Build.Obj("Bullet Hole", null, typeof(MeshRenderer), typeof(BulletHole)));
        trail = Build.Prefab(Build.Obj("Bullet Trail", null, typeof(MeshRenderer), typeof(BulletTrail)));
        shell = Build.Prefab(Build.Obj("Bullet Shell", null, typeof(Rigidbody), typeof(MeshRenderer), typeof(BulletShell)));

        head = Head(null);
        // The standalone head prefab keeps gravity on its rigidbody but starts with its collider
        // disabled.
        head.GetComponent<SphereCollider>().enabled = false;
        Build.Prefab(head);

        jetpack = Build.Obj("Jetpack", null, typeof(Jetpack));
        Build.Obj("flame", jetpack.transform, typeof(ParticleSystem));
        jetpack.GetComponent<Jetpack>().dumpMaxSpin = new Vector3(5, 5, 5);
        Build.Prefab(jetpack);

        // Arguments in order: title, panel sort, damage, range, ammo, clips, interval, semiAuto,
        // pellets. The pistol passes -1 clips. The shotgun's 8 pellets give it the wider 0.08
        // minimum inaccuracy.
        pistol = Gun("Pistol", 0, 0.2f, 500, 12, -1, 0.25f, true, 1);
        rifle = Gun("Rifle", 1, 0.15f, 500, 30, 3, 0.1f, false, 1);
        // With range 120, the shotgun has the shortest reach of the hitscan guns, against 500 for
        // pistol and rifle and 1000 for the sniper.
        shotgun = Gun("Shotgun", 2, 0.12f, 120, 6, 4, 0.8f, true, 8);
        sniper = Gun("Sniper", 3, 0.9f, 1000, 5, 3, 1.0f, true, 1);
        sniper.AddComponent<GunScope>();
        // The damage of 0 here is replaced by RocketParts with the rocket's 1.5.
        rocketLauncher = Gun("Rocket Launcher", 4, 0, 500, 1, 4, 1.0f, true, 0);
        RocketParts(rocketLauncher);
        // The flamer reaches as far as its flames burn: they come to rest a few units ahead and
        // burn damageRange (10) beyond.
        flamer = Gun("Flamer", 5, 0, 13, 100, 2, 0.05f, false, 0);
        FlamerParts(flamer);
        guns = new GameObject[] { pistol, rifle, shotgun, sniper, rocketLauncher, flamer };
        // Runs after the Parts calls and AddComponent<GunScope>, so the scope, rocket and flamer
        // components are part of each prefab.
        foreach (GameObject g in guns) Build.Prefab(g);

        gunPanel = Build.Ui("Gun Panel", null, typeof(Image), typeof(GunPanel));
        Build.Ui("icon", gunPanel.transform, typeof(Image));
        Build.Label("ammo", gunPanel.transform);
        Build.Label("clips", gunPanel.transform);
        Build.Prefab(gunPanel);

        listEntry = Build.Ui("Player List Entry", null, typeof(PlayerListEntry));
        Build.Label("name", listEntry.transform);
        Build.Label("score", listEntry.transform);
        Build.Prefab(listEntry);

        // The three spawn points carry teams 0, 1 and 2. The jetpack pickup passes action 2 as a
        // literal. Item copies the gun prefabs built above, so this array must follow them.
        mapObjects = new GameObject[] {
            Spawn("Spawn", 0), Spawn("SpawnBlue", 1), Spawn("SpawnRed", 2),
            Item("Medkit", Pickup.action_med, null), Item("JetpackPickup", 2, null),
            Item("RiflePickup", Pickup.action_gun, rifle), Item("ShotgunPickup", Pickup.action_gun, shotgun),
            Item("SniperPickup", Pickup.action_gun, sniper), Item("RocketPickup", Pickup.action_gun, rocketLauncher),
            Item("FlamerPickup", Pickup.action_gun, flamer),
        };

        // Soldiers are built last. The bot prefab adds the AI components, and Scenes hands it to
        // Globals as defaultSoldier.
        player = Soldier("Player", false);
        bot = Soldier("Bot", true);
    }

    static GameObject SoundSource(string name)
    {
        GameObject s = Build.Obj(name, null, typeof(AudioSource), typeof(SoundControl));
        // The SoundControl component on both sound source prefabs starts disabled.
        s.GetComponent<SoundControl>().enabled = false;
        return Build.Prefab(s);
    }

    static GameObject Head(Transform parent)
    {
        GameObject h = Build.Obj("head", parent, typeof(SphereCollider), typeof(Rigidbody), typeof(SoldierHead));
        // Gravity is set on here for every head, and Soldier then makes its own head kinematic.
        h.GetComponent<Rigidbody>().useGravity = true;
        Build.Model("Sphere", h.transform);
        Build.Model("Outline", h.transform);
        return h;
    }

    static GameObject Gun(string title, float sort, float damage, float range, int ammo, int clips, float interval, bool semiAuto, int pellets)
    {
        // A gun carries its own MeshFilter and MeshRenderer with the plain material, but no mesh
        // is assigned to the filter.
        GameObject go = Build.Obj(title, null, typeof(MeshFilter), typeof(MeshRenderer), typeof(Gun));
        go.GetComponent<MeshRenderer>().sharedMaterial = Build.plain;
        Gun g = go.GetComponent<Gun>();
        g.title = title;
        g.panelSort = sort;
        g.damage = damage;
        g.range = range;
        g.ammoMax = ammo;
        g.canReload = true;
        g.clips = clips;
        g.minInterval = interval;
        g.semiAuto = semiAuto;
        g.pelletCount = pellets;
        // Multi-pellet guns start with a wider spread: 0.08 for the shotgun against 0.005 for
        // single shots. The flamer and launcher pass 0 pellets and so get 0.005.
        g.inaccuracyMin = pellets > 1 ? 0.08f : 0.005f;
        g.inaccuracyMax = 0.1f;
        g.inaccuracyAdd = 0.01f;
        g.inaccuracyDec = 0.1f;
        g.holdPos = new Vector3(1, -0.5f, 2);
        g.shellPos = new Vector3(0.2f, 0.2f, 0);
        g.shellForce = new Vector3(5, 5, 0);
        // Reads the shell field, so it relies on Ensure having built the shell prefab before the
        // first Gun call.
        g.shellPrefab = shell;
        g.transparentMat = Build.transparent;
        g.sound = shot;
        g.iconColor = Color.white;
        g.icon = new Sprite();
        // The muzzle flash is a child particle system of the gun, found again through this
        // reference.
        g.muzzleFlash = Build.Obj("muzzle", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        return go;
    }

    static void RocketParts(GameObject go)
    {
        // The launcher keeps the Gun component's range of 500, while the GunRocketLauncher gets
        // its own range of 20 and damage of 1.5. The rocket is a child object built with the plain
        // material.
        go.GetComponent<Gun>().isRocketLauncher = true;
        GunRocketLauncher l = go.AddComponent<GunRocketLauncher>();
        GameObject r = Build.Obj("rocket", go.transform, typeof(MeshRenderer), typeof(Rocket));
        r.GetComponent<MeshRenderer>().sharedMaterial = Build.plain;
        l.rocket = r;
        l.damage = 1.5f;
        l.range = 20;
        // The bots weigh a gun by its damage per shot: for the launcher, what a rocket deals.
        go.GetComponent<Gun>().damage = l.damage;
    }

    static void FlamerParts(GameObject go)
    {
        Gun g = go.GetComponent<Gun>();
        g.isFlamer = true;
        g.continuousSound = true;
        g.soundFadeInDur = 0.1f;
        g.soundFadeOutDur = 0.3f;
        GunFlamer f = go.AddComponent<GunFlamer>();
        // The bots weigh a gun by damage / minInterval: for the flamer, its damage rate.
        g.damage = f.damageRate * g.minInterval;
        f.prt = Build.Obj("flames", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        GameObject blob = Build.Obj("Flame", null, typeof(Rigidbody), typeof(SphereCollider), typeof(FlamerParticle));
        // The flame blob floats, with gravity off. It becomes its own prefab, referenced as
        // flamePrefab rather than kept as a child.
        blob.GetComponent<Rigidbody>().useGravity = false;
        f.flamePrefab = Build.Prefab(blob);
        // Four linear curves over 0 to 1. Size grows from 0.1 to 1 and rangeCurve from 0.3 to 1,
        // while velocity and damage both fall from 1 to 0.2.
        f.sizeCurve = AnimationCurve.Linear(0, 0.1f, 1, 1);
        f.velCurve = AnimationCurve.Linear(0, 1, 1, 0.2f);
        f.damageCurve = AnimationCurve.Linear(0, 1, 1, 0.2f);
        f.rangeCurve = AnimationCurve.Linear(0, 0.3f, 1, 1);
    }

    static GameObject Spawn(string name, int team)
    {
        GameObject s = Build.Obj(name, null, typeof(MeshRenderer), typeof(MapObject), typeof(SpawnPoint));
        s.GetComponent<SpawnPoint>().team = team;
        return Build.Prefab(s);
    }

    static GameObject Item(string name, int action, GameObject gun)
    {
        // A pickup has no renderer of its own. Its visuals come from a child: a copy of the gun,
        // or a plain model for other pickups.
        GameObject p = Build.Obj(name, null, typeof(MapObject), typeof(Pickup));
        Pickup pk = p.GetComponent<Pickup>();
        pk.action = action;
        pk.matDisabled = Build.transparent;
        if (gun != null)
        {
            // Copies the whole gun prefab, Gun component included, under the pickup. Renaming it
            // drops the "(Clone)" suffix Unity adds, so the child carries the gun's own name.
            GameObject g = Object.Instantiate(gun);
            g.name = gun.name;
            g.transform.SetParent(p.transform, false);
            // The visible renderers now sit on the gun copy below the pickup, which is why the
            // flag is set only for gun pickups.
            pk.getRenderersFromSubmeshes = true;
        }
        else
        {
            Build.Model("model", p.transform);
        }
        return Build.Prefab(p);
    }

    static GameObject Soldier(string name, bool isBot)
    {
        // The two component lists differ only in the bot's extra AIController and AIAimer.
        GameObject root = isBot
            ? Build.Obj(name, null, typeof(CharacterController), typeof(AudioSource), typeof(Soldier), typeof(Controller), typeof(SoldierCamera), typeof(MouseLook), typeof(AIController), typeof(AIAimer))
            : Build.Obj(name, null, typeof(CharacterController), typeof(AudioSource), typeof(Soldier), typeof(Controller), typeof(SoldierCamera), typeof(MouseLook));
        CharacterController cc = root.GetComponent<CharacterController>();
        cc.height = 8;
        cc.radius = 1.5f;
        Soldier s = root.GetComponent<Soldier>();
        s.isPlayer = !isBot;
        // Only the player prefab keeps SoldierCamera enabled. Scenes.Game then hands it the main
        // camera.
        root.GetComponent<SoldierCamera>().enabled = !isBot;

        GameObject body = Build.Obj("body", root.transform, typeof(SoldierAnim), typeof(SoldierDeath));
        Build.Model("torso", body.transform);
        SoldierDeath death = body.GetComponent<SoldierDeath>();
        // Bots are set to begin as ghosts, while the player is not.
        death.beginAsGhost = isBot;
        death.shield = Build.Inactive(Build.Model("shield", body.transform));
        // The shoulders sit 2 units up in the body and hold both the gun holder and the head,
        // which sits a further 1.5 up.
        Transform shoulders = Build.Obj("shoulders", body.transform).transform;
        shoulders.localPosition = new Vector3(0, 2, 0);
        GameObject holder = Build.Obj("gunholder", shoulders, typeof(GunHolder));
        // The player aims by crosshair and bots do not. The Controller gets the holder's transform
        // so it can find the gun.
        holder.GetComponent<GunHolder>().aimByCrosshair = !isBot;
        root.GetComponent<Controller>().gunHolderTr = holder.transform;
        GameObject laser = Build.Obj("laser", holder.transform, typeof(Laserline2));
        // Stretching the laser 200 along z scales the "line" model under it. The laser starts
        // inactive.
        laser.transform.localScale = new Vector3(1, 1, 200);
        Build.Model("line", laser.transform);
        laser.GetComponent<Laserline2>().point = Build.Model("point", laser.transform);
        laser.SetActive(false);
        GameObject h = Head(shoulders);
        h.transform.localPosition = new Vector3(0, 1.5f, 0);
        // While attached to a soldier, the head is kinematic and its collider is off. The head and
        // the soldier reference each other.
        h.GetComponent<Rigidbody>().isKinematic = true;
        h.GetComponent<SphereCollider>().enabled = false;
        h.GetComponent<SoldierHead>().owner = s;
        s.head = h.GetComponent<SoldierHead>();
        s.helm = Build.Model("helm", h.transform);

        // The hitmask capsule matches the CharacterController: height 8, radius 1.5. It sits on
        // hitmaskLayer.
        GameObject mask = Build.Obj("hitmask", root.transform, typeof(CapsuleCollider));
        mask.layer = Globals.hitmaskLayer;
        mask.GetComponent<CapsuleCollider>().height = 8;
        mask.GetComponent<CapsuleCollider>().radius = 1.5f;
        Build.Obj("sprint", root.transform, typeof(ParticleSystem));
        return Build.Prefab(root);
    }
}

/*
 * Holds scene-wide prefabs, layer numbers and tuning constants in a single instance reached
 * through the static me, and runs the game-wide pause, slow-motion and cursor handling. Awake
 * caches the particle emitters, builds fixed pools of bullet holes, trails and shells, and resets
 * several static counters; it must run before the static effect helpers, which all dereference me.
 * When the menu flags a match as ready and the main player exists, Update calls GetPlayData to
 * load the map, set up local players and spawn bots. Explosion, Dust, Blood and Spark each move
 * one shared emitter to the hit point and emit a burst.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Globals : MonoBehaviour {

  public static Globals me;
  /// <summary>
  /// Two team scores, both zeroed when GetPlayData starts a match.
  /// </summary>
  public static int[] teamScore = new int[2];
  public GameObject pausemenu;
  private PauseMenu pausemenuScr;
  public static bool paused = false;
  public GameObject[] dialogs;
  public GameObject scopeParent;
  public Transform mainCamTr;
  public Light sun;
  /// <summary>
  /// Base time scale captured in Awake; slow motion multiplies it by slowMultiplier, and Update
  /// copies it to Time.timeScale whenever time is not frozen.
  /// </summary>
  private float normalspeed;
  public GameObject defaultSoldier;
  public GameObject defaultGun;
  public GameObject defaultJetpack;
  public GameObject defaultHead;
  public GameObject defaultSoundSource;
  public AudioClip reloadSound;
  public AudioClip pickupSound;
  public AudioClip explodeSound;
  public AudioClip[] dieSound;
  public AudioClip headpopSound;
  public AudioClip healthSound;
  public GameObject[] optionSoundSource = new GameObject[2];
  public const int dustCount = 4;
  public Vector3 jetpackLocalPos;
  public GameObject bulletDust;
  private Transform dusttr;
  private ParticleSystem[] dustps = new ParticleSystem[2];
  public GameObject holePrefab;
  public GameObject trailPrefab;
  public GameObject shellPrefab;
  public const int debrisCount = 5;
  public const int expBlazeCount = 6;
  public const int expSmokeCount = 10;
  public const float expShakeRangeFactor = 2;
  public const int hitmaskLayer = 9;
  public const int blockLayer = 8;
  public const int mapObjectLayer = 15;
  public const int blockFaceLayer = 18;
  public GameObject explosion;
  private Transform exptr;
  private ParticleSystem[] expps = new ParticleSystem[2];
  /// <summary>
  /// Static; Update and OnApplicationFocus test it for -1, 0 and positive values, together with the
  /// editor flag, to decide pausing, input and cursor handling.
  /// </summary>
  public static int mode = -2;
  public static bool is2D = false;
  /// <summary>
  /// Masks for the Block and Hitmask layers, and for the BlockFace layer, both built in Awake.
  /// </summary>
  public static int layermask;
  public static int facemask;
  /// <summary>
  /// Used in place of paused when mode is -1: it shows the pause menu without freezing time.
  /// </summary>
  public static bool fakepause = false;
  public GameObject blood;
  public const float bloodCountPer = 0.1f;
  public const int bloodCountMax = 25;
  private Transform bloodtr;
  private ParticleSystem bloodps;
  public GameObject spark;
  public const int sparkCount = 6;
  private Transform sparktr;
  private ParticleSystem sparkps;
  public Vector3[] pose_stand = new Vector3[2];
  public Vector3[] pose_crouch = new Vector3[2];
  public Vector3[] pose_jump = new Vector3[2];
  public Vector3[] pose_fall = new Vector3[2];
  public const int holePoolSize = 400;
  public const int trailPoolSize = 100;
  public const int shellPoolSize = 300;
  /// <summary>
  /// Each pool is a ring of pre-made, disabled objects; its index names the slot to reuse next, and
  /// the oldest entry is overwritten once the index wraps.
  /// </summary>
  [HideInInspector]
  public BulletHole[] holePool;
  [HideInInspector]
  public int holePoolIndex;
  [HideInInspector]
  public BulletTrail[] trailPool;
  [HideInInspector]
  public int trailPoolIndex;
  [HideInInspector]
  public BulletShell[] shellPool;
  [HideInInspector]
  public int shellPoolIndex;
  public static int curGameMode = 0;
  public GameObject clock;
  /* additional slow mo */
  public bool slowmo = false;
  public const float slowMultiplier = 0.25f;

  void Awake() {
    me = this;
    paused = false;
    fakepause = false;
    normalspeed = Time.timeScale;
    pausemenuScr = pausemenu.GetComponent<PauseMenu>();
    dusttr = bulletDust.transform;
    dustps[0] = bulletDust.GetComponent<ParticleSystem>();
    dustps[1] = dusttr.GetChild(0).GetComponent<ParticleSystem>();
    exptr = explosion.transform;
    expps[0] = explosion.GetComponent<ParticleSystem>();
    expps[1] = exptr.GetChild(0).GetComponent<ParticleSystem>();
    layermask = LayerMask.GetMask(new string[] { "Block", "Hitmask" });
    facemask = LayerMask.GetMask(new string[] { "BlockFace" });
    bloodtr = blood.transform;
    bloodps = blood.GetComponent<ParticleSystem>();
    sparktr = spark.transform;
    sparkps = spark.GetComponent<ParticleSystem>();
    AIAimer.difficulty = 1;
    if (Options.shadows) {
      sun.shadows = LightShadows.Soft;
    } else {
      sun.shadows = LightShadows.None;
    }
    if (Options.filters) {
      defaultSoundSource = optionSoundSource[0];
    } else {
      defaultSoundSource = optionSoundSource[1];
    }
    // Pools are filled once here, and every pooled object starts inactive.
    holePool = new BulletHole[holePoolSize];
    for (int i = 0; i < holePoolSize; i++) {
      GameObject hl = Instantiate(holePrefab);
      holePool[i] = hl.GetComponent<BulletHole>();
      hl.SetActive(false);
    }
    trailPool = new BulletTrail[trailPoolSize];
    for (int i = 0; i < trailPoolSize; i++) {
      GameObject tr = Instantiate(trailPrefab);
      trailPool[i] = tr.GetComponent<BulletTrail>();
      tr.SetActive(false);
    }
    shellPool = new BulletShell[shellPoolSize];
    for (int i = 0; i < shellPoolSize; i++) {
      GameObject sh = Instantiate(shellPrefab);
      shellPool[i] = sh.GetComponent<BulletShell>();
      sh.SetActive(false);
    }
    // Static fields outlive a scene reload, so these counters are reset for each new scene.
    SoldierDeath.spawnDelayCurrent = 0;
    Soldier.botCount = 0;
    Soldier.localPlayerNum = 1;
  }

  private void GetPlayData() {
    // Clearing playReady first makes this run only once per match request.
    if (!MainMenu.playReady) return;
    MainMenu.playReady = false;
    MainMenu.error = string.Empty;
    // LoadMap codes -3, -2 and -1 each get their own message; afterwards a non-empty
    // MainMenu.error turns editing off and returns to the title scene.
    int loadResult = MapSaveLoad.LoadMap(MainMenu.playMap, false);
    if (loadResult == -3) {
      MapEditor.me.setMessage("Map file not found!");
    } else if (loadResult == -2) {
      MapEditor.me.setMessage("Map file corrupted or incompatible!");
    } else if (loadResult == -1) {
      MapEditor.me.setMessage("Error occurred while loading map!");
    }
    if (!MainMenu.error.Equals(string.Empty)) {
      MapEditor.editing = false;
      SceneManager.LoadScene("title");
      return;
    }
    int[] teamPlayers = new int[] { 0, 0 };
    // Only 2D mode has several local players, taking their count from the menu; 3D keeps one.
    if (is2D) {
      Soldier.localPlayerNum = MainMenu.playPlayerCount;
    } else {
      Soldier.localPlayerNum = 1;
    }
    // Play mode 0 puts the main player in team 0 and any other mode puts it in team 1, before its
    // colours are refreshed.
    if (MainMenu.playMode == 0) {
      Soldier.mainPlayer.team = 0;
    } else {
      Soldier.mainPlayer.team = 1;
    }
    Soldier.mainPlayer.anim.Recolor();
    Soldier.mainPlayer.score = 0;
    Soldier.mainPlayer.playerInd = 0;
    Soldier.mainPlayer.con.PrepareControls();
    Soldier.localPlayer = new Soldier[Soldier.localPlayerNum];
    Soldier.localPlayer[0] = Soldier.mainPlayer;
    // Each extra local player is a copy of the main player with its own index, controls and
    // camera.
    for (int i = 1; i < Soldier.localPlayerNum; i++) {
      GameObject p = Instantiate(Soldier.mainPlayer.gameObject);
      Soldier s = p.GetComponent<Soldier>();
      s.playerInd = i;
      s.con.PrepareControls();
      Soldier.localPlayer[i] = s;
      p.GetComponent<SoldierCamera>().Reassign();
    }
    if (is2D) {
      for (int i = 0; i < Soldier.localPlayerNum; i++) {
        Soldier s = Soldier.localPlayer[i];
        s.username = MainMenu.playPlayerNames[i];
        if (MainMenu.playMode == 1) {
          s.team = MainMenu.playPlayerTeams[i];
        }
        // Each split-screen player's laser line is bound to that player's own camera and decal
        // camera.
        s.laserline.exclusiveCamera = PlayerUI.me.mpCamera[i].GetComponent<Camera>();
        s.laserline.exclusiveDecalCamera = PlayerUI.me.mpCamera[i].transform.Find("Decal Camera").GetComponent<Camera>();
      }
      PlayerUI.InitMultiplayer();
      if (MainMenu.playMode == 1) {
        for (int i = 0; i < Soldier.localPlayerNum; i++) {
          // teamPlayers counts humans in teams 1 and 2 at indices 0 and 1.
          teamPlayers[Soldier.localPlayer[i].team - 1]++;
        }
      }
    } else {
      Soldier.mainPlayer.username = MainMenu.playPlayerName;
      if (MainMenu.playMode == 1) {
        teamPlayers[0] = 1;
      }
    }
    AIAimer.difficulty = MainMenu.playBotDiff;
    // Each bot joins the team with fewer members, or team 1 on a tie. Example: two humans in team
    // 1 and three bots go to team 2, team 2 and then team 1, ending at 3 against 2.
    for (int i = 0; i < MainMenu.playBotCount; i++) {
      GameObject b = Instantiate(defaultSoldier);
      Soldier soldier = b.GetComponent<Soldier>();
      soldier.isPlayer = false;
      if (MainMenu.playMode == 0) {
        soldier.team = 0;
      } else if (teamPlayers[0] > teamPlayers[1]) {
        soldier.team = 2;
        teamPlayers[1]++;
      } else {
        soldier.team = 1;
        teamPlayers[0]++;
      }
    }
    // The menu time is in minutes. The clock shows only for a positive limit, and the menu value
    // is cleared so it is not reused.
    Clock.playtime = MainMenu.playTime * 60;
    clock.SetActive(Clock.playtime > 0);
    MainMenu.playTime = 0;
    curGameMode = MainMenu.playMode;
    teamScore[0] = 0;
    teamScore[1] = 0;
    Batcher.Batch(true);
  }

  void Update() {
    // && binds tighter than ||, so F12 works in mode 1, or in mode 0 outside the editor. Example:
    // a base speed of 1 becomes 0.25 and returns to 1 on the next toggle.
    if (mode == 1 || mode == 0 && !MapEditor.editing) {
      if (Input.GetKeyDown(KeyCode.F12)) {
        slowmo = !slowmo;
        if (slowmo) {
          normalspeed *= slowMultiplier;
        } else {
          normalspeed /= slowMultiplier;
        }
      }
    }
    if (slowmo && (mode == -1 || mode == 0 && MapEditor.editing)) {
      slowmo = false;
      // Dividing undoes the slow-motion factor when slow motion is forced off in the editor or in
      // mode -1.
      normalspeed /= slowMultiplier;
    }
    if (MainMenu.playReady && Soldier.mainPlayer) {
      GetPlayData();
    }
    // Escape is the main pause key. When mode is positive and the joypad setup is closed, button 8
    // of each local player's pad also counts, except player 1's pad while MainMenu.playP1controls
    // is set.
    bool pause_pressed = Input.GetKeyDown(KeyCode.Escape);
    // While the joypad setup is open, Escape only closes it.
    if (JoypadConfig.me && JoypadConfig.me.gameObject.activeSelf) {
      if (pause_pressed) {
        JoypadConfig.me.gameObject.SetActive(false);
      }
    } else if (!pause_pressed && mode > 0) {
      for (int i = 0; i < Soldier.localPlayerNum; i++) {
        if (i > 0 || !MainMenu.playP1controls) {
          if (Input.GetKeyDown(JoypadConfig.btn[i][8])) {
            pause_pressed = true;
            break;
          }
        }
      }
    }
    // A pause press closes the first open item in this order: the map repository, the first active
    // dialog, the clipboard, then an editor region action. Only if none was open does it toggle
    // pause. An Options dialog counts as closed but stays active.
    if (pause_pressed) {
      bool closed = false;
      if (MapRepo.me) {
        Destroy(MapRepo.me.gameObject);
        closed = true;
      } else {
        foreach (GameObject g in dialogs) {
          if (g.activeInHierarchy) {
            if (!g.GetComponent<Options>()) g.SetActive(false);
            closed = true;
            break;
          }
        }
      }
      if (!closed) {
        if (MapEditor.editing && Clipboard.me && Clipboard.me.gameObject.activeSelf) {
          Clipboard.me.gameObject.SetActive(false);
        } else if (MapEditor.editing && MapEditor.me && MapEditor.me.curAction >= 2) {
          MapEditor.me.region.gameObject.SetActive(false);
          MapEditor.me.curAction = 0;
        } else {
          // Pause does not toggle while the pause menu's options panel is open.
          if (!pausemenuScr.options || !pausemenuScr.options.activeInHierarchy) {
            if (mode != -1) {
              paused = !paused;
            } else {
              fakepause = !fakepause;
            }
          }
        }
      }
    }
    if (AIOutliner.me) {
      AIOutliner.me.loader.SetActive(AIOutliner.me.testing);
      // AI testing runs at 100 times base speed and skips the pause-menu, cursor and time-scale
      // handling below.
      if (AIOutliner.me.testing) {
        Time.timeScale = normalspeed * 100f;
        if (pausemenu) pausemenu.SetActive(false);
        return;
      }
    }
    if (pausemenu) pausemenu.SetActive(paused || fakepause);
    bool scoreboardMode = PlayerUI.me.boardFFA.activeSelf || PlayerUI.me.boardTDM.activeSelf;
    // The cursor is shown and unlocked when paused, in the editor, on the scoreboard, in mode -1
    // and in 2D; it is locked only during unpaused 3D play.
    Cursor.visible = paused || MapEditor.editing || scoreboardMode || mode == -1 || is2D;
    if (!paused) {
      if (!MapEditor.editing && !scoreboardMode && mode != -1 && !is2D) {
        Cursor.lockState = CursorLockMode.Locked;
      } else {
        Cursor.lockState = CursorLockMode.None;
      }
      Time.timeScale = normalspeed;
    } else {
      Cursor.lockState = CursorLockMode.None;
      // Pausing freezes time only during play; in the editor or in mode -1 the game keeps running
      // at base speed.
      if (!MapEditor.editing && mode != -1) {
        Time.timeScale = 0;
      } else {
        Time.timeScale = normalspeed;
      }
    }
  }

  public static void Set2dMode(bool to2D) {
    // Does nothing without an instance or when the flag already matches.
    if (!me || is2D == to2D) return;
    is2D = to2D;
  }

  /// <summary>
  /// Emits 6 blaze and 10 smoke particles at pos and plays the explosion sound from a new source
  /// with deleteOnSilence set. Damage of zero or less stops after these effects; otherwise from
  /// must not be null, because its isPlayer is read.
  /// </summary>
  public static void Explosion(Vector3 pos, float damage, float range, Soldier from, Soldier.hitType type) {
    me.exptr.position = pos;
    me.expps[0].Emit(expBlazeCount);
    me.expps[1].Emit(expSmokeCount);
    //sound
    GameObject ss = Instantiate(me.defaultSoundSource, pos, Quaternion.identity);
    AudioSource sc = ss.GetComponent<AudioSource>();
    sc.volume = 1.0f;
    sc.clip = me.explodeSound;
    SoundControl.ListenAs2d(sc, 1);
    sc.Play();
    SoundControl sp = ss.GetComponent<SoundControl>();
    sp.enabled = true;
    sp.deleteOnSilence = true;
    //damage
    if (damage <= 0) return;
    float sq, mag;
    float rsq = range * range;
    foreach (Soldier s in Soldier.list) {
      if (s.deadState) continue;
      sq = (s.transform.position - pos).sqrMagnitude;
      SoldierCamera cam = s.GetComponent<SoldierCamera>();
      if (cam && cam.enabled) {
        float camsq = 0;
        // In 2D the depth axis is ignored when measuring the camera distance.
        if (is2D) {
          Vector3 delt = cam.camtr.position - pos;
          delt.z = 0;
          camsq = delt.sqrMagnitude;
        } else {
          camsq = (cam.camtr.position - pos).sqrMagnitude;
        }
        // Shake reaches twice the damage range and fades linearly: with range 4, a camera 4 away
        // adds 0.5 and one 8 away adds 0.
        if (camsq < rsq * expShakeRangeFactor * expShakeRangeFactor) {
          camsq = Mathf.Sqrt(camsq);
          cam.oscillation += (range - camsq / expShakeRangeFactor) / range;
        }
      }
      if (sq >= rsq) continue;
      mag = Mathf.Sqrt(sq);
      // Damage and push fall off linearly: range 4 and distance 1 give k of 0.75, which means 75%
      // damage and a push of length 0.75 away from the centre.
      float k = (range - mag) / range;
      s.lastHitFrom = from;
      s.lastHitType = type;
      s.lastHitPush = (s.transform.position - pos) / mag * k;
      s.health -= damage * k;
      if (from.isPlayer && from != s) {
        PlayerUI.MarkHit();
      }
    }
  }

  public static void Dust(Vector3 pos, Vector3 dir) {
    me.dusttr.position = pos;
    me.dusttr.forward = dir;
    me.dustps[0].Emit(dustCount);
    me.dustps[1].Emit(5);
    if (!is2D) {
      // Bullet holes are placed only in 3D, and the pool is reused as a ring: after slot 399 the
      // next hole overwrites slot 0.
      me.holePool[me.holePoolIndex].Place(pos, me.dusttr.rotation);
      me.holePoolIndex++;
      if (me.holePoolIndex >= holePoolSize) me.holePoolIndex = 0;
    }
  }

  public static void Blood(Vector3 pos, float damage) {
    // Emits one blood particle per 0.1 damage, up to 25: damage 1.2 gives 12, damage 3 gives 25,
    // and below 0.05 none are emitted.
    int count = Mathf.Min(bloodCountMax, Mathf.RoundToInt(damage / bloodCountPer));
    if (count > 0) {
      me.bloodtr.position = pos;
      me.bloodps.Emit(count);
    }
  }

  public static void Spark(Vector3 pos, Vector3 dir) {
    me.sparktr.position = pos;
    me.sparktr.forward = dir;
    me.sparkps.Emit(sparkCount);
  }

  public static float ClampAngle(float angle, float min, float max) {
    // Brings the angle into the range -360 to 360 before clamping; for example, 400 becomes 40.
    while (angle < -360) { angle += 360; }
    while (angle > 360) { angle -= 360; }
    return Mathf.Clamp(angle, min, max);
  }

  public static bool AreDialogsOpen() {
    // The pause menu counts as an open dialog.
    if (me.pausemenu.activeInHierarchy) return true;
    bool open = false;
    foreach (GameObject g in me.dialogs) {
      if (g.activeInHierarchy) {
        open = true;
        break;
      }
    }
    return open;
  }

  void OnApplicationFocus(bool focusStatus) {
    // Losing focus pauses the game after its first second, but only outside the Unity editor, in a
    // positive mode or in mode 0 while not editing maps.
    if (!focusStatus && Time.time > 1 && !Application.isEditor) {
      if (mode > 0 || mode == 0 && !MapEditor.editing) {
        paused = true;
      }
    }
  }

}

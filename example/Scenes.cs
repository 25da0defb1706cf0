/*
 * Registers the three scene builders with EngineHost by name, so loading a scene runs its builder.
 * "loading" holds only a Loading object. Title and Game both call Common first, which makes sure
 * the prefabs exist and then builds the cameras, the map editor, the HUD, the dialogs and a
 * Globals wired to all of them. Title adds a 3D and a 2D menu panel, the tips and a title display
 * that loads the title map file. Game copies the player prefab and gives it the camera that Common
 * stored in mainCamera, so Common must run before that step.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes "loading", "title" and "game", built in code from the project's components. Title and
/// game share the objects that Globals, the editor and the HUD look up; the title adds the menu, the
/// game adds the player.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Also the default map in Program.Choices.
    /// </summary>
    public const string titleMap = "arena";
    public static GameObject menu3d, menu2d;

    public static void Register()
    {
        EngineHost.AddScene("loading", Loading);
        EngineHost.AddScene("title", Title);
        EngineHost.AddScene("game", Game);
    }

    static void Loading()
    {
        Build.Obj("Loading", null, typeof(Loading));
    }

    static void Title()
    {
        Common();
        GameObject menuRoot = Build.Ui("Menu", null);
        menu3d = Menu(menuRoot.transform, "Menu3D", false).gameObject;
        // The 2D panel starts inactive. Program.Play switches the panels when the 2D menu is
        // chosen.
        menu2d = Build.Inactive(Menu(menuRoot.transform, "Menu2D", true).gameObject);
        Text tips = Build.Label("Tips", menuRoot.transform);
        tips.gameObject.AddComponent<TipCycler>().menu = menuRoot;
        TitleDisplay td = Build.Obj("Title Display", null, typeof(TitleDisplay)).GetComponent<TitleDisplay>();
        // Reads the map file at build time from BaseDirectory/mapFolder/"arena" + mapExtension. If
        // the file is missing, File.ReadAllBytes throws and the title scene is not built.
        td.loadOnStart = new TextAsset(File.ReadAllBytes(Path.Combine(System.AppContext.BaseDirectory, MapSaveLoad.mapFolder, titleMap + MapSaveLoad.mapExtension)));
        // The title display only gets the rifle, shotgun and sniper prefabs.
        td.guns = new GameObject[] { Prefabs.rifle, Prefabs.shotgun, Prefabs.sniper };
    }

    static void Game()
    {
        Common();
        // The name is reset to "Player" to drop the "(Clone)" suffix that Instantiate adds.
        GameObject p = Object.Instantiate(Prefabs.player);
        p.name = "Player";
        p.GetComponent<SoldierCamera>().camtr = mainCamera.transform;
    }

    /// <summary>
    /// Set again by each Common call, so it always points at the camera of the scene being built.
    /// </summary>
    static GameObject mainCamera;

    /// <summary>One menu panel (3D or 2D) with its fields and its Play button.</summary>
    static MainMenu Menu(Transform parent, string name, bool is2d)
    {
        // Each panel has its own PlayDataStorage, which knows its menu and whether it is the 2D
        // panel.
        GameObject panel = Build.Ui(name, parent, typeof(MainMenu), typeof(PlayDataStorage));
        MainMenu m = panel.GetComponent<MainMenu>();
        PlayDataStorage store = panel.GetComponent<PlayDataStorage>();
        store.menu = m;
        store.is2d = is2d;
        // Starting text: 5 minutes, and 4 bots in 3D against 2 in 2D. Program.Play overwrites the
        // time, bot and difficulty values before pressing Play.
        m.timeInput = Build.Field("time", panel.transform, "5");
        m.botInput = Build.Field("bots", panel.transform, "4");
        m.pname3d = Build.Field("name", panel.transform, "Player");
        m.timeInput2d = Build.Field("time2d", panel.transform, "5");
        m.botInput2d = Build.Field("bots2d", panel.transform, "2");
        m.botDiff = Build.Ui("difficulty", panel.transform, typeof(Slider)).GetComponent<Slider>();
        m.botDiff2d = Build.Ui("difficulty2d", panel.transform, typeof(Slider)).GetComponent<Slider>();
        // Four player slots for the 2D menu, each a name field and a team object, named player1 to
        // player4 and team1 to team4.
        m.pname2d = new InputField[4];
        m.pteam2d = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            m.pname2d[i] = Build.Field("player" + (i + 1), panel.transform, "Player " + (i + 1));
            m.pteam2d[i] = Build.Ui("team" + (i + 1), panel.transform);
        }
        // Program.Play looks this button up by the name "Play", so renaming it breaks that lookup.
        Button play = Build.Ui("Play", panel.transform, typeof(Button)).GetComponent<Button>();
        play.onClick.AddListener(m.Play);
        Build.Ui("Edit", panel.transform, typeof(Button)).GetComponent<Button>().onClick.AddListener(m.Edit);
        return m;
    }

    /// <summary>What both the title and the game scene hold.</summary>
    static void Common()
    {
        // Must come first, because the editor, the HUD and Globals below are wired to prefab
        // fields.
        Prefabs.Ensure();
        mainCamera = Build.Obj("Main Camera", null, typeof(Camera), typeof(AudioSource));
        // The "MainCamera" tag is what Camera.main looks up.
        mainCamera.tag = "MainCamera";
        GameObject mapeditCamera = Build.Inactive(Build.Obj("Mapedit Camera", null, typeof(Camera)));
        WireframeCustom grid = Build.Obj("Grid", null, typeof(WireframeCustom)).GetComponent<WireframeCustom>();
        grid.lineMaterial = Build.plain;
        // Two grid line colours, both white, at alpha 0.5 and 0.2.
        grid.lineColor = new Color[] { new Color(1, 1, 1, 0.5f), new Color(1, 1, 1, 0.2f) };

        GameObject canvas = Build.Ui("Canvas", null);
        GameObject editor = Build.Obj("Map Editor", null, typeof(MapEditor), typeof(EditMode), typeof(EditHistory), typeof(AIOutliner));
        MapEditor me = editor.GetComponent<MapEditor>();
        me.blockPrefab = Prefabs.block;
        me.mainCanvas = canvas;
        me.editCamera = mapeditCamera;
        me.region = Build.Inactive(Build.Obj("Region", null)).transform;
        me.message = Build.Label("Message", canvas.transform);
        EditMode em = editor.GetComponent<EditMode>();
        // Four mode buttons on the canvas, each with a "selected" child.
        em.modeButton = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            em.modeButton[i] = Build.Ui("Mode " + (i + 1), canvas.transform).transform;
            Build.Ui("selected", em.modeButton[i]);
        }
        em.chosen = Build.Ui("Chosen", canvas.transform);
        Build.Label("name", em.chosen.transform);
        em.availableObjects.AddRange(Prefabs.mapObjects);
        // The default object to place is mapObjects[0], the team-0 "Spawn" point.
        em.objectPrefab = Prefabs.mapObjects[0];
        editor.GetComponent<EditHistory>().mapedit = me;
        editor.GetComponent<AIOutliner>().loader = Build.Inactive(Build.Ui("AI Loader", canvas.transform));
        Build.Obj("Clipboard", null, typeof(Clipboard));

        GameObject hud = Build.Ui("HUD", null, typeof(PlayerUI));
        PlayerUI ui = hud.GetComponent<PlayerUI>();
        ui.gunPanelPrefab = Prefabs.gunPanel;
        ui.panelParent = Build.Ui("Panels", hud.transform).transform;
        ui.hitMarker = Build.Inactive(Build.Ui("Hit Marker", hud.transform, typeof(Image)));
        // The FFA board lists team 0, and the TDM board has one view each for teams 1 and 2, the
        // same numbers the spawn points use.
        ui.boardFFA = Board(hud.transform, "Scoreboard FFA", 0);
        ui.boardTDM = Board(hud.transform, "Scoreboard TDM", 1, 2);
        ui.mpCamera = new GameObject[4];
        ui.mpPanelParent = new Transform[4];
        // One camera per local player, 0 to 3. Each has a child decal camera, and both carry a
        // CustomCuller with that player's index. The cameras and their panel parents start
        // inactive.
        for (int i = 0; i < 4; i++)
        {
            GameObject cam = Build.Obj("Player Camera " + (i + 1), null, typeof(Camera), typeof(AudioSource), typeof(CustomCuller));
            cam.GetComponent<CustomCuller>().pid = i;
            Build.Obj("Decal Camera", cam.transform, typeof(Camera), typeof(CustomCuller)).GetComponent<CustomCuller>().pid = i;
            ui.mpCamera[i] = Build.Inactive(cam);
            ui.mpPanelParent[i] = Build.Inactive(Build.Ui("Panels " + (i + 1), hud.transform)).transform;
        }

        GameObject clock = Build.Label("Clock", hud.transform).gameObject;
        clock.AddComponent<Clock>();
        GameObject pause = Build.Ui("Pause Menu", null, typeof(PauseMenu));
        GameObject options = Build.Inactive(Build.Ui("Options", null, typeof(Options), typeof(DialogBox)));
        pause.GetComponent<PauseMenu>().options = options;
        GameObject openSave = Build.Inactive(Build.Ui("Open Save", null, typeof(DialogBox)));
        // The open/save dialog focuses its file field, and FieldSubmitHandler on that field is
        // given the dialog's Ok button.
        openSave.GetComponent<DialogBox>().type = DialogBox.Dialogtype.OpenSave;
        InputField file = Build.Field("file", openSave.transform, string.Empty);
        openSave.GetComponent<DialogBox>().initialFocus = file;
        file.gameObject.AddComponent<FieldSubmitHandler>().button = Build.Ui("Ok", openSave.transform, typeof(Button)).GetComponent<Button>();
        Dropdown menuBar = Build.Ui("File Menu", canvas.transform, typeof(Dropdown)).GetComponent<Dropdown>();
        menuBar.hotspots = new RectTransform[] { (RectTransform)Build.Ui("File", canvas.transform).transform };
        Build.Inactive(Build.Ui("Joypad Config", null, typeof(JoypadConfig)));

        // Globals is created after everything it references, so each field below points at an
        // object or prefab already built.
        GameObject g = Build.Obj("Globals", null, typeof(Globals));
        Globals gl = g.GetComponent<Globals>();
        gl.pausemenu = pause;
        gl.dialogs = new GameObject[] { options, openSave };
        gl.scopeParent = Build.Inactive(Build.Ui("Scope", hud.transform));
        gl.mainCamTr = mainCamera.transform;
        gl.sun = Build.Obj("Sun", null, typeof(Light)).GetComponent<Light>();
        gl.defaultSoldier = Prefabs.bot;
        gl.defaultGun = Prefabs.pistol;
        gl.defaultJetpack = Prefabs.jetpack;
        gl.defaultHead = Prefabs.head;
        gl.optionSoundSource = new GameObject[] { Prefabs.soundSource, Prefabs.soundSourceNoFilter };
        gl.reloadSound = Prefabs.reload;
        gl.pickupSound = Prefabs.pickup;
        gl.explodeSound = Prefabs.explode;
        // A single death clip, wrapped in an array.
        gl.dieSound = new AudioClip[] { Prefabs.die };
        gl.headpopSound = Prefabs.headpop;
        gl.healthSound = Prefabs.health;
        gl.jetpackLocalPos = new Vector3(0, 1, -1);
        gl.bulletDust = Effect("Bullet Dust", true);
        gl.explosion = Effect("Explosion", true);
        gl.blood = Effect("Blood", false);
        gl.spark = Effect("Spark", false);
        gl.holePrefab = Prefabs.hole;
        gl.trailPrefab = Prefabs.trail;
        gl.shellPrefab = Prefabs.shell;
        // Each pose is a pair of vectors: stand is all zero, crouch moves 2 down and 10 on x, and
        // jump and fall both move 0.5 up, with -5 and 5 on x.
        gl.pose_stand = new Vector3[] { Vector3.zero, Vector3.zero };
        gl.pose_crouch = new Vector3[] { new Vector3(0, -2, 0), new Vector3(10, 0, 0) };
        gl.pose_jump = new Vector3[] { new Vector3(0, 0.5f, 0), new Vector3(-5, 0, 0) };
        gl.pose_fall = new Vector3[] { new Vector3(0, 0.5f, 0), new Vector3(5, 0, 0) };
        gl.clock = clock;
    }

    static GameObject Board(Transform parent, string name, params int[] teams)
    {
        GameObject board = Build.Ui(name, parent);
        foreach (int t in teams)
        {
            GameObject view = Build.Ui("Team " + t, board.transform);
            PlayerList list = Build.Ui("List", view.transform, typeof(PlayerList)).GetComponent<PlayerList>();
            list.team = t;
            list.listItemPrefab = Prefabs.listEntry;
        }
        // The boards are returned inactive.
        return Build.Inactive(board);
    }

    static GameObject Effect(string name, bool withChild)
    {
        GameObject e = Build.Obj(name, null, typeof(ParticleSystem));
        // Only bullet dust and the explosion get a second particle child, named "more".
        if (withChild) Build.Obj("more", e.transform, typeof(ParticleSystem));
        return e;
    }
}

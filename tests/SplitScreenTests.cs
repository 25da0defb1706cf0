/*
 * Covers 2D split-screen play with one to three local players, plus the scoreboard, the title
 * tips, dialogs, the editor dropdown and how sounds are handled. Match2D starts each split-screen
 * match through Program.Play with no bots and no time limit, then waits until every local player
 * exists and is alive. The Seen component writes down a short text for each camera as that camera
 * draws, which lets one frame show what every camera saw. Sound facts place a source near a chosen
 * split-screen camera and check the volume that SoundControl.ListenAs2d sets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SplitScreenTests
{
    /// <summary>
    /// Both waits are asserted in order: first the game scene loads, then playReady clears and
    /// localPlayer holds the requested count, all alive, within 200; Unity's bool test on s also
    /// rejects destroyed soldiers.
    /// </summary>
    static void Match2D(int players, int mode)
    {
        World.Title();
        Program.Play(new Program.Choices { is2d = true, players = players, mode = mode, bots = 0, minutes = 0 });
        Assert.True(Program.RunUntil(() => EngineHost.activeScene == "game", 10));
        Assert.True(Program.RunUntil(() => !MainMenu.playReady && Soldier.localPlayer.Length == players && Soldier.localPlayer.All(s => s && !s.deadState), 200));
    }

    [Fact]
    public void EachLocalPlayerHasItsIndexTeamControlsCameraPanelsAndLaser()
    {
        // In mode 1 with two players, each player takes its team and name from the 2D lists in
        // Options, and only player 1 has standard controls.
        Match2D(2, 1);
        Soldier p1 = Soldier.localPlayer[0], p2 = Soldier.localPlayer[1];
        Assert.Equal(1, p2.playerInd);
        Assert.Equal(Options.lastTeams2d[0], p1.team);
        Assert.Equal(Options.lastTeams2d[1], p2.team);
        Assert.Equal(Options.lastNames2d[1], p2.username);
        Assert.True(p1.con.standardControls);
        Assert.False(p2.con.standardControls);
        // Player 2 looks through the second split-screen camera, while the main camera is switched
        // off.
        Assert.Equal(PlayerUI.me.mpCamera[1].transform, p2.mysc.camtr);
        Assert.True(PlayerUI.me.mpCamera[1].activeSelf);
        Assert.False(Globals.me.mainCamTr.gameObject.activeSelf);
        // Player 2 has one panel under its own panel parent and one gun.
        Assert.Equal(1, PlayerUI.me.mpPanelParent[1].childCount);
        Assert.Single(p2.gunholder.inventory);
        Assert.True(p2.laserline.gameObject.activeSelf);

        p2.transform.position = new Vector3(0, 4, 0);
        // Holding player 2's first joypad axis for 25 frames must move it 10 to 16 units along x
        // and turn it to face 90 degrees.
        Input.SetAxis(JoypadConfig.axis[1][0], 1);
        World.Frames(25);
        Input.SetAxis(JoypadConfig.axis[1][0], 0);
        Assert.InRange(p2.transform.position.x, 10, 16);
        Assert.Equal(90, p2.transform.eulerAngles.y, 1);
    }

    /// <summary>What each camera shows, noted as it draws.</summary>
    class Seen : MonoBehaviour
    {
        /// <summary>
        /// Builds the text stored for the camera that is drawing; the fact sets it before any frame
        /// is stepped.
        /// </summary>
        public System.Func<string> look;
        /// <summary>
        /// The latest text for each camera, overwritten every time that camera draws.
        /// </summary>
        public Dictionary<Camera, string> by = new Dictionary<Camera, string>();
        /// <summary>
        /// Camera.current is the camera that is rendering at that moment, so each camera gets its
        /// own entry.
        /// </summary>
        void OnRenderObject() { by[Camera.current] = look(); }
    }

    [Fact]
    public void LasersAndPickupsShowOnEachPlayersOwnCamera()
    {
        Match2D(3, 0);
        Soldier[] ps = Soldier.localPlayer;
        Pickup med = Pickup.list.First(p => p.action == Pickup.action_med);
        // Player 2 (index 1), with its health lowered, takes the medkit and is then moved far
        // away.
        ps[1].health = 0.5f;
        ps[1].transform.position = med.transform.position;
        World.Frames(2);
        ps[1].transform.position = new Vector3(60, 4, 0);
        Renderer r = med.transform.GetChild(0).GetComponent<Renderer>();
        // Reads whether child 0 or child 1 of a laser has its MeshRenderer enabled; they are
        // written down as L and D.
        System.Func<Laserline2, int, bool> on = (l, part) => l.transform.GetChild(part).GetComponent<MeshRenderer>().enabled;
        Seen seen = new GameObject("seen").AddComponent<Seen>();
        // Two characters per player, followed by " med" when the medkit shows its enabled
        // material; for example "--L---" means that only player 2's L part is showing.
        seen.look = () => string.Concat(ps.Select(p => (on(p.laserline, 0) ? "L" : "-") + (on(p.laserline, 1) ? "D" : "-"))) + (r.sharedMaterial == med.matEnabled ? " med" : "");
        World.Frames(1);
        for (int i = 0; i < 3; i++)
        {
            Camera cam = PlayerUI.me.mpCamera[i].GetComponent<Camera>();
            Camera decal = cam.transform.Find("Decal Camera").GetComponent<Camera>();
            // For camera i, only player i's pair changes. For i = 1, "------" becomes "--L---" on
            // the camera and "---D--" on its Decal Camera, with no " med" because player 2 took
            // the medkit; the other cameras see it enabled.
            string none = "------", shown = i == 1 ? "" : " med";
            Assert.Equal(none.Remove(i * 2, 2).Insert(i * 2, "L-") + shown, seen.by[cam]);
            Assert.Equal(none.Remove(i * 2, 2).Insert(i * 2, "-D") + shown, seen.by[decal]);
        }
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void OnePlayerIn2DIsShownAndHeardThroughTheFirstPlayerCamera()
    {
        Match2D(1, 0);
        Soldier p = Soldier.localPlayer[0];
        p.transform.position = new Vector3(60, 4, 0);
        World.Frames(1);
        // With one player, the first split-screen camera is used at full height and follows the
        // player's x position.
        Transform cam = PlayerUI.me.mpCamera[0].transform;
        Assert.True(cam.gameObject.activeSelf);
        Assert.False(Globals.me.mainCamTr.gameObject.activeSelf);
        Assert.Equal(1, cam.GetComponent<Camera>().rect.height);
        Assert.Equal(p.transform.position.x, cam.position.x, 1);
        // The source is 10 units to the side of the camera and 100 ahead of it. The expected
        // volume is 1 - 10/maxDistance, for example 0.9 when maxDistance is 100, so only the
        // 10-unit sideways offset counts.
        GameObject s = Object.Instantiate(Globals.me.defaultSoundSource, cam.position + new Vector3(10, 0, 100), Quaternion.identity);
        AudioSource au = s.GetComponent<AudioSource>();
        SoundControl.ListenAs2d(au, 1);
        Assert.Equal(1 - 10f / au.maxDistance, au.volume, 3);
        p.health = 0;
        Assert.True(Program.RunUntil(() => p.deadState, 10));
        Assert.True(Program.RunUntil(() => !p.deadState, 300));
        // After death and respawn there must be one panel under panelParent.
        Assert.Equal(1, PlayerUI.me.panelParent.childCount);
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void ASoundIsAsLoudAsTheNearestPlayersCameraHearsIt()
    {
        Match2D(2, 0);
        // The players are 140 units apart, and the source is placed beside player 2's camera. That
        // nearer camera decides the volume, and a spatialBlend of 0 makes the source fully 2D.
        Soldier.localPlayer[0].transform.position = new Vector3(-70, 4, 0);
        Soldier.localPlayer[1].transform.position = new Vector3(70, 4, 0);
        World.Frames(1);
        GameObject s = Object.Instantiate(Globals.me.defaultSoundSource, PlayerUI.me.mpCamera[1].transform.position + new Vector3(10, 0, 100), Quaternion.identity);
        AudioSource au = s.GetComponent<AudioSource>();
        SoundControl.ListenAs2d(au, 1);
        Assert.Equal(0, au.spatialBlend);
        Assert.Equal(1 - 10f / au.maxDistance, au.volume, 3);
    }

    [Fact]
    public void TheScoreboardListsATeamByScoreWithThePlayerInBoldAndFollowsChanges()
    {
        World.Match(bots: 2);
        // The second argument to World.Bot chooses which of the two bots is placed.
        World.Bot(new Vector3(-60, 4, 0), 0);
        World.Bot(new Vector3(60, 4, 0), 1);
        Input.SetButton("Scoreboard", true);
        World.Frames(2);
        Assert.True(PlayerUI.me.boardFFA.activeSelf);
        PlayerList list = PlayerUI.me.boardFFA.GetComponentInChildren<PlayerList>();
        // Three entries: the player and both bots.
        Assert.Equal(3, list.listed.Count);
        PlayerListEntry me = list.listed[Soldier.mainPlayer];
        // The player's own name is wrapped in rich-text bold tags.
        Assert.Equal("<b>" + Soldier.mainPlayer.username + "</b>", me.transform.Find("name").GetComponent<Text>().text);
        Soldier bot = Soldier.list.First(s => !s.isPlayer);
        bot.score = 5;
        bot.username = "Ace";
        World.Frames(2);
        // With score 5 the bot moves to the top, at a ytarget of 0, and the new name and score
        // show after two frames.
        Assert.Equal(0, list.listed[bot].ytarget);
        Assert.Equal("Ace", list.listed[bot].transform.Find("name").GetComponent<Text>().text);
        Assert.Equal("5", list.listed[bot].transform.Find("score").GetComponent<Text>().text);
        bot.team = 1;
        World.Frames(2);
        // Moving the bot to team 1 must drop it from this board.
        Assert.False(list.listed.ContainsKey(bot));
        Input.SetButton("Scoreboard", false);
        World.Frames(1);
        Assert.False(PlayerUI.me.boardFFA.activeSelf);
    }

    [Fact]
    public void TheTitleTipsCycleWithTheirHighlightFading()
    {
        World.Title();
        Text tip = Scenes.menu3d.transform.parent.Find("Tips").GetComponent<Text>();
        int first = TipCycler.lastTip;
        World.Frames(1);
        // The current tip is highlighted with a cyan color tag, and after 5 seconds lastTip has
        // moved on by one, wrapping around at the end of the list through the modulo.
        Assert.Contains("<color=#00ffff", tip.text);
        Program.Run(5);
        Assert.Equal((first + 1) % TipCycler.tips.Length, TipCycler.lastTip);
        // 0.5 gives 80 hex, which is 128, so 127.5 is rounded up; values above 1 give FF, and
        // values below 0 give a single "0" with no leading zero.
        Assert.Equal("80", TipCycler.ToHexString(0.5f));
        Assert.Equal("FF", TipCycler.ToHexString(3));
        Assert.Equal("0", TipCycler.ToHexString(-1));
    }

    [Fact]
    public void OpeningADialogClosesTheOthersUnlessHushedAndFocusesItsField()
    {
        World.Match();
        GameObject options = Globals.me.dialogs[0], openSave = Globals.me.dialogs[1];
        options.GetComponent<DialogBox>().OpenMe();
        // Opening a second dialog closes the first.
        openSave.GetComponent<DialogBox>().OpenMe();
        Assert.False(options.activeSelf);
        World.Frames(1);
        InputField file = openSave.transform.Find("file").GetComponent<InputField>();
        // The file field only has focus after a frame.
        Assert.True(file.isFocused);
        // hushUp is static, so it is set only around this one call and cleared straight after,
        // keeping later dialogs unaffected.
        DialogBox.hushUp = true;
        options.GetComponent<DialogBox>().OpenMe();
        DialogBox.hushUp = false;
        Assert.True(openSave.activeSelf);

        int pressed = 0;
        // Return in the focused field must press Ok exactly once.
        openSave.transform.Find("Ok").GetComponent<Button>().onClick.AddListener(() => pressed++);
        file.text = "mymap";
        World.Frames(1);
        Input.SetKey(KeyCode.Return, true);
        World.Frames(2);
        Input.SetKey(KeyCode.Return, false);
        Assert.Equal(1, pressed);
    }

    [Fact]
    public void ADropdownOpensUnderTheMouseAndLingers()
    {
        World.Match();
        Dropdown menu = MapEditor.me.mainCanvas.GetComponentInChildren<Dropdown>();
        // With the mouse at the origin the dropdown opens to full height. After the mouse moves
        // away it is still open 0.5 seconds later and has closed by a further second.
        Input.mousePosition = Vector3.zero;
        Program.Run(0.3f);
        Assert.Equal(1, menu.transform.localScale.y);
        Input.mousePosition = new Vector3(500, 500, 0);
        Program.Run(0.5f);
        Assert.Equal(1, menu.transform.localScale.y);
        Program.Run(1);
        Assert.Equal(0, menu.transform.localScale.y);
    }

    [Fact]
    public void AFinishedSoundIsRemovedAndSlowMotionLowersThePitch()
    {
        World.Match();
        GameObject go = Object.Instantiate(Globals.me.defaultSoundSource);
        AudioSource au = go.GetComponent<AudioSource>();
        au.clip = Globals.me.explodeSound;
        au.Play();
        SoundControl sound = go.GetComponent<SoundControl>();
        sound.enabled = true;
        // F12 turns slow motion on, and one frame later the pitch has dropped to 0.25.
        Input.SetKey(KeyCode.F12, true);
        World.Frames(1);
        Input.SetKey(KeyCode.F12, false);
        Assert.True(Globals.me.slowmo);
        World.Frames(1);
        Assert.Equal(0.25f, au.pitch, 3);
        World.Frames(1);
        // The SoundControl still exists while its clip is playing.
        Assert.True(sound);
        // At a quarter of the pitch the clip lasts four times its length, so a wait of length * 4
        // + 0.1 lets it finish and the object be destroyed.
        Program.Run(Globals.me.explodeSound.length * 4 + 0.1f);
        Assert.True(sound == null);
    }
}

/*
 * Drives the menu, the config file, match setup, the clock and pausing as xUnit facts. Each fact
 * starts from World.Title or World.Match and advances play by frames or seconds through the World
 * and Program helpers. Input is faked by setting keys, axes or UI fields and then stepping frames,
 * so the game's per-frame code reads them. Config round trips are checked by clearing the static
 * Options fields and then invoking the private static LoadConfig through reflection, which reads
 * the file again. Assertions read static singletons and lists such as MainMenu.me, Globals.me and
 * Soldier.list.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MatchTests
{
    /// <summary>
    /// Holds the key down for one frame and up for the next, so per-frame code sees it go down and
    /// then come up; two calls in a row count as two separate presses.
    /// </summary>
    static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        World.Frames(1);
        Input.SetKey(key, false);
        World.Frames(1);
    }

    /// <summary>What Options' static constructor does at the start.</summary>
    static void ReadConfig()
    {
        // LoadConfig is private and static, so GetMethod needs NonPublic | Static, and Invoke
        // takes a null target and no arguments; if the method were renamed, GetMethod would return
        // null and the Invoke would throw.
        typeof(Options).GetMethod("LoadConfig", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
    }

    [Fact]
    public void MenuChoicesAreSavedAndComeBackInANewMenuAndAtTheNextStart()
    {
        World.Title();
        MainMenu menu = MainMenu.me;
        // The menu inputs and the Choices given to Play hold the same values, so the asserts below
        // hold whichever of the two the save is taken from.
        menu.ChoseMode(1);
        menu.timeInput.text = "3";
        menu.botInput.text = "2";
        menu.botDiff.value = 4;
        menu.pname3d.text = "Ada";
        Program.Play(new Program.Choices { mode = 1, bots = 2, minutes = 3, difficulty = 4 });
        World.Frames(1);

        // Both fields are cleared first, so the asserts after ReadConfig can only pass if the
        // values came back from the file.
        Options.lastName = string.Empty;
        Options.lastTimeLim = 0;
        ReadConfig();
        Assert.Equal("Ada", Options.lastName);
        Assert.Equal(3, Options.lastTimeLim);

        // A new title builds a new menu, and its inputs must show the saved values; botDiff.value
        // is compared as the float 4f.
        World.Title();
        Assert.Equal("3", MainMenu.me.timeInput.text);
        Assert.Equal("2", MainMenu.me.botInput.text);
        Assert.Equal(4f, MainMenu.me.botDiff.value);
        Assert.Equal(1, MainMenu.playMode);
    }

    [Fact]
    public void AConfigLineThatDoesNotParseKeepsItsSetting()
    {
        World.Title();
        string config = Path.Combine(World.dataPath, Options.configFile);
        // 99999999999 is larger than int.MaxValue (2147483647), so the lastTimeLim line cannot
        // parse, yet the lastName line after it must still be applied.
        File.WriteAllText(config, "lastTimeLim=99999999999\nlastName=Bo\n");
        // The value held before reading is kept, to show that a bad line leaves its setting as it
        // was instead of zeroing it.
        int kept = Options.lastTimeLim;
        ReadConfig();
        Assert.Equal(kept, Options.lastTimeLim);
        Assert.Equal("Bo", Options.lastName);
        // The file is deleted so that no later fact reads this config.
        File.Delete(config);
    }

    [Fact]
    public void AMatchIsSetUpFromTheMenuWithBalancedTeams()
    {
        // Mode 1 with three bots gives four soldiers, and the asserts expect two per team with the
        // player on team 1.
        World.Match(mode: 1, bots: 3, minutes: 2);
        Assert.Equal("game", EngineHost.activeScene);
        Assert.Equal(1, Globals.mode);
        Assert.Equal(1, Globals.curGameMode);
        Assert.Equal(4, Soldier.list.Count);
        Assert.Equal(1, Soldier.mainPlayer.team);
        Assert.Equal(2, Soldier.list.Count(s => s.team == 1));
        Assert.Equal(2, Soldier.list.Count(s => s.team == 2));
        // Bot names are sorted before comparing, so their order in Soldier.list does not matter.
        Assert.Equal(new[] { "Bot 1", "Bot 2", "Bot 3" }, Soldier.list.Where(s => !s.isPlayer).Select(s => s.username).OrderBy(n => n));
        Assert.True(Globals.me.clock.activeSelf);
        // Two minutes is 120 seconds; the lower bound of 119 allows for time that passes while the
        // match is set up.
        Assert.InRange(Clock.playtime, 119, 120);
        Assert.Equal(2, AIAimer.difficulty);
        Assert.Contains(Block.list[0].gameObject, StaticBatchingUtility.combined);
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void ATimeThatIsNoNumberMeansAnUntimedMatchWithoutAClock()
    {
        World.Title();
        MainMenu.me.timeInput.text = "soon";
        MainMenu.me.botInput.text = "0";
        // The Play button is clicked through its onClick event, so the menu's own reading of
        // "soon" runs, unlike the facts that call Program.Play directly.
        MainMenu.me.transform.Find("Play").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Program.RunUntil(() => EngineHost.activeScene == "game", 10);
        World.Frames(5);
        Assert.False(Globals.me.clock.activeSelf);
        Assert.Equal(0, Globals.curGameMode);
        Assert.Equal(0, Soldier.mainPlayer.team);
    }

    [Fact]
    public void AMissingMapGoesBackToTheTitleWithItsMessage()
    {
        World.Title();
        Program.Play(new Program.Choices { map = "nosuch" });
        // The game scene must be reached first and the title reached again afterwards, so the
        // missing map is only reported after the scene switch; both waits are asserted in that
        // order.
        Assert.True(Program.RunUntil(() => EngineHost.activeScene == "game", 10));
        Assert.True(Program.RunUntil(() => EngineHost.activeScene == "title", 10));
        Assert.Equal("Map file not found!", MainMenu.error);
    }

    [Fact]
    public void LoadMapTellsAMissingFromABrokenMap()
    {
        World.Title();
        // Two map files are written into the map folder beside the test binary: one starting MAP
        // 0, and one with MAP 1 whose block line has the word zero where a number is expected.
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, MapSaveLoad.mapFolder, "broken.txt"), "MAP 0\nblock 0 0 0 1 1 1\n");
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, MapSaveLoad.mapFolder, "badline.txt"), "MAP 1\nblock 0 0 zero 1 1 1\n");
        // The codes checked are -3 for a file that is not there and -2 for both bad files, while
        // the title map returns 25.
        Assert.Equal(-3, MapSaveLoad.LoadMap("nosuch", false));
        Assert.Equal(-2, MapSaveLoad.LoadMap("broken", false));
        Assert.Equal("Map file corrupted or incompatible!", MainMenu.error);
        Assert.Equal(-2, MapSaveLoad.LoadMap("badline", false));
        Assert.Equal(25, MapSaveLoad.LoadMap(Scenes.titleMap, false));
        // Loading the title map rebuilds its seven blocks and sets its own death height of -52.
        Assert.Equal(7, Block.list.Count);
        Assert.Equal(-52, MapEditor.yDeath);
    }

    [Fact]
    public void WhenTheClockRunsOutGunsStopAndTheScoreboardShows()
    {
        World.Match(minutes: 1);
        Soldier p = World.Player(new Vector3(0, 4, 0));
        // With 0.05 seconds left, five frames use the time up, so timeUp is set and the clock text
        // reads 0:00.
        Clock.playtime = 0.05f;
        World.Frames(5);
        Assert.True(Clock.timeUp);
        Assert.Equal("0:00", Globals.me.clock.GetComponent<UnityEngine.UI.Text>().text);
        // Fire(true) reports whether a shot went off, and once time is up it must report false.
        Assert.False(p.gunholder.gun.Fire(true));
        Assert.True(PlayerUI.me.boardFFA.activeSelf);
        // A new match must clear the static timeUp flag.
        World.Match(minutes: 1);
        Assert.False(Clock.timeUp);
    }

    [Fact]
    public void EscapeClosesADialogFirstThenPausesAndStopsTime()
    {
        World.Match();
        GameObject dialog = Globals.me.dialogs[1];
        // The dialog is opened and given one frame before Escape, so the first Escape closes it
        // instead of pausing.
        dialog.GetComponent<DialogBox>().OpenMe();
        World.Frames(1);
        Press(KeyCode.Escape);
        Assert.False(dialog.activeSelf);
        Assert.False(Globals.paused);
        Press(KeyCode.Escape);
        Assert.True(Globals.paused);
        // A timeScale of 0 freezes game time while paused, and the third press must set it back to
        // 1.
        Assert.Equal(0, Time.timeScale);
        Assert.True(Globals.me.pausemenu.activeSelf);
        Press(KeyCode.Escape);
        Assert.False(Globals.paused);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void LosingFocusPausesPlayAfterTheFirstSecond()
    {
        World.Match();
        // No frame is stepped after the focus loss, so the pause must happen within the Focus call
        // itself.
        EngineHost.Focus(false);
        Assert.True(Globals.paused);
    }
}

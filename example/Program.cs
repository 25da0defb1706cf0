/*
 * Runs a whole match without a user at the keyboard. Main parses the options, Start registers the
 * layers and scenes and loads "loading", and the engine is then stepped in fixed 0.02 s frames:
 * first until the title appears, then for a second. Play fills the title menu and clicks Play, and
 * after the game scene has run until Clock.timeUp the scoreboard is printed. Main returns 0 on
 * success, 1 if the game scene did not start, and 2 on bad options.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: does the engine's part (project settings, scenes, the frame loop), then plays a match
/// from the options a user would type into the menu and prints the scoreboard.
/// </summary>
public static class Program
{
    /// <summary>
    /// At 0.02 s per frame, one simulated second is 50 frames.
    /// </summary>
    public const float frameTime = 0.02f;

    /// <summary>
    /// Defaults: the title map, mode 0 (ffa), 4 bots, difficulty 2, one minute, the 3D menu and one
    /// player.
    /// </summary>
    public class Choices
    {
        public string map = Scenes.titleMap;
        public int mode;
        public int bots = 4;
        public int difficulty = 2;
        public int minutes = 1;
        public bool is2d;
        public int players = 1;
    }

    public static int Main(string[] args)
    {
        Choices c;
        // int.Parse throws FormatException on a bad number, a flag with no value after it throws
        // IndexOutOfRangeException from args[++i], and an unknown flag throws ArgumentException.
        // All three print the message and usage and exit with 2.
        try { c = Parse(args); }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            Console.Error.WriteLine(e.Message);
            Console.Error.WriteLine("usage: [--map NAME] [--mode ffa|teams] [--bots N] [--difficulty 0-4] [--minutes N] [--2d] [--players 1-4]");
            return 2;
        }
        Start(Path.Combine(Path.GetTempPath(), "shooter-example"));
        // Gives the loading scene up to 1000 frames, 20 simulated seconds, to switch to "title".
        RunUntil(() => EngineHost.activeScene == "title", 1000);
        Run(1f);
        Console.WriteLine("Title scene: " + Block.list.Count + " blocks, " + SpawnPoint.list.Count + " spawn points, " + Pickup.list.Count + " pickups, " + Soldier.list.Count + " soldiers");
        Play(c);
        // Pressing Play gets at most 10 frames to leave the title, then one more second passes
        // before the check below.
        RunUntil(() => EngineHost.activeScene != "title", 10);
        Run(1f);
        // Any text in MainMenu.error, or a scene other than "game", is printed and makes Main
        // return 1.
        if (!MainMenu.error.Equals(string.Empty) || EngineHost.activeScene != "game")
        {
            Console.WriteLine(MainMenu.error);
            return 1;
        }
        // A match of N minutes runs for up to N×60+1 seconds. For example, 2 minutes gives 121 s,
        // which is 6050 frames. Zero or negative minutes caps the run at 60 s, or 3000 frames.
        float seconds = c.minutes > 0 ? c.minutes * 60 + 1 : 60;
        RunUntil(() => Clock.timeUp, (int)(seconds / frameTime));
        PrintScores();
        return 0;
    }

    static Choices Parse(string[] args)
    {
        Choices c = new Choices();
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--map": c.map = args[++i]; break;
                // Only "teams" (1) and "ffa" (0) are accepted. Anything else throws, by way of the
                // throw expression inside the conditional.
                case "--mode": c.mode = args[++i] == "teams" ? 1 : args[i] == "ffa" ? 0 : throw new FormatException("mode is ffa or teams"); break;
                case "--bots": c.bots = int.Parse(args[++i]); break;
                case "--difficulty": c.difficulty = int.Parse(args[++i]); break;
                case "--minutes": c.minutes = int.Parse(args[++i]); break;
                case "--2d": c.is2d = true; break;
                case "--players": c.players = int.Parse(args[++i]); if (c.players < 1 || c.players > 4) throw new FormatException("players is 1-4"); break;
                default: throw new ArgumentException("unknown option " + args[i]);
            }
        }
        return c;
    }

    /// <summary>Project settings, the scenes, and the loading scene.</summary>
    public static void Start(string dataPath)
    {
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        LayerMask.names[Globals.blockLayer] = "Block";
        LayerMask.names[Globals.hitmaskLayer] = "Hitmask";
        LayerMask.names[Globals.mapObjectLayer] = "MapObject";
        LayerMask.names[Globals.blockFaceLayer] = "BlockFace";
        Scenes.Register();
        EngineHost.LoadNow("loading");
    }

    public static void Run(float seconds)
    {
        // The second count is rounded up to whole frames. For example, 1 s gives 50 frames and
        // 0.03 s gives 2.
        EngineHost.Run(Mathf.CeilToInt(seconds / frameTime), frameTime);
    }

    public static bool RunUntil(Func<bool> done, int maxFrames)
    {
        // done is checked before each frame, so an already-true condition runs no frames. The
        // final check reports whether the condition was met, even if only on the last allowed
        // frame.
        for (int i = 0; i < maxFrames && !done(); i++) EngineHost.Frame(frameTime);
        return done();
    }

    /// <summary>Types the choices into the title menu and presses Play.</summary>
    public static void Play(Choices c)
    {
        // The frame must run before the fields are typed below. Otherwise the 2D menu's restore on
        // its first frame would overwrite them.
        if (c.is2d)
        {
            // the user opens the 2D menu, which restores its last choices on its first frame
            Scenes.menu3d.SetActive(false);
            Scenes.menu2d.SetActive(true);
            EngineHost.Frame(frameTime);
        }
        // MainMenu.me is read only after that frame, once the 2D panel has been active.
        MainMenu menu = MainMenu.me;
        menu.ChoseMap(c.map);
        menu.ChoseMode(c.mode);
        if (c.is2d)
        {
            menu.timeInput2d.text = c.minutes.ToString();
            menu.botInput2d.text = c.bots.ToString();
            menu.botDiff2d.value = c.difficulty;
            menu.ChosePlayers(c.players);
        }
        else
        {
            menu.timeInput.text = c.minutes.ToString();
            menu.botInput.text = c.bots.ToString();
            menu.botDiff.value = c.difficulty;
        }
        // Finds the button by its child name "Play", which Scenes.Menu wired to MainMenu.Play.
        menu.transform.Find("Play").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    public static void PrintScores()
    {
        Console.WriteLine("Scoreboard:");
        // Soldiers are listed from highest score down, with negative health shown as 0.
        foreach (Soldier s in Soldier.list.OrderByDescending(s => s.score))
            Console.WriteLine(string.Format("  {0,-12} team {1}  score {2,3}  health {3:0.00}", s.username, s.team, s.score, Mathf.Max(0, s.health)));
        // Mode 1 is "teams" in Parse, so team totals are printed only for team matches.
        if (Globals.curGameMode == 1) Console.WriteLine("Team scores: blue " + Globals.teamScore[0] + ", red " + Globals.teamScore[1]);
    }
}

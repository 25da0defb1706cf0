using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the program as the start does: the example's scenes, then the title and, from the menu, a
/// match. The engine is one per process, so the tests run one at a time.
/// </summary>
public static class World
{
    static bool started;
    public static readonly string dataPath = Path.Combine(Path.GetTempPath(), "shooter-tests-" + Environment.ProcessId);

    public static void Title()
    {
        Input.Clear();
        Time.timeScale = 1;
        EngineHost.errors.Clear();
        if (!started)
        {
            started = true;
            Program.Start(dataPath);
        }
        else
        {
            EngineHost.LoadNow("loading");
        }
        Assert.True(Program.RunUntil(() => EngineHost.activeScene == "title", 100));
        Program.Run(0.1f);
    }

    public static void Match(int mode = 0, int bots = 0, int minutes = 0, string map = Scenes.titleMap)
    {
        Title();
        Program.Play(new Program.Choices { map = map, mode = mode, bots = bots, minutes = minutes });
        Assert.True(Program.RunUntil(() => EngineHost.activeScene == "game", 10));
        Program.Run(0.2f);
    }

    /// <summary>A match with only the player, standing at a known place on the floor.</summary>
    public static Soldier Player(Vector3 at)
    {
        Soldier p = Soldier.mainPlayer;
        Program.RunUntil(() => !p.deadState, 100);
        p.transform.position = at;
        p.transform.rotation = Quaternion.identity;
        p.death.invincible = 0;
        return p;
    }

    /// <summary>A bot of the match, its own AI switched off, standing at a known place.</summary>
    public static Soldier Bot(Vector3 at, int index = 0)
    {
        Program.RunUntil(() => Soldier.list.Count(s => !s.isPlayer && !s.deadState) > index, 200);
        Soldier b = Soldier.list.Where(s => !s.isPlayer).ElementAt(index);
        b.GetComponent<AIController>().enabled = false;
        b.GetComponent<AIAimer>().enabled = false;
        b.con.ResetInput();
        Program.Run(0.3f);		// the crouch and jump blends settle
        b.transform.position = at;
        b.transform.rotation = Quaternion.identity;
        b.transform.Find("body/shoulders").localRotation = Quaternion.identity;
        b.death.invincible = 0;
        return b;
    }

    public static void Frames(int n) { EngineHost.Run(n, Program.frameTime); }
}

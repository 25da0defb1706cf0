/*
 * Checks start-up: the title scene loads its map, spawn points and soldiers without errors, and
 * Program.Main refuses player counts outside 1 to 4 with exit code 2 and a usage message on
 * standard error.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void LoadingGoesToTheTitleWithItsMapAndSoldiers()
    {
        World.Title();
        Program.Run(0.5f);
        Assert.Equal("title", EngineHost.activeScene);
        Assert.Equal(-1, Globals.mode);
        Assert.Equal(7, Block.list.Count);
        Assert.Equal(10, SpawnPoint.list.Count);
        Assert.Equal(5, Soldier.list.Count);
        Assert.False(MapEditor.me.mainCanvas.activeSelf);
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void TheStartRefusesAPlayerCountOutsideOneToFour()
    {
        // Standard error is captured and put back in the finally block, so later output is not
        // lost even if an assert fails.
        TextWriter err = Console.Error;
        StringWriter said = new StringWriter();
        Console.SetError(said);
        try
        {
            Assert.Equal(2, Program.Main(new[] { "--2d", "--players", "5" }));
            Assert.Equal(2, Program.Main(new[] { "--players", "0" }));
        }
        finally { Console.SetError(err); }
        Assert.Contains("players is 1-4", said.ToString());
        Assert.Contains("usage:", said.ToString());
    }
}

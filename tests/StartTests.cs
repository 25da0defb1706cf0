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
}

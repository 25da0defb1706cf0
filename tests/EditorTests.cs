/*
 * Drives the map editor through the title menu, keyboard input and the edit history. Press holds a
 * key, optionally with left Control, for one frame and releases it for the next. Editor picks the
 * title map, invokes the Edit button and waits for the game scene. AddBlock and HasBox place and
 * look up blocks by their corner points. The tests cover tool keys, Cleanup with undo and redo,
 * history trimming, grid lines drawn through GL, a missing map, the cleanup limit and TestCube.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EditorTests
{
    /// <summary>
    /// The key and Control are released with one more frame run, so two Press calls in a row give
    /// two separate presses.
    /// </summary>
    static void Press(KeyCode key, bool ctrl = false)
    {
        Input.SetKey(KeyCode.LeftControl, ctrl);
        Input.SetKey(key, true);
        World.Frames(1);
        Input.SetKey(key, false);
        Input.SetKey(KeyCode.LeftControl, false);
        World.Frames(1);
    }

    static void Editor()
    {
        World.Title();
        MainMenu.me.ChoseMap(Scenes.titleMap);
        MainMenu.me.transform.Find("Edit").GetComponent<Button>().onClick.Invoke();
        // Waits up to the limit for the game scene, then runs three more frames before the tests
        // use MapEditor.me or EditMode.me.
        Assert.True(Program.RunUntil(() => EngineHost.activeScene == "game", 10));
        World.Frames(3);
    }

    static Block AddBlock(Vector3 min, Vector3 max)
    {
        // The block is placed at the centre and scaled to the size, so it spans min to max:
        // (100,0,0) to (110,10,10) gives centre (105,5,5) and scale (10,10,10).
        GameObject go = Object.Instantiate(MapEditor.me.blockPrefab, (min + max) * 0.5f, Quaternion.identity);
        go.transform.localScale = max - min;
        Block b = go.GetComponent<Block>();
        b.Init(false);
        return b;
    }

    static bool HasBox(Vector3 min, Vector3 max)
    {
        // The corners are taken back as position minus and plus half the scale and compared with
        // Vector3's tolerant ==; the b && guard skips list entries that test false.
        return Block.list.Any(b => b && b.transform.position - b.transform.localScale * 0.5f == min && b.transform.position + b.transform.localScale * 0.5f == max);
    }

    [Fact]
    public void TheMenusEditButtonOpensTheChosenMapInTheEditor()
    {
        Editor();
        // The title map opens in mode 0 with editing on, its seven blocks loaded and its one
        // soldier dead.
        Assert.Equal(0, Globals.mode);
        Assert.True(MapEditor.editing);
        Assert.Equal(7, Block.list.Count);
        Assert.Single(Soldier.list);
        Assert.True(Soldier.mainPlayer.deadState);
        World.Title();
        // Starting a normal game with no bots afterwards must turn editing off.
        Program.Play(new Program.Choices { bots = 0 });
        Program.RunUntil(() => EngineHost.activeScene == "game", 10);
        Assert.False(MapEditor.editing);
    }

    [Fact]
    public void NumberKeysChooseTheToolAndBracketsStepThroughTheObjects()
    {
        Editor();
        EditMode em = EditMode.me;
        // A number key picks the tool one below its digit, Alpha2 giving mode 1 and Alpha1 mode 0;
        // the chosen-object panel is hidden outside the objects tool.
        Press(KeyCode.Alpha2);
        Assert.Equal(1, EditMode.mode);
        Assert.False(em.chosen.activeSelf);
        Press(KeyCode.RightBracket);
        Assert.Equal(3, EditMode.mode);		// from another tool, a bracket only opens the objects
        Assert.True(em.chosen.activeSelf);
        // Inside the objects tool the right bracket steps to the first object; the left bracket
        // from there wraps round to the last, whose name the panel's first child label shows.
        Press(KeyCode.RightBracket);
        Assert.Equal(em.availableObjects[0], em.objectPrefab);
        Press(KeyCode.LeftBracket);
        Assert.Equal(em.availableObjects.Last(), em.objectPrefab);
        Assert.Equal(em.availableObjects.Last().name, em.chosen.transform.GetChild(0).GetComponent<Text>().text);
        Press(KeyCode.Alpha1);
        Assert.Equal(0, EditMode.mode);
    }

    [Fact]
    public void CleanupMergesAndRemovesBlocksAndUndoAndRedoGoBackAndForth()
    {
        Editor();
        // Blocks a (x 100 to 110) and b (x 110 to 120) share the face at x 110, so Cleanup can
        // join them into one box from a0 to b1.
        Vector3 a0 = new Vector3(100, 0, 0), a1 = new Vector3(110, 10, 10), b0 = new Vector3(110, 0, 0), b1 = new Vector3(120, 10, 10);
        AddBlock(a0, a1);
        AddBlock(b0, b1);
        AddBlock(new Vector3(101, 1, 1), new Vector3(102, 2, 2));		// inside the first
        Block flat = AddBlock(new Vector3(130, 0, 0), new Vector3(131, 1, 1));
        flat.resize(new Vector3(1, 0, 1));		// no height
        int count = Block.list.Count;
        MapEditor.me.Cleanup();
        World.Frames(1);
        // Three fewer blocks: the pair becomes one, the block inside a is removed, and so is the
        // flat one.
        Assert.Equal(count - 3, Block.list.Count);
        Assert.True(HasBox(a0, b1));
        // Ctrl+Z restores the count and the two separate boxes, and Ctrl+Y brings back the merged
        // box; each names the Cleanup step on the message line.
        Press(KeyCode.Z, true);
        Assert.Equal(count, Block.list.Count);
        Assert.True(HasBox(a0, a1) && HasBox(b0, b1) && !HasBox(a0, b1));
        Assert.StartsWith("Undone: Cleanup", MapEditor.me.message.text);
        Press(KeyCode.Y, true);
        Assert.Equal(count - 3, Block.list.Count);
        Assert.True(HasBox(a0, b1));
        Assert.StartsWith("Redone: Cleanup", MapEditor.me.message.text);
    }

    [Fact]
    public void WithNothingToUndoOrRedoTheEditorSaysSo()
    {
        Editor();
        AddBlock(new Vector3(100, 0, 0), new Vector3(110, 10, 10));
        AddBlock(new Vector3(110, 0, 0), new Vector3(120, 10, 10));
        MapEditor.me.Cleanup();
        SceneManager.LoadScene("game");		// the scene reloads: its history starts empty
        World.Frames(3);
        // With the history emptied by the reload, Undo and Redo only set a message.
        MapEditor.me.Undo();
        Assert.Equal("Nothing to undo", MapEditor.me.message.text);
        MapEditor.me.Redo();
        Assert.Equal("Nothing to redo", MapEditor.me.message.text);
    }

    [Fact]
    public void ANewStepDropsTheStepsThatCouldBeRedone()
    {
        Editor();
        AddBlock(new Vector3(100, 0, 0), new Vector3(110, 10, 10));
        AddBlock(new Vector3(110, 0, 0), new Vector3(120, 10, 10));
        MapEditor.me.Cleanup();
        World.Frames(1);
        MapEditor.me.Undo();
        World.Frames(1);
        // After the undo, the Cleanup step stays in stepList for redo; ending a new step replaces
        // it, so the list holds just Add and Redo returns 0.
        Assert.Single(EditHistory.stepList);
        EditHistory.StartStep("Add");
        EditHistory.StepAddAction(EditHistory.EditAction.ActionType.AddCube, Vector3.zero, Vector3.one);
        EditHistory.EndStep();
        Assert.Single(EditHistory.stepList);
        Assert.Equal("Add", EditHistory.stepList[0].name);
        Assert.Equal(0, EditHistory.Redo());
    }

    [Fact]
    public void TheGridDrawsInItsTwoColoursForTheEditorsCameraOnlyWhileEditing()
    {
        World.Title();
        // Vertices are cleared and one title frame must draw none, since the grid is drawn only
        // while editing.
        GL.vertices.Clear();
        World.Frames(1);
        Assert.Empty(GL.vertices);
        Editor();
        // Two entries per line: 13 + 13 major lines and 38 + 38 minor ones give (26 + 76) * 2 =
        // 204 colours.
        Assert.Equal((13 + 13 + 38 + 38) * 2, GL.colors.Count);
        Color major = GL.colors[0], minor = GL.colors[GL.colors.Count - 1];		// the major lines come first
        Assert.True(major.a > 0 && minor.a > 0 && major != minor);
        Assert.Equal((13 + 13) * 2, GL.colors.Count(c => c == major));
        Assert.Equal((38 + 38) * 2, GL.colors.Count(c => c == minor));
    }

    [Fact]
    public void EditOnAMissingMapGoesBackToATitleWhoseSoldiersRespawn()
    {
        World.Title();
        MainMenu.me.ChoseMap("no-such-map");
        // Edit on an unknown map loads the game scene, which then goes back to the title with the
        // error set and editing off; the title's soldiers must all be alive again within the
        // limit.
        MainMenu.me.transform.Find("Edit").GetComponent<Button>().onClick.Invoke();
        Assert.True(Program.RunUntil(() => EngineHost.activeScene == "game", 10));
        Assert.True(Program.RunUntil(() => EngineHost.activeScene == "title", 10));
        Assert.Equal("Map file not found!", MainMenu.error);
        Assert.False(MapEditor.editing);
        Assert.True(Program.RunUntil(() => Soldier.list.Count > 0 && Soldier.list.All(s => !s.deadState), 300));
    }

    [Fact]
    public void ACleanupPastItsLimitLeavesItsAbortOnTheMessageLine()
    {
        Editor();
        for (int i = 0; i < 202; i++)
            AddBlock(new Vector3(200, 0, i), new Vector3(201, 1, i + 1));
        MapEditor.me.Cleanup();
        Assert.Contains("aborted", MapEditor.me.message.text);
    }

    [Fact]
    public void ATestCubeDropsOneTriangleAndMovesAlong()
    {
        Editor();
        GameObject go = new GameObject("test", typeof(MeshFilter));
        go.GetComponent<MeshFilter>().sharedMesh = Build.quad;
        TestCube tc = go.AddComponent<TestCube>();
        // With a quad mesh and tri set to 1, one frame leaves only the indices 0, 1, 2, moves the
        // object to (2, 0, 0) and renames it cube1.
        tc.tri = 1;
        World.Frames(1);
        Assert.Equal(new[] { 0, 1, 2 }, go.GetComponent<MeshFilter>().mesh.triangles);
        Assert.Equal(new Vector3(2, 0, 0), go.transform.position);
        Assert.Equal("cube1", go.name);
    }
}

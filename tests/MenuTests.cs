/*
 * Checks the menu scenes and a few small helpers against files written into the test's level
 * folder. It covers which levels the select screens list and how their buttons start play, the
 * colour-space warning, the title and spinner motion, path nodes, and removal of the temporary
 * level. Each test starts from the state HostTest resets, writes its files first, then loads a
 * scene and steps frames through Run, so the scene reads those files when it starts.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : HostTest
{
    static LevelButton[] Buttons()
    {
        // Buttons come back in hierarchy order under Content, which is the order the names and ids
        // below are checked in.
        return Find("Content").GetComponentsInChildren<LevelButton>();
    }

    static string[] Names() { return Buttons().Select(b => b.text.text).ToArray(); }

    string PlayLevel(string name)
    {
        // A minimal playable level: two wood floor tiles and a Player at 0.25, 0.25, the centre of
        // tile 0,0 when tiles are half a unit.
        return WriteLevel(name, new[] { Tile(0, 0, "wood"), Tile(1, 0, "wood") }, Group("Entities", ("Player", 0.25f, 0.25f, 0)));
    }

    /// <summary>A PNG header of the given size: all that Texture2D.LoadImage reads.</summary>
    void Png(string name, int w, int h)
    {
        // Only the first 24 bytes are written: the fixed header block, then width and height as
        // 4-byte integers.
        byte[] b = new byte[24];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(b, 0);
        // BitConverter gives the host's byte order; reversing it puts the most significant byte
        // first on a little-endian host, as the header stores it.
        BitConverter.GetBytes(w).Reverse().ToArray().CopyTo(b, 16);
        BitConverter.GetBytes(h).Reverse().ToArray().CopyTo(b, 20);
        File.WriteAllBytes(dir + name + ".png", b);
    }

    [Fact]
    public void LevelSelectNumbersLevelsWithGapsThumbnailsAndNewSlot()
    {
        // With an empty folder the save screen still offers one New Level slot, while the main
        // menu offers nothing to play.
        Load("EditorLevelSave");
        Assert.Equal(new[] { "New Level" }, Names());
        Load("MainMenu");
        Assert.Empty(Buttons());

        // Only files named levelN with the level extension count: notes.pcht and level2.txt are
        // ignored, so the list runs to level 3 and the missing number 2 becomes an empty New Level
        // slot.
        foreach (string f in new[] { "level1.pcht", "level3.pcht", "notes.pcht", "level2.txt" }) File.WriteAllText(dir + f, "");
        Png("level3", 40, 30);
        Load("MainMenu");
        Assert.Equal(new[] { "Level 1", "New Level", "Level 3" }, Names());
        LevelButton[] b = Buttons();
        // An empty slot has an empty FileName, which is how it differs from a real level.
        Assert.Equal(new[] { "level1", "", "level3" }, b.Select(x => x.FileName));
        Texture thumb = b[2].GetComponent<RawImage>().texture;
        Assert.Equal((40, 30), (thumb.width, thumb.height));
        // Level 1 has no PNG next to it, so its button gets no thumbnail texture.
        Assert.Null(b[0].GetComponent<RawImage>().texture);
        Load("EditorLevelSave");
        // The save screen adds one more New Level after the highest number, with id 4, and the
        // content height is asserted as 900 for these four buttons.
        Assert.Equal(new[] { "Level 1", "New Level", "Level 3", "New Level" }, Names());
        Assert.Equal(4, Buttons()[3].id);
        Assert.Equal(900, Find("Content").GetComponent<RectTransform>().sizeDelta.y);
    }

    [Fact]
    public void MainMenuPlaysLevelFromButtonEmptySlotDoesNothingBackReturns()
    {
        PlayLevel("level2");
        Load("MainMenu");
        // With only level2 written, the first button is the empty slot for number 1, so clicking
        // it leaves the menu; #2 picks the second button, which is level2.
        Run("click LevelButton(Clone) Play", "frames 2");
        Assert.Equal("MainMenu", Scene);
        Run("click LevelButton(Clone)#2 Play", "frames 2");
        Assert.Equal("LevelPlay", Scene);
        Assert.Equal("level2", LevelIO.fileName);
        Assert.NotNull(Find("Player"));
        Assert.NotEmpty(Find("Floor 0").GetComponentsInChildren<TileInit>());
        // The Back button in the play scene returns to the main menu.
        Run("click Back Load", "frames 1");
        Assert.Equal("MainMenu", Scene);
    }

    [Theory]
    [InlineData(ColorSpace.Gamma, true)]
    [InlineData(ColorSpace.Linear, false)]
    public void WarningShownOnlyWithoutLinearColorSpace(ColorSpace space, bool shown)
    {
        // Set before loading, since the warning is decided when the scene starts.
        QualitySettings.activeColorSpace = space;
        Load("MainMenu");
        Assert.Equal(shown, Find("Warning").GetComponent<Text>().enabled);
    }

    [Fact]
    public void TitleSwaysSpinnerTurnsShadowsWiden()
    {
        // Scenes.Load without a frame, so the position set next is the one in place when the
        // title's first frame runs.
        Scenes.Load("MainMenu");
        Transform title = Find("Title").transform, spin = Find("Spinner").transform;
        title.position = new Vector3(2, 3, 0);
        Run("frames 3");
        float z = spin.eulerAngles.z;
        // The title sways only along x, by up to 8 units around its starting x as a sine of the
        // time, while y stays at 3.
        Assert.Equal(2 + Mathf.Sin(Time.time) * 8, title.position.x, 3);
        Assert.Equal(3, title.position.y, 3);
        Run("frames 25");
        // Wrapped into 0..360 so the turn is measured even if the angle passed zero; 25 frames
        // give 45 degrees.
        Assert.Equal(45, (spin.eulerAngles.z - z + 360) % 360, 1);
        Assert.Equal(2 + Mathf.Sin(Time.time) * 8, title.position.x, 3);

        LevelIO.fileName = PlayLevel("level1");
        Load("LevelPlay");
        // For the two half-unit tiles at 0,0 and 1,0 the shadow renderer's extents are asserted as
        // x -1..1 and y -1.5..1.
        Assert.Equal(Rect.MinMaxRect(-1, -1.5f, 1, 1), Camera.main.GetComponent<SFRenderer>().extents);
    }

    [Fact]
    public void AIPathIndexesNodesArrivesWithinTenthTurnNodeTyped()
    {
        Load("MainMenu");
        PathNode a = new GameObject("A").AddComponent<PathNode>();
        PathTurnNode t = new GameObject("T").AddComponent<PathTurnNode>();
        AIPath p = new GameObject("Path").AddComponent<AIPath>();
        p.path = new PathNode[] { a, t };
        // One frame lets the new components start, which is when each node's type is checked.
        Engine.Frame();
        Assert.Equal("Turn", t.type);
        Assert.Equal("", a.type);
        Assert.Equal(2, p.Length);
        Assert.False(p.Empty());
        Assert.Same(t, p[1]);
        // The indexer writes through to the path array itself.
        p[0] = t;
        Assert.Same(t, p.path[0]);
        Assert.Throws<IndexOutOfRangeException>(() => p[2]);
        GameObject o = new GameObject("O");
        o.transform.position = new Vector3(0.09f, 0, 0);
        // Arrival is within a tenth of a unit: 0.09 away counts, 0.11 away does not.
        Assert.True(t.Arrived(o));
        o.transform.position = new Vector3(0, -0.11f, 0);
        Assert.False(t.Arrived(o));
        // A path of one node is not empty; only a zero-length path is.
        p.path = new[] { a };
        Assert.False(p.Empty());
        p.path = new PathNode[0];
        Assert.True(p.Empty());
        Assert.Equal(0, p.Length);
    }

    [Fact]
    public void DeleteTmpClearsNameOnlyWhenTempLevelFileExisted()
    {
        string lvl = dir + "tmp.pcht", png = dir + "tmp.png";
        LevelIO.tmpFileName = "tmp";
        File.WriteAllText(lvl, "");
        File.WriteAllText(png, "");
        // When the level file exists, both files go and the temporary name is cleared.
        LevelIO.DeleteTmp();
        Assert.False(File.Exists(lvl) || File.Exists(png));
        Assert.Equal("", LevelIO.tmpFileName);

        LevelIO.tmpFileName = "tmp";
        File.WriteAllText(png, "");
        // With only the PNG present, the PNG is still deleted but the name stays, and a call with
        // nothing to delete also keeps it.
        LevelIO.DeleteTmp();
        Assert.False(File.Exists(png));
        Assert.Equal("tmp", LevelIO.tmpFileName);
        LevelIO.DeleteTmp();
        Assert.Equal("tmp", LevelIO.tmpFileName);
    }

    [Theory]
    [InlineData("tmp", "Editor")]
    [InlineData("", "MainMenu")]
    public void BackGoesToEditorOnlyWithTempLevel(string tmp, string scene)
    {
        // The level file is written only when a temporary name is used, so Back has a level to
        // return to in the editor.
        if (tmp != "") PlayLevel(tmp);
        Load("EditorLevelLoad");
        LevelIO.tmpFileName = tmp;
        Run("click Back Load", "frames 1");
        Assert.Equal(scene, Scene);
    }
}

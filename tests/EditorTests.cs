/*
 * Drives the level editor scenes through the host: each test opens a scene with Load, feeds
 * clicks, mouse positions, keys and frame steps through MouseAt, Click and Run, and then checks
 * tiles, objects, active panels and files. The LevelEditor on the main camera gives the tile grid,
 * floors and object groups, and ActionQueue's recorded actions are read through reflection. Static
 * LevelIO names and the camera position carry over between Load calls, and several tests check
 * that they do. Tile coordinates are in half-unit tiles, so world position = (tile + 0.5) / 2 at a
 * tile's centre.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class EditorTests : HostTest
{
    /// <summary>
    /// Looked up again on every use, so after a scene reload it gives the new scene's editor and
    /// not the destroyed one.
    /// </summary>
    static LevelEditor Lvl => Camera.main.GetComponent<LevelEditor>();
    /// <summary>
    /// T reads the current floor through TileAt without a null check on the tile, while Tex indexes
    /// one floor's tile array and gives null for an empty cell.
    /// </summary>
    static string T(int x, int y) => Lvl.TileAt(new Vector2i(x, y)).ShownTexture()?.name;
    static string Tex(int f, int x, int y) => Lvl.floors[f].tiles[x, y]?.ShownTexture()?.name;

    /// <summary>Tiles x0..x1 of row y by their texture's first letter, '.' for none.</summary>
    static string Row(int y, int x0, int x1) => string.Concat(Enumerable.Range(x0, x1 - x0 + 1).Select(x => T(x, y)?[0] ?? '.'));

    /// <summary>
    /// The private static list that the editor fills once per finished edit, so a test can count
    /// how many actions one drag recorded.
    /// </summary>
    static IList Actions => (IList)typeof(ActionQueue).GetField("actions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    /// <summary>
    /// Keeps the given order, so an assertion checks both which objects are active and that no
    /// other listed one is.
    /// </summary>
    static string Active(params string[] names) => string.Join(" ", names.Where(n => Find(n).activeSelf));

    /// <summary>
    /// Compares x and y only, within 0.001; the failure message shows the actual position.
    /// </summary>
    static void Near(GameObject o, float x, float y) => Assert.True(((Vector2)o.transform.position - new Vector2(x, y)).magnitude < 1e-3f, o.transform.position.ToString());

    /// <summary>Presses on the first tile, moves over the next ones a frame each, and lets go on the last.</summary>
    static void DragT(params int[] t)
    {
        // Pairs are tile x, y; tile (4, 3) puts the mouse at (2.25, 1.75). The button goes down
        // only before the first pair's frame, and the release gets one more frame of its own.
        for (int i = 0; i < t.Length; i += 2)
        {
            MouseAt((t[i] + .5f) / 2, (t[i + 1] + .5f) / 2);
            if (i == 0) Run("press 0");
            Run("frames 1");
        }
        Run("release 0", "frames 1");
    }

    /// <summary>Records, each frame after the tools' Update (as the frame is drawn), what a tile shows.</summary>
    class Spy : MonoBehaviour
    {
        public Func<string> look;
        public List<string> seen = new List<string>();
        /// <summary>
        /// Runs after the tools in the same frame, so each entry is what the tile shows after that
        /// frame's preview.
        /// </summary>
        void Update() { seen.Add(look()); }
    }

    [Fact]
    public void EditorOpensBlankNamedOrPendingTempLevel()
    {
        Load("Editor");
        Assert.Equal(1, Lvl.FloorCount);
        Assert.Null(T(2, 3));
        // A saved level named by LevelIO.fileName is opened in place of a blank grid.
        LevelIO.fileName = WriteLevel("lv", new[] { Tile(2, 3, "stone") });
        Load("Editor");
        Assert.Equal("stone", T(2, 3));
        // The pending temp level wins over fileName: brick appears, the stone from "lv" does not,
        // and the temp file and its name are cleared once read.
        LevelIO.tmpFileName = WriteLevel("tmp", new[] { Tile(1, 1, "brick", false) });
        Load("Editor");
        Assert.Equal("brick", T(1, 1));
        Assert.Null(T(2, 3));
        Assert.False(File.Exists(dir + "tmp.pcht"));
        Assert.Equal("", LevelIO.tmpFileName);
    }

    [Fact]
    public void TilePaletteHasAButtonPerTextureAndAWallButtonDrawsWithTheRoomTool()
    {
        Load("Editor");
        // Leaves the tile panel with the door tool chosen, so the wall button below must bring
        // RoomTool back by itself.
        Run("click Panels OnEntityButton", "click DoorButton Push", "click Panels OnTileButton");
        string Images(string box) => string.Join(",", Find(box).transform.Cast<Transform>().Select(b => b.GetComponent<RawImage>().texture.name));
        Assert.Equal("wood,stone,carpet", Images("Floors"));
        Assert.Equal("brick,concrete", Images("Walls"));
        // The fifth palette button is concrete, the second wall texture listed above; a
        // single-tile drag with it draws a wall, not a floor.
        Run("click TileButton(Clone)#5 Push");
        Assert.Equal("RoomTool", Active("RoomTool", "DoorTool"));
        DragT(1, 1, 1, 1);
        Assert.Equal("concrete", T(1, 1));
        Assert.False(Lvl.TileAt(new Vector2i(1, 1)).IsFloor);
    }

    [Fact]
    public void RoomToolPreviewsAndDrawsFloorsWallsRoomsAndErasesOneActionPerDrag()
    {
        Load("Editor");
        Spy spy = new GameObject("Spy").AddComponent<Spy>();
        spy.look = () => T(4, 3);
        DragT(1, 1, 4, 3, 3, 2);
        // Frames of the drag: press on (1,1) shows nothing at (4,3); moving to (4,3) previews wood
        // there; moving back to (3,2) shrinks the rectangle off it; the release frame leaves it
        // empty. The result is the floor rectangle x 1..3, y 1..2.
        Assert.Equal(new string[] { null, "wood", null, null }, spy.seen);
        Assert.Equal(".www.", Row(1, 0, 4));
        Assert.Equal(".www.", Row(2, 0, 4));
        Assert.Equal(".....", Row(3, 0, 4));
        Run("click WallBrush Push");
        // The wall brush draws one straight line from the pressed tile along the longer side:
        // (5,5)-(6,9) gives column x = 5, y 5..9, and (6,9) stays empty.
        DragT(5, 5, 6, 9);
        DragT(8, 12, 12, 13);
        Assert.Equal("bbbbb", string.Concat(Enumerable.Range(5, 5).Select(y => T(5, y)[0])));
        Assert.False(Lvl.TileAt(new Vector2i(5, 9)).IsFloor);
        Assert.Null(T(6, 9));
        Assert.Equal(".bbbbb.", Row(12, 7, 13));
        Assert.Equal(".......", Row(13, 7, 13));
        Run("click RoomTool ToggleRoomMode true");
        // Room mode fills the rectangle with floor and rings it with walls: x 10..14, y 1..4.
        DragT(10, 1, 14, 4);
        Assert.Equal("bbbbb", Row(1, 10, 14));
        Assert.Equal("bwwwb", Row(2, 10, 14));
        Assert.Equal("bwwwb", Row(3, 10, 14));
        Assert.Equal("bbbbb", Row(4, 10, 14));
        Run("click RoomTool ToggleRoomMode false", "click RoomTool ToggleEraseMode true", "click FloorBrush Push");
        DragT(1, 1, 2, 1);
        // Erasing (1,1)-(2,1) leaves only (3,1) of row 1.
        Assert.Equal("...w.", Row(1, 0, 4));
        // Five drags (floor, two walls, room, erase) give five actions, one each however many
        // frames a drag lasts.
        Assert.Equal(5, Actions.Count);
    }

    [Fact]
    public void ObjectToolPlacesSelectsMovesRotatesFlipsAndDeletesEntitiesCtrlSnapping()
    {
        Load("Editor");
        Run("click Panels OnEntityButton", "click PacerButton Push");
        Click(3, 3);
        Click(6, 6);
        List<GameObject> list = Lvl.Objects["Entities"];
        GameObject p = list[0];
        Near(p, 3, 3);
        Assert.Equal("Floor 1", p.transform.parent.name);
        MouseAt(3, 3);
        Run("press 0", "frames 1");
        MouseAt(4.1f, 4.2f);
        Run("frames 1");
        Near(p, 4.1f, 4.2f);
        Run("hold LeftControl", "frames 1", "release 0", "let LeftControl", "frames 1");
        // With Ctrl held on release the position snaps to quarter units: 4.1 goes to 4.0 and 4.2
        // to 4.25. Moving the selection did not place a second entity.
        Near(p, 4f, 4.25f);
        Assert.Equal(2, list.Count);
        MouseAt(5, 5.35f);
        Run("hold R", "frames 1");
        // The entity faces the mouse: from (4, 4.25) to (5, 5.35) is atan2(1.1, 1) = 47.73
        // degrees; Ctrl snaps that to 45.
        Assert.Equal(47.73, p.transform.eulerAngles.z, 1);
        Run("hold LeftControl", "frames 1");
        Assert.Equal(45, p.transform.eulerAngles.z, 3);
        Run("let R", "let LeftControl", "key F", "frames 1");
        Assert.False(p.GetComponent<SpriteRenderer>().flipX);
        Run("key Delete", "frames 1");
        Assert.Single(list);
        // A destroyed Unity object compares false, so this checks that Delete destroyed it and did
        // not only remove it from the list.
        Assert.False(p);
        TextWriter output = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        MouseAt(6, 6);
        // Deletes the entity while the button is still held and releases afterwards; the empty log
        // shows the release finds no destroyed object to report.
        Run("press 0", "frames 1", "key Delete", "frames 1", "release 0");
        Console.SetOut(output);
        Assert.Empty(list);
        Assert.Empty(log.ToString());
    }

    [Fact]
    public void DecorPaletteHasAButtonPerSpriteAndPlacesDecor()
    {
        Load("Editor");
        Run("click Panels OnDecorButton");
        // Each button is given as sprite name : brush object name, id and subtype, so lamp_0 and
        // lamp_1 share an object with ids 0 and 1.
        Assert.Equal("lamp_0:lamp0Clutter lamp_1:lamp1Clutter plant_0:plant0Clutter table_0:table0Furniture table_1:table1Furniture",
            string.Join(" ", FindAll("DecorButton(Clone)").Select(b =>
            {
                EditorObject e = b.GetComponent<ObjectBrush>().brush.GetComponent<EditorObject>();
                return b.GetComponentInChildren<Image>().sprite.name + ":" + e.gameObject.name + e.id + e.subtype;
            })));
        Run("click DecorButton(Clone)#2 Push");
        Click(2, 2);
        GameObject lamp = Lvl.Objects["Decor"].Single();
        Near(lamp, 2, 2);
        Assert.True(lamp.activeInHierarchy);
        Assert.Equal("lamp_1", lamp.GetComponent<SpriteRenderer>().sprite.name);
        // The second button placed lamp_1, and the placed decor keeps that id.
        Assert.Equal(1, lamp.GetComponent<EditorObject>().id);
    }

    [Fact]
    public void DoorToolPlacesMovesRotatesAndDeletesDoorsSnappedToTileEdges()
    {
        Load("Editor");
        Run("click Panels OnEntityButton", "click DoorButton Push");
        Click(3.1f, 3.3f);
        GameObject door = Lvl.Objects["Door"].Single();
        // A click at (3.1, 3.3) snaps across the edge to the half-unit line y = 3.5 and along it
        // to eighths: 3.1 goes to 3.125.
        Near(door, 3.125f, 3.5f);
        Run("key R", "frames 1");
        Assert.Equal(90, door.transform.eulerAngles.z, 3);
        // Turning by 90 degrees moves the door onto the vertical edge x = 3.
        Assert.Equal(3, door.transform.position.x, 3);
        MouseAt(door.transform.position.x, door.transform.position.y);
        Run("press 0", "frames 1");
        MouseAt(4.3f, 2.4f);
        Run("frames 1", "release 0", "frames 1");
        // Dragged to (4.3, 2.4), a vertical door snaps to edge x = 4.5 and to y = 2.375, the
        // nearest eighth.
        Near(door, 4.5f, 2.375f);
        Run("key Delete", "frames 1");
        Assert.Empty(Lvl.Objects["Door"]);
        Assert.False(door);
    }

    [Fact]
    public void OnlyTheChosenPanelAndToolAreActive()
    {
        string[] all = { "TilePanel", "EntityPanel", "DecorPanel", "LevelPanel", "RoomTool", "DecorTool", "EntityTool", "DoorTool" };
        Load("Editor");
        Assert.Equal("TilePanel RoomTool", Active(all));
        Run("click Panels OnDecorButton", "click DecorButton(Clone) Push");
        Assert.Equal("DecorPanel DecorTool", Active(all));
        Run("click Panels OnEntityButton", "click DoorButton Push");
        Assert.Equal("EntityPanel DoorTool", Active(all));
        Run("click PacerButton Push");
        Assert.Equal("EntityPanel EntityTool", Active(all));
        Run("click Panels OnLevelButton");
        // The level panel has no tool of its own, so the last chosen tool stays active.
        Assert.Equal("LevelPanel EntityTool", Active(all));
        Run("click Panels OnTileButton", "click FloorBrush Push");
        Assert.Equal("TilePanel RoomTool", Active(all));
    }

    [Fact]
    public void FloorChangerAddsFloorsAndWrapsBothWays()
    {
        Load("Editor");
        Run("click Panels OnLevelButton", "click FloorChanger NewFloor", "click FloorChanger NewFloor");
        Assert.Equal(3, Lvl.FloorCount);
        foreach ((string step, string shown) in new[] { ("Prev", "Floor 3"), ("Next", "Floor 1"), ("Next", "Floor 2") })
        {
            // Prev from the first of three floors wraps to Floor 3, and Next from Floor 3 wraps to
            // Floor 1.
            Run("click FloorChanger " + step);
            Assert.Equal(shown, Active("Floor 1", "Floor 2", "Floor 3"));
        }
    }

    [Fact]
    public void LightButtonSwitchesBackgroundAndEffects()
    {
        Load("Editor");
        Camera c = Camera.main;
        MonoBehaviour[] fx = { c.GetComponent<Antialiasing>(), c.GetComponent<NoiseAndGrain>(), c.GetComponent<SFRenderer>() };
        // The frame lets the level panel start before its Light toggle is pushed.
        Run("click Panels OnLevelButton", "frames 1", "click Light Push true");
        Assert.True(c.backgroundColor == Color.black);
        Assert.All(fx, f => Assert.True(f.enabled));
        Run("click Light Push false");
        Assert.True(c.backgroundColor == new Color(0f, 0.215f, 0.57f, 0f));
        Assert.All(fx, f => Assert.False(f.enabled));
    }

    [Fact]
    public void ScrollMovesTheViewKeptAcrossPlayTestAndResetOnOpeningALevel()
    {
        Load("Editor");
        Run("axis Horizontal 1", "frames 10", "axis Horizontal 0");
        // Ten frames at full axis move the camera one unit from its start at 5.
        Assert.Equal(6, Camera.main.transform.position.x, 3);
        Run("click Panels OnLevelButton", "click Play Play", "frames 2", "click Back Load", "frames 2");
        Assert.Equal("Editor", Scene);
        Assert.Equal(6, Camera.main.transform.position.x, 3);
        Run("click Panels OnLevelButton", "click Load Load", "frames 2", "click LevelButton(Clone) Load", "frames 2");
        Assert.Equal("Editor", Scene);
        // Opening a saved level puts the camera back at x = 5, unlike the play test round trip
        // above.
        Assert.Equal(5, Camera.main.transform.position.x, 3);
    }

    [Fact]
    public void SaveWritesTempLevelAndShotThenASlotKeepsThem()
    {
        Load("Editor");
        DragT(1, 1, 1, 1);
        Run("click Panels OnLevelButton", "click Save Save", "frames 2");
        Assert.Equal("EditorLevelSave", Scene);
        // Entering the save scene has already written the level and its screenshot as temp files;
        // choosing a slot copies them to that slot's name.
        Assert.Contains("wood", File.ReadAllText(dir + "tmp.pcht"));
        Assert.True(File.Exists(dir + "tmp.png"));
        Run("click LevelButton(Clone) Save");
        Assert.Equal(File.ReadAllText(dir + "tmp.pcht"), File.ReadAllText(dir + "level1.pcht"));
        Assert.True(File.Exists(dir + "level1.png"));
    }

    [Fact]
    public void LoadWritesTempLevelThenASlotOpensItsLevelOnFloorZero()
    {
        WriteLevel("level2", new[] { Tile(4, 4, "stone") }, Group("Entities", ("Pacer", 2, 3, 0)));
        Load("Editor");
        DragT(1, 1, 2, 1);
        Run("click Panels OnLevelButton", "click FloorChanger NewFloor", "click FloorChanger Next", "click Load Load");
        Assert.True(File.Exists(dir + "tmp.pcht"));
        Run("frames 2");
        Assert.Equal("EditorLevelLoad", Scene);
        // The one drag's action survives into the load scene, and is cleared only once a level is
        // opened.
        Assert.Single(Actions);
        Run("click LevelButton(Clone)#2 Load", "frames 2");
        Assert.Empty(Actions);
        Assert.Equal("Editor", Scene);
        // The second slot, level2, opens on floor index 0, whose object is named "Floor 1", and
        // its Pacer is parented there.
        Assert.Equal(0, Lvl.CurrFloor);
        Assert.Equal("stone", T(4, 4));
        Assert.Equal("Floor 1", Find("Pacer").transform.parent.name);
    }

    [Fact]
    public void PlayTestsTheCurrentFloorAndBackRestoresTheWork()
    {
        Load("Editor");
        DragT(1, 1, 2, 2);
        Run("click Panels OnLevelButton", "click FloorChanger NewFloor", "click FloorChanger Next");
        DragT(5, 5, 6, 5);
        Run("click Panels OnEntityButton", "click PlayerButton Push");
        Click(3, 3);
        Run("click Panels OnLevelButton", "click Play Play", "frames 2");
        Assert.Equal("LevelPlay", Scene);
        // Play starts on floor index 1, the floor being edited, and the player placed there stands
        // at (3, 3).
        Assert.Equal(1, LevelLoad.loadTo);
        Near(Find("Player"), 3, 3);
        Run("click Back Load", "frames 2");
        Assert.Equal("Editor", Scene);
        // Back reopens the work on the floor it left, with the tiles of both floors and the entity
        // in place.
        Assert.Equal(1, Lvl.CurrFloor);
        Assert.Equal("wood", Tex(0, 1, 1));
        Assert.Equal("wood", Tex(1, 6, 5));
        Near(Lvl.Objects["Entities"].Single(), 3, 3);
    }

    [Fact]
    public void IndexAndTileAtRejectCoordinatesAtAndPastTheEdges()
    {
        Load("Editor");
        LevelEditor l = Lvl;
        // x = 0 lies on the grid's edge and gives int.MinValue, while y = 0.5 gives row 1. Past
        // the top, y = 20 gives int.MaxValue, and (12, 19.9) gives (24, 39).
        Assert.Equal(new Vector2i(int.MinValue, 1), l.Index(new Vector3(0, .5f, 0)));
        Assert.Equal(new Vector2i(int.MinValue, int.MaxValue), l.Index(new Vector3(-1, 20, 0)));
        Assert.Equal(new Vector2i(24, 39), l.Index(new Vector3(12, 19.9f, 0)));
        // Index accepts x = 12 as column 24, yet TileAt finds no tile at x = 12 or x = 10, nor at
        // the x = 0 edge.
        Assert.Null(l.TileAt(new Vector3(12, 1, 0)));
        Assert.Null(l.TileAt(new Vector3(10, 1, 0)));
        Assert.Null(l.TileAt(new Vector3(0, 1, 0)));
        // (9.9, 9.9) is tile (19, 19), whose centre is (19 + 0.5) / 2 = 9.75.
        Near(l.TileAt(new Vector3(9.9f, 9.9f, 0)).gameObject, 9.75f, 9.75f);
    }

    [Fact]
    public void SaveAndLoadKeepEveryFloorsTilesAndObjectGroups()
    {
        Load("Editor");
        // Dragging out to (3,3) and back to (0,0) leaves only tile (0,0), so (2,2) stays empty on
        // floor 0.
        DragT(0, 0, 3, 3, 0, 0);
        Run("click Panels OnEntityButton", "click PlayerButton Push");
        Click(3, 4);
        Run("click Panels OnLevelButton", "click FloorChanger NewFloor", "click FloorChanger Next", "click Panels OnTileButton", "click WallBrush Push");
        DragT(2, 2, 2, 2);
        Run("click Panels OnEntityButton", "click DoorButton Push");
        Click(1.1f, 1.3f);
        LevelIO.fileName = "lv";
        Find("IO").GetComponent<EditorIO>().Save();
        Load("MainMenu");
        // Clears the kept scroll, so the camera position checked below comes from the reopened
        // level.
        EditorScroll.ResetCam();
        Load("Editor");
        Assert.Equal(2, Lvl.FloorCount);
        string Groups(int f) => string.Join(",", Lvl.floors[f].objects.Select(g => g.Key + ":" + string.Join("", g.Value.Select(o => o.name))));
        Assert.Equal("wood", Tex(0, 0, 0));
        Assert.Null(Tex(0, 2, 2));
        Assert.Equal("Entities:Player", Groups(0));
        Assert.Equal("brick", Tex(1, 2, 2));
        Assert.False(Lvl.floors[1].tiles[2, 2].IsFloor);
        Assert.Equal("Door:Door", Groups(1));
        // The reopened level puts the camera on the player at (3, 4).
        Near(Camera.main.gameObject, 3, 4);
    }

    [Fact]
    public void AnObjectDestroyedWhileInItsGroupIsNotSavedAndTheRestOfTheGroupReopens()
    {
        Load("Editor");
        Run("click Panels OnEntityButton");
        int x = 2;
        foreach (string e in new[] { "Player", "Pacer", "Patroller" })
        {
            Run("click " + e + "Button Push");
            Click(x++, 2);
        }
        Run("click DoorButton Push");
        // The door tool's click lands on (3, 2), where the Pacer stands, and the Delete that
        // follows removes the Pacer.
        Click(3, 2);
        Run("key Delete", "frames 1");
        LevelIO.fileName = "lv";
        Find("IO").GetComponent<EditorIO>().Save();
        // The file must hold no "nil" entry for the destroyed Pacer, and the other two entities
        // must reopen in their placing order.
        Assert.DoesNotContain("nil", File.ReadAllText(dir + "lv.pcht"));
        Load("Editor");
        Assert.Equal("Player Patroller", string.Join(" ", Lvl.Objects["Entities"].Select(o => o.name)));
    }
}

using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from the host's fresh state, with its level folder in a temporary directory,
/// and drives the scenes with the example's own commands.
/// </summary>
public abstract class HostTest : IDisposable
{
    protected readonly string dir = Directory.CreateTempSubdirectory("levels").FullName + "/";

    protected HostTest()
    {
        LevelIO.levelFilePath = dir;
        LevelIO.tmpFileName = LevelIO.fileName = string.Empty;
        LevelEditor.currFloor = LevelLoad.loadTo = 0;
        EditorScroll.ResetCam();
        ActionQueue.Clear();
        ObjectTool.seletedObject = DoorTool.seletedObject = null;
        foreach (string axis in new[] { "Horizontal", "Vertical", "Fire1" }) Input.SetAxis(axis, 0);
        for (int b = 0; b < 3; b++) Input.SetMouseButton(b, false);
        foreach (KeyCode k in Enum.GetValues<KeyCode>()) Input.SetKey(k, false);
        QualitySettings.activeColorSpace = ColorSpace.Linear;
        UnityEngine.Random.InitState(1);
    }

    public void Dispose() { Directory.Delete(dir, true); }

    /// <summary>Loads the scene and runs its first frame, so every Start has run.</summary>
    protected static void Load(string scene)
    {
        Scenes.Load(scene);
        Engine.Frame();
    }

    /// <summary>Host commands, one a line, as the example reads them.</summary>
    protected static void Run(params string[] lines)
    {
        foreach (string line in lines) Program.Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }

    protected static string Scene => SceneManager.GetActiveScene().name;

    protected static GameObject Find(string name) { return Engine.Objects.FirstOrDefault(o => o.name == name); }

    protected static GameObject[] FindAll(string name) { return Engine.Objects.Where(o => o.name == name).ToArray(); }

    /// <summary>Puts the pointer on a world point, through the main camera.</summary>
    protected static void MouseAt(float x, float y)
    {
        Camera cam = Camera.main;
        float w = cam.rect.width * Screen.width, h = cam.rect.height * Screen.height, size = cam.orthographicSize;
        Vector3 c = cam.transform.position;
        Input.mousePosition = new Vector3(cam.rect.x * Screen.width + ((x - c.x) / (size * w / h) + 1) / 2 * w, ((y - c.y) / size + 1) / 2 * h, 0);
    }

    /// <summary>Clicks the left button at a world point.</summary>
    protected static void Click(float x, float y)
    {
        MouseAt(x, y);
        Run("press 0", "frames 1", "release 0", "frames 1");
    }

    /// <summary>Presses the left button at one world point, drags to another and lets go.</summary>
    protected static void Drag(float x0, float y0, float x1, float y1)
    {
        MouseAt(x0, y0);
        Run("press 0", "frames 1");
        MouseAt(x1, y1);
        Run("frames 1", "release 0", "frames 1");
    }

    /// <summary>Writes a level file as the editor saves it: tiles (x, y, name, isFloor) and objects.</summary>
    protected string WriteLevel(string name, XML.Tile[] tiles, params XML.ObjectKeyPair[] objects)
    {
        return WriteLevel(name, new XML.Level { width = 20, height = 20, tileWidth = 0.5f, tileHeight = 0.5f,
            floors = new[] { new XML.Floor { tiles = tiles, objects = objects } } });
    }

    protected string WriteLevel(string name, XML.Level level)
    {
        using (FileStream f = new FileStream(dir + name + LevelIO.fileExt, FileMode.Create))
            new System.Xml.Serialization.XmlSerializer(typeof(XML.Level)).Serialize(f, level);
        return name;
    }

    protected static XML.Tile Tile(int x, int y, string name, bool floor = true)
    {
        return new XML.Tile { Positon = new Vector2i(x, y), name = name, floor = floor };
    }

    protected static XML.ObjectKeyPair Group(string key, params (string name, float x, float y, float rot)[] items)
    {
        return new XML.ObjectKeyPair { name = key, objects = items.Select(i => new XML.Object { name = i.name, xPos = i.x, yPos = i.y, rotation = i.rot }).ToArray() };
    }
}

// The host's part, as Unity's scenes and asset folders would hold it: the resources, registered
// once as blank placeholders, and the objects of each scene, built when SceneManager loads it.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Effects;
using UnityStandardAssets.ImageEffects;

public static class Scenes
{
    /// <summary>
    /// Layer of the wall tiles; the masks built from it are 1 &lt;&lt; 8 = 256, so enemies' mask
    /// and moveMask only see that layer.
    /// </summary>
    public const int WallLayer = 8;
    /// <summary>
    /// Guards the one-time setup in Load; every later load skips it.
    /// </summary>
    static bool ready;
    /// <summary>
    /// Objects made in Register and kept for the scene builders, which wire them into the
    /// components of each new scene.
    /// </summary>
    static GameObject player, pacer, patroller, deflector, door, tilePrefab, floorTile, wallTile;
    static GameObject tileButton, decorButton, clutter, furniture;
    static LevelButton levelButton;

    /// <summary>Registers the resources and the scene builders; then loads the scene.</summary>
    public static void Load(string scene)
    {
        // Only the first Load sizes the screen, registers resources and hooks sceneLoaded; a
        // second hook would build every scene twice.
        if (!ready)
        {
            ready = true;
            Screen.width = 1000;
            Screen.height = 700;
            // Register runs inside Engine.Build, so Awake of components added during it waits
            // until all wiring is done and is then given only to those still live and active.
            Engine.Build(Register);
            // Each loaded scene's objects are built from its name, so this handler has to be in
            // place before the first LoadScene.
            SceneManager.sceneLoaded += (s, mode) => Build(s.name);
        }
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    static void Build(string scene)
    {
        // Scene names other than Editor and LevelPlay, MainMenu among them, get the menu, which is
        // told the name.
        if (scene == "Editor") Editor();
        else if (scene == "LevelPlay") Play();
        else Menu(scene);
    }

    // Helpers for building objects as a scene's inspector would fill them.
    static GameObject Make(string name, Transform parent = null, string tag = "Untagged", int layer = 0)
    {
        GameObject go = new GameObject(name) { tag = tag, layer = layer };
        // worldPositionStays false keeps the child's local values, so a new child sits at its
        // parent's origin.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static T Add<T>(GameObject go, Action<T> init = null) where T : Component
    {
        T c = go.AddComponent<T>();
        // init runs after AddComponent returns, so where AddComponent awakes the component at
        // once, its Awake sees the fields before init fills them.
        init?.Invoke(c);
        return c;
    }

    /// <summary>Sets a private [SerializeField] field, as the inspector does.</summary>
    static void Set(object target, string field, object value)
    {
        // Only fields declared on the target's own runtime type are found with these flags; a name
        // not found there gives null and so a NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    static Texture2D Tex(string name) { return new Texture2D(64, 64) { name = name }; }

    static Sprite Blank(string name, float size = 0.5f)
    {
        // Rect and pixels-per-unit both scale by 100, so size is the side in world units: the
        // default 0.5 makes a 50 by 50 pixel rect, half a unit wide, pivoted at its centre.
        Sprite s = Sprite.Create(Tex(name), new Rect(0, 0, size * 100, size * 100), new Vector2(0.5f, 0.5f), 100);
        s.name = name;
        return s;
    }

    static GameObject Prefab(string path, GameObject go)
    {
        // Returns the object it registered, so the call can be chained into fields and other
        // calls.
        Resources.Register(path, go);
        return go;
    }

    static GameObject Visual(string name, string tag = "Untagged", int layer = 0)
    {
        GameObject go = Make(name, null, tag, layer);
        // Each visual gets a blank sprite named after the object, which the host's show listing
        // reports.
        Add<SpriteRenderer>(go, r => r.sprite = Blank(name));
        return go;
    }

    static GameObject Smoke(string name)
    {
        GameObject go = Make(name);
        Add<ParticleSystem>(go);
        Add<AudioSource>(go);
        Add<SmokeParticles>(go, s => s.extinguishSounds = new[] { new AudioClip { name = "hiss" } });
        Add<ParticleSystemMultiplier>(go, m => m.multiplier = 0.5f);
        return Prefab("Effects/" + name, go);
    }

    /// <summary>
    /// Adds a Rigidbody2D and a collider of type T; the radius is applied only when T is a circle,
    /// other shapes keep their defaults.
    /// </summary>
    static T Body<T>(GameObject go, float radius, bool trigger = false) where T : Collider2D
    {
        Add<Rigidbody2D>(go);
        T col = Add<T>(go, c => c.isTrigger = trigger);
        if (col is CircleCollider2D circle) circle.radius = radius;
        return col;
    }

    static void Register()
    {
        // Floor and wall textures are registered in a folder per kind and named by material, e.g.
        // Tiles/Floors/wood.
        foreach (string t in new[] { "wood", "stone", "carpet" }) Resources.Register("Tiles/Floors/" + t, Tex(t));
        foreach (string t in new[] { "brick", "concrete" }) Resources.Register("Tiles/Walls/" + t, Tex(t));
        // A decor entry may carry several sprites; the lamp's second is a quarter unit across.
        Resources.Register("Decor/Clutter/lamp", Blank("lamp_0"), Blank("lamp_1", 0.25f));
        Resources.Register("Decor/Clutter/plant", Blank("plant_0"));
        Resources.Register("Decor/Furniture/table", Blank("table_0", 1f), Blank("table_1", 1f));
        // The Clutter and Furniture base objects are half-scale decor with a box collider and a
        // shadow child.
        clutter = Prefab("Decor/Clutter", Decor("Clutter"));
        furniture = Prefab("Decor/Furniture", Decor("Furniture"));

        GameObject smoke = Smoke("Smoke");
        GameObject remains = Prefab("Effects/Remains", Visual("Remains"));

        // Tagged Bullet, with a 0.05 circle, a trail child, and the shared smoke for its
        // collisions.
        GameObject bullet = Visual("Bullet", "Bullet");
        Body<CircleCollider2D>(bullet, 0.05f);
        Add<TrailRenderer>(Make("Trail", bullet.transform));
        Add<Bullet>(bullet, b => { b.collisionSmoke = smoke; b.bulletSpeed = 20f; });
        Prefab("Effects/Bullet", bullet);

        // One part prefab per gun piece, Parts/Bottom to Parts/Slide, each with a trigger circle
        // of 0.15 that PistolPart uses to hand it back to its owner.
        GameObject[] parts = new[] { "Bottom", "Top", "Frame", "Slide" }.Select(n =>
        {
            GameObject part = Visual(n + "Part");
            Body<CircleCollider2D>(part, 0.15f, true);
            Add<PistolPart>(part);
            return Prefab("Parts/" + n, part);
        }).ToArray();

        // The gun has a solid 0.15 circle and a larger 0.4 trigger.
        GameObject gun = Make("Gun", null, "Gun");
        Body<CircleCollider2D>(gun, 0.15f);
        Add<CircleCollider2D>(gun, c => { c.isTrigger = true; c.radius = 0.4f; });
        Add<Animator>(gun);
        Transform holder = Make("Holder", gun.transform).transform;
        // The pieces shown on the gun, under Holder, in the same order as the part prefabs.
        GameObject[] looks = new[] { "Bottom", "Top", "Frame", "Slide" }.Select(n => Visual(n)).ToArray();
        foreach (GameObject look in looks) look.transform.SetParent(holder, false);
        Transform barrel = Make("BarrelEnd", gun.transform).transform;
        // The muzzle sits 0.3 up along the gun's local y axis.
        barrel.localPosition = new Vector3(0, 0.3f, 0);
        GameObject laser = Make("LaserSight", holder);
        Add<LineRenderer>(laser);
        Add<LaserSight>(laser);
        Add<Gun>(gun, g =>
        {
            g.stats.barrelEnd = barrel;
            g.stats.bulletPrefab = bullet.GetComponent<Rigidbody2D>();
            g.stats.gunSmoke = smoke;
            g.holder = holder;
            // The first two pieces are health parts and the last two integral, matching the split
            // of the part prefabs given to GunHealth below.
            g.healthParts = new[] { looks[0], looks[1] };
            g.integralHealthParts = new[] { looks[2], looks[3] };
            // Each sound gets its own AudioSource on the gun.
            g.pistolShot = Add<AudioSource>(gun);
            g.wallHit = Add<AudioSource>(gun);
            g.enemyHit = Add<AudioSource>(gun);
        });
        Prefab("Effects/Gun", gun);

        player = Character("Player", "Player", remains);
        Add<GunHealth>(player, h =>
        {
            h.partsPrefab = new[] { parts[0], parts[1] };
            h.integralPartsPrefab = new[] { parts[2], parts[3] };
        });
        // gunPrefab is the Gun component, so Instantiate in Player.Throw returns the copy's Gun.
        Add<Player>(player, p => { p.gunPrefab = gun.GetComponent<Gun>(); p.pickUpSound = Add<AudioSource>(player); });
        Prefab("Entities/Player", player);
        // Pacer and Patroller also move against walls only; Deflector gets no extra setup, which
        // the null init allows.
        pacer = Prefab("Entities/Pacer", Enemy<Pacer>("Pacer", bullet, remains, p => p.moveMask = 1 << WallLayer));
        patroller = Prefab("Entities/Patroller", Enemy<Patroller>("Patroller", bullet, remains, p => p.moveMask = 1 << WallLayer));
        deflector = Prefab("Entities/Deflector", Enemy<Deflector>("Deflector", bullet, remains, null));

        door = Visual("Door");
        Add<Rigidbody2D>(door);
        // A thin 0.5 by 0.1 box.
        Add<BoxCollider2D>(door, b => b.size = new Vector2(0.5f, 0.1f));
        GameObject shard = Visual("Shard");
        Add<Rigidbody2D>(shard);
        Add<Door>(door, d =>
        {
            // Two shard sprites; the shard prefab and the door's remains are registered as effects
            // on the way.
            d.misc = new[] { Blank("shard_0"), Blank("shard_1") };
            d.shardPrefab = Prefab("Effects/Shard", shard).GetComponent<Rigidbody2D>();
            d.smoke = smoke;
            d.remains = Prefab("Effects/DoorRemains", Visual("DoorRemains"));
        });
        Prefab("Door/Door", door);

        // The editor tile draws through a Quad child that EditorTile holds as Tile.
        tilePrefab = Make("EditorTile");
        Add<SFPolygon>(tilePrefab);
        GameObject quad = Make("Quad", tilePrefab.transform);
        Add<MeshRenderer>(quad);
        Add<EditorTile>(tilePrefab, t => t.Tile = quad);
        Prefab("Editor/Tile", tilePrefab);
        floorTile = Prefab("Tiles/Floor", PlayTile("Floor", 0));
        // The wall tile lies on WallLayer and gets its box collider before it is registered; the
        // floor tile has neither.
        wallTile = PlayTile("Wall", WallLayer);
        Add<BoxCollider2D>(wallTile);
        Prefab("Tiles/Wall", wallTile);

        tileButton = Make("TileButton");
        Add<RawImage>(tileButton);
        Add<TileBrush>(tileButton);
        Prefab("UI/TileButton", tileButton);
        decorButton = Make("DecorButton");
        // Icon gets a RectTransform and then the Image, found again as the first child.
        Add<RectTransform>(Make("Icon", decorButton.transform));
        Add<Image>(decorButton.transform.GetChild(0).gameObject);
        Add<ObjectBrush>(decorButton);
        Prefab("UI/DecorButton", decorButton);
        GameObject level = Make("LevelButton");
        Add<RawImage>(level);
        Text text = Add<Text>(Make("Text", level.transform));
        // Kept in a field for the level menus, which make their level entries from it.
        levelButton = Add<LevelButton>(level, b => b.text = text);
        Prefab("UI/LevelButton", level);
    }

    static GameObject Decor(string name)
    {
        GameObject go = Visual(name);
        // Decor is drawn at half size.
        go.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        Add<BoxCollider2D>(go);
        Add<SFPolygon>(Make("Shadow", go.transform));
        return go;
    }

    static GameObject Character(string name, string tag, GameObject remains)
    {
        // Each character is a visual with its tag, a 0.25 circle body, and a Death that leaves the
        // shared remains.
        GameObject go = Visual(name, tag);
        Body<CircleCollider2D>(go, 0.25f);
        Add<Death>(go, d => d.remains = remains);
        return go;
    }

    static GameObject Enemy<T>(string name, GameObject bullet, GameObject remains, Action<T> init) where T : Enemy
    {
        GameObject go = Character(name, "Enemy", remains);
        LineRenderer line = Add<LineRenderer>(go);
        AudioSource shot = Add<AudioSource>(go);
        Add<T>(go, e =>
        {
            e.line = line;
            e.pistolShot = shot;
            e.bulletPrefab = bullet.GetComponent<Bullet>();
            // The mask is set before init, so an enemy's own init could still change it.
            e.mask = 1 << WallLayer;
            init?.Invoke(e);
        });
        return go;
    }

    static GameObject PlayTile(string name, int layer)
    {
        GameObject go = Make(name, null, "Untagged", layer);
        Add<MeshRenderer>(go);
        // Each play tile gets its own material named after it.
        Add<TileInit>(go, t => t.mat = new Material { name = name });
        return go;
    }

    static GameObject MainCamera(Vector3 position, float width)
    {
        GameObject cam = Make("Main Camera", null, "MainCamera");
        cam.transform.position = position;
        // The viewport spans this fraction of the screen width from the left: 0.7 in the editor,
        // the whole width in play and menus.
        Add<Camera>(cam, c => c.rect = new Rect(0, 0, width, 1));
        return cam;
    }

    static T Button<T>(string name, Transform parent, Action<T> init = null) where T : Component
    {
        return Add<T>(Make(name, parent), init);
    }

    static void Editor()
    {
        GameObject grid = Make("Grid");
        Add<MeshRenderer>(grid);
        // The editor view starts over (5, 5), ten units back.
        GameObject cam = MainCamera(new Vector3(5, 5, -10), 0.7f);
        // The level editor lives on the camera, given the tile prefab and the grid object.
        Add<LevelEditor>(cam, l => { l.tilePrefab = tilePrefab.GetComponent<EditorTile>(); l.grid = grid.transform; });
        Add<EditorScroll>(cam);
        Add<Antialiasing>(cam);
        Add<NoiseAndGrain>(cam);
        Add<SFRenderer>(cam);
        Add<EditorIO>(Make("IO", cam.transform));

        Transform canvas = Make("Canvas").transform;
        GameObject tilePanel = Make("TilePanel", canvas), entityPanel = Make("EntityPanel", canvas);
        GameObject decorPanel = Make("DecorPanel", canvas), levelPanel = Make("LevelPanel", canvas);
        // The panel switcher is given each of the four panels, all under Canvas.
        Button<EditorPanel>("Panels", canvas, p =>
        {
            p.tilePanel = tilePanel;
            p.entityPanel = entityPanel;
            p.decorPanel = decorPanel;
            p.levelPanel = levelPanel;
        });
        // Layout areas the boxes fill: floor and wall buttons under the tile panel, decor under
        // the decor panel.
        RectTransform floors = Add<RectTransform>(Make("Floors", tilePanel.transform));
        RectTransform walls = Add<RectTransform>(Make("Walls", tilePanel.transform));
        RectTransform decor = Add<RectTransform>(Make("Decor", decorPanel.transform));

        GameObject box = Make("ToolBox", canvas);
        // TileBox, DecorBox and ToolBox share the ToolBox object; each box gets its button prefab
        // and the areas to fill.
        Add<TileBox>(box, t => { t.floorContext = floors; t.wallContext = walls; t.buttonPrefab = tileButton.GetComponent<TileBrush>(); });
        Add<DecorBox>(box, d =>
        {
            d.decorContext = decor;
            d.buttonPrefab = decorButton.GetComponent<ObjectBrush>();
            d.clutterPrefab = clutter;
            d.smallPrefab = furniture;
        });
        ToolBox toolBox = Add<ToolBox>(box);
        // The starting brushes are the wood floor and the brick wall; the wall brush is marked
        // with type wall.
        TileBrush floorBrush = Button<TileBrush>("FloorBrush", tilePanel.transform, b => { b.brush = Resources.Load<Texture>("Tiles/Floors/wood"); b.toolbox = toolBox; });
        TileBrush wallBrush = Button<TileBrush>("WallBrush", tilePanel.transform, b => { b.brush = Resources.Load<Texture>("Tiles/Walls/brick"); b.type = TileBrush.Type.wall; b.toolbox = toolBox; });
        RoomTool room = Button<RoomTool>("RoomTool", box.transform, r =>
        {
            r.CurrentWall = wallBrush;
            r.CurrentFloor = floorBrush;
            // The selectors are private serialized fields, so Set writes them by reflection.
            Set(r, "floorSelector", Make("FloorSelector", tilePanel.transform));
            Set(r, "wallSelector", Make("WallSelector", tilePanel.transform));
        });
        ObjectTool decorTool = Button<ObjectTool>("DecorTool", box.transform, t => t.type = "Decor");
        ObjectTool entityTool = Button<ObjectTool>("EntityTool", box.transform, t => t.type = "Entities");
        DoorTool doorTool = Button<DoorTool>("DoorTool", box.transform);
        // The toolbox's tools, in this order: rooms, decor, entities, doors.
        toolBox.tools = new EditorTool[] { room, decorTool, entityTool, doorTool };
        // One entity button per character prefab, named e.g. PlayerButton, painting that prefab
        // with the entity tool.
        foreach (GameObject prefab in new[] { player, pacer, patroller, deflector })
            Button<ObjectBrush>(prefab.name + "Button", entityPanel.transform, b => { b.brush = prefab; b.tool = entityTool; b.toolbox = toolBox; });
        // The door has its own brush type, working with the door tool.
        Button<DoorBrush>("DoorButton", entityPanel.transform, b => { b.brush = door; b.tool = doorTool; b.toolbox = toolBox; });

        Button<FloorChanger>("FloorChanger", levelPanel.transform);
        Button<LightButton>("Light", levelPanel.transform);
        Button<PlayButton>("Play", levelPanel.transform);
        Button<LoadButton>("Load", levelPanel.transform);
        Button<SaveButton>("Save", levelPanel.transform);
    }

    static void Play()
    {
        // Play uses the whole screen width.
        GameObject cam = MainCamera(new Vector3(0, 0, -10), 1f);
        Add<SFRenderer>(cam);
        Add<ExtendShadows>(cam);
        // Tagged Game so Death and Player can find the GameMode, which here is an EditorPlayMode.
        GameObject game = Make("Game", null, "Game");
        Add<EditorPlayMode>(game);
        // LevelLoad gets the floor and wall tile prefabs to build the level from.
        Add<LevelLoad>(game, l => { l.floorPrefab = floorTile; l.wallPrefab = wallTile; });
        Button<BackButton>("Back", null);
    }

    static void Menu(string scene)
    {
        MainCamera(new Vector3(0, 0, -10), 1f);
        Transform content = Add<RectTransform>(Make("Content"));
        Add<LevelSelect>(Make("Levels"), l =>
        {
            l.levelImagePrefab = levelButton;
            l.content = content;
            // Only menus other than MainMenu get CreateAdditional set.
            l.CreateAdditional = scene != "MainMenu";
        });
        Button<BackButton>("Back", null);
        // The warning, title and spinner exist only on MainMenu.
        if (scene != "MainMenu") return;
        Text warning = Add<Text>(Make("Warning"), t => t.text = "Set the colour space to linear");
        Add<WarningLinearColorSpace>(warning.gameObject, w => w.warningText = warning);
        Add<SimpleAnimation>(Visual("Title"));
        Add<Spinner>(Visual("Spinner"));
    }
}

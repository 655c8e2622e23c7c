/*
 * Plays small levels written per test and checks what the play scene builds and how its
 * characters, gun, doors and effects behave. Play writes a level named p, selects it through
 * LevelIO.fileName and loads LevelPlay; W, E, Flipped and Group build the tiles and entity groups
 * it takes. Tests then act through Throw, Click and host commands, and step the engine with Until
 * so that waiting is bounded. Tiles are half a unit wide and high, as WriteLevel sets them, so
 * tile 8 starts at world x 4.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using S = GunHealth.PartStatus;

/// <summary>The play scene and the rules it rests on, on small written levels.</summary>
public class PlayTests : HostTest
{
    void Play(XML.Tile[] tiles, params XML.ObjectKeyPair[] g)
    {
        LevelIO.fileName = WriteLevel("p", tiles, g);
        Load("LevelPlay");
    }

    /// <summary>
    /// An empty tile array for levels that need only entities.
    /// </summary>
    static readonly XML.Tile[] None = new XML.Tile[0];

    static XML.ObjectKeyPair E(params (string, float, float, float)[] items) { return Group("Entities", items); }

    /// <summary>One entity, with its flip flag (a Pacer's or Patroller's TurnRight).</summary>
    static XML.ObjectKeyPair Flipped(string name, float x, float y, bool flip)
    {
        // Flip is set on the single object of the group, so Flipped always describes exactly one
        // entity.
        XML.ObjectKeyPair g = E((name, x, y, 0));
        g.objects[0].flip = flip;
        return g;
    }

    /// <summary>Wall tiles filling the inclusive tile rectangles x0, y0, x1, y1, ...</summary>
    static XML.Tile[] W(params int[] r)
    {
        // Each group of four numbers is one rectangle; for example 8, 0, 8, 9 gives ten brick
        // tiles at x 8 and y 0 to 9, all marked as walls, not floors.
        return r.Chunk(4).SelectMany(c => Enumerable.Range(c[0], c[2] - c[0] + 1)
            .SelectMany(x => Enumerable.Range(c[1], c[3] - c[1] + 1).Select(y => Tile(x, y, "brick", false)))).ToArray();
    }

    static T Get<T>(string name) { return Find(name).GetComponent<T>(); }

    /// <summary>The player aims at a world point and throws; the gun has started.</summary>
    static Gun Throw(float x, float y)
    {
        // The click is what throws, so the gun exists only after it.
        Click(x, y);
        return Get<Gun>("Gun(Clone)");
    }

    static bool Until(Func<bool> done, int max = 300)
    {
        // Checks the condition before each frame and stops after max frames; the result is checked
        // once more, so false means it never held within the limit.
        for (int i = 0; i < max && !done(); i++) Engine.Frame();
        return done();
    }

    /// <summary>Heading of transform.right in degrees, -180..180.</summary>
    static float Z(Transform t) { return Mathf.Atan2(t.right.y, t.right.x) * Mathf.Rad2Deg; }

    /// <summary>
    /// A ranged hit with no source, coming from the given direction.
    /// </summary>
    static DamageInfo Hit(Vector3 dir) { return new DamageInfo(DamageInfo.Type.Ranged, null, dir); }

    // LevelLoad's merging: a different name or a gap splits a row; a row that breaks ends the
    // rectangle at the row before.
    [Fact]
    public void PlayBuildsTheChosenFloorWithMergedTiles()
    {
        // Row index is y and column is x; w is wood, s stone, b a brick wall, and a dot leaves a
        // gap.
        string[] rows = { "wwws.w", "wwwb", "wws" };
        XML.Tile[] tiles = rows.SelectMany((r, y) => r.Select((c, x) => c == '.' ? null
            : Tile(x, y, c == 'w' ? "wood" : c == 's' ? "stone" : "brick", c != 'b'))).Where(t => t != null).ToArray();
        XML.ObjectKeyPair decor = new XML.ObjectKeyPair { name = "Decor", objects = new[] { new XML.Object { name = "lamp", type = "Clutter", id = 1, xPos = 2, yPos = 3 } } };
        XML.Level level = new XML.Level { tileWidth = .5f, tileHeight = .5f, floors = new[] {
            new XML.Floor { tiles = new[] { Tile(0, 0, "carpet") }, objects = new XML.ObjectKeyPair[0] },
            new XML.Floor { tiles = tiles, objects = new[] { E(("Player", 3, 4, 0)), decor, Group("Door", ("Door", 1, 3, 90)) } } } };
        LevelIO.fileName = WriteLevel("m", level);
        // Floor 1 is chosen, so the carpet on floor 0 is never built.
        LevelLoad.loadTo = 1;
        Load("LevelPlay");

        Transform floor = Find("Floor 1").transform;
        Assert.Null(Find("Floor 0"));
        string Show(GameObject o)
        {
            Material m = o.GetComponent<Renderer>().material;
            Vector3 p = o.transform.position, s = o.transform.localScale;
            Vector2 t = m.GetTextureScale("_MainTex");
            Assert.Equal(floor, o.transform.parent);
            // Each tile is an instance of a prefab whose material carries the prefab's name.
            Assert.Equal(o.name, m.name + "(Clone)");
            // Scale is half the texture repeat, since a tile is half a unit: a 3x2 rectangle is
            // 1.5 by 1 units.
            Assert.Equal(new Vector3(t.x / 2, t.y / 2, 0), s);
            return FormattableString.Invariant($"{m.mainTexture.name} {p.x},{p.y} {t.x}x{t.y}");
        }
        // Wood at x 0..2 on rows 0 and 1 merges into 3x2 centred at 0.75, 0.5; row 2 has only two
        // wood tiles, so it becomes its own 2x1; the gap at x 4 leaves the wood at x 5 alone.
        Assert.Equal(new[] { "stone 1.25,1.25 1x1", "stone 1.75,0.25 1x1", "wood 0.5,1.25 2x1", "wood 0.75,0.5 3x2", "wood 2.75,0.25 1x1" },
            FindAll("Floor(Clone)").Select(Show).OrderBy(s => s));
        Assert.Equal("brick 1.75,0.75 1x1", Show(Find("Wall(Clone)")));
        Assert.Equal(Scenes.WallLayer, Find("Wall(Clone)").layer);

        Transform player = Find("Player").transform, door = Find("Door").transform;
        // The camera starts over the player, 10 units back.
        Assert.Equal(new Vector3(3, 4, -10), Camera.main.transform.position);
        Assert.Equal(floor, player.parent);
        Assert.Equal(floor, door.parent);
        Assert.Equal(90, Z(door), 3);
        // A clutter sprite is picked by its name and id joined with an underscore.
        Assert.Equal("lamp_1", Get<SpriteRenderer>("lamp").sprite.name);
        Assert.Equal(new Vector2(.25f, .25f), Get<BoxCollider2D>("lamp").size);
        Assert.Equal(2, Get<EditorPlayMode>("Game").maxIdx);
    }

    [Fact]
    public void PlayerMovesAimsThrowsAndPicksUpTheGun()
    {
        Play(None, E(("Player", 2, 2, 0)));
        Player p = Get<Player>("Player");
        Run("axis Horizontal 1", "frames 10", "axis Horizontal 0");
        // Ten frames of full right input move the player about one unit, from x 2 to x 3.
        Assert.Equal(3, p.transform.position.x, 2);
        Gun g = Throw(3, 6);
        // Throwing straight up from the player turns it to face 90 degrees.
        Assert.Equal(90, Z(p.transform), 2);
        Assert.False(p.HasGun);
        Run("frames 10");
        Assert.True(g.transform.position.y > 3.5f && !p.HasGun);
        // The gun is stopped so the player can walk into it and pick it up.
        g.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        Run("axis Vertical 1");
        Assert.True(Until(() => p.HasGun, 30));
        Run("frames 1");
        Assert.Null(Find("Gun(Clone)"));
    }

    [Fact]
    public void FlyingGunSpinsSlowsAfterBouncesFiresAndShowsItsLaser()
    {
        Play(W(8, 0, 8, 9, 12, 0, 12, 9, 0, 8, 3, 8), E(("Player", 1, 2, 0)));
        Gun g = Throw(9, 2);
        Transform t = g.transform;
        Rigidbody2D rb = g.GetComponent<Rigidbody2D>();
        LineRenderer laser = g.GetComponentInChildren<LineRenderer>();
        Vector3 Aim() => laser.GetPosition(1) - laser.GetPosition(0);
        // Asserts the laser stops at y 4, the lower edge of the wall row at tile y 8.
        Run("frames 2"); // out of the thrower, which the laser would stop at
        Assert.Equal(4, laser.GetPosition(1).y, 3);
        Assert.Equal(0, Vector3.Angle(Aim(), g.holder.up), 1);
        float a = g.holder.eulerAngles.z;
        Run("frames 1");
        // The holder turns 2.5 degrees a frame, clockwise.
        Assert.Equal(2.5f, (a - g.holder.eulerAngles.z + 360) % 360, 3);
        Until(() => t.position.x > 5);
        // Until here the gun keeps its throw speed of 8; after the later bounces it is slower.
        Assert.Equal(8, rb.velocity.magnitude, 3);
        Assert.Equal(6, laser.GetPosition(1).x, 3);
        Assert.Equal(0, Vector3.Angle(Aim(), g.holder.up), 1);
        Until(() => t.position.x > 7);
        Assert.True(rb.velocity.magnitude < 7.9f);
        Until(() => t.position.x > 11);
        // One frame of fire spends one round and makes one bullet; the next round goes between 10
        // and 12 frames later, and 100 frames empty the magazine.
        Run("axis Fire1 1", "frames 1");
        Assert.Equal(6, g.CurrentMag);
        Assert.Single(FindAll("Bullet(Clone)"));
        Run("frames 9");
        Assert.Equal(6, g.CurrentMag);
        Run("frames 2");
        Assert.Equal(5, g.CurrentMag);
        Assert.Equal(2, FindAll("Bullet(Clone)").Length);
        Run("frames 100");
        Assert.Equal(0, g.CurrentMag);
    }

    [Theory, InlineData(1f), InlineData(100f)]
    public void GunKillsACharacterOnlyWhenFastEnough(float minKillVelocity)
    {
        Play(W(6, 3, 6, 5, 12, 0, 12, 9), E(("Player", 1, 2, 0)), Flipped("Pacer", 5, 2, true));
        Gun g = Throw(5, 2);
        g.movement.minKillVelocity = minKillVelocity;
        Until(() => g.transform.position.x > 4.8f);
        Run("frames 2");
        bool dead = !Find("Pacer");
        // The gun flies at 8, so it kills only when the kill threshold is below that.
        Assert.Equal(minKillVelocity < 8, dead);
        Assert.Equal(dead, Find("Remains(Clone)") != null);
        // A wall and the character used up both bounces; a slow hit gives one back.
        Assert.Equal(!dead, g.GetComponent<Rigidbody2D>().velocity.magnitude > 7.99f);
    }

    [Fact]
    public void BulletKillsACharacterAndLeavesSmoke()
    {
        Play(W(12, 0, 12, 9), E(("Player", 1, 2, 0)), Flipped("Pacer", 5, 2, true));
        // Thrown upward so the gun is in the open; rotating the holder to -90 then points its up,
        // the firing direction, to the right at the Pacer.
        Gun g = Throw(1, 6);
        Run("frames 5");
        g.holder.rotation = Quaternion.Euler(0, 0, -90);
        g.Fire();
        Assert.True(Until(() => !Find("Pacer"), 30));
        Assert.NotNull(Find("Remains(Clone)"));
        Run("frames 1");
        // Filtered to the smoke by the Pacer at x 5, as another may be elsewhere.
        GameObject smoke = FindAll("Smoke(Clone)").Single(s => s.transform.position.x > 4);
        AudioSource hiss = smoke.GetComponent<AudioSource>();
        ParticleSystem ps = smoke.GetComponent<ParticleSystem>();
        Assert.True(hiss.isPlaying && hiss.clip.name == "hiss" && ps.isPlaying);
        Assert.Equal(new[] { .5f, 2.5f, 3.75f }, new[] { ps.startSize, ps.startSpeed, ps.startLifetime });
    }

    // GunHealth's order of damage and its pickup rules
    [Fact]
    public void GunHealthLosesPartsInOrderAndGetsThemBack()
    {
        Play(None, E(("Player", 1, 2, 0)));
        Player p = Get<Player>("Player");
        GunHealth h = p.GetComponent<GunHealth>();
        Gun g = Throw(5, 2);
        Run("frames 10");
        float x = g.transform.position.x;
        // The first hit takes the first part and hides its piece on the gun; the second takes the
        // second part; the third takes both integral parts and the gun is gone within 30 frames.
        g.Damage(Hit(Vector3.right));
        Assert.Equal(new[] { S.Destroyed, S.Installed }, h.parts);
        Assert.False(g.healthParts[0].activeSelf);
        g.Damage(Hit(Vector3.right));
        Assert.Equal(new[] { S.Destroyed, S.Destroyed, S.Installed, S.Installed }, h.parts.Concat(h.integralParts));
        Assert.False(g.healthParts[1].activeSelf);
        g.Damage(Hit(Vector3.right));
        Assert.Equal(new[] { S.Destroyed, S.Destroyed }, h.integralParts);
        Run("frames 30");
        Assert.Null(Find("Gun(Clone)"));
        string[] parts = { "BottomPart(Clone)", "FramePart(Clone)", "SlidePart(Clone)", "TopPart(Clone)" };
        // The four dropped parts fly along the hit's direction, landing more than half a unit past
        // the gun.
        Assert.All(parts, n => Assert.True(Find(n).transform.position.x > x + 0.5f));

        void Touch(int i)
        {
            // Moving a part onto the player collects it within one frame.
            Find(parts[i]).transform.position = p.transform.position;
            Run("frames 1");
            Assert.Null(Find(parts[i]));
        }
        Touch(0);
        Touch(1);
        // Collecting two parts leaves the player without a gun; the third brings it back with the
        // parts installed, and the fourth restores the second part.
        Assert.Equal(new[] { S.Collected, S.Destroyed, S.Collected, S.Destroyed }, h.parts.Concat(h.integralParts));
        Assert.False(p.HasGun);
        Touch(2);
        Assert.True(p.HasGun);
        Assert.Equal(new[] { S.Installed, S.Destroyed, S.Installed, S.Installed }, h.parts.Concat(h.integralParts));
        Touch(3);
        Assert.Equal(S.Installed, h.parts[1]);
    }

    // With the death effect
    [Fact]
    public void EnemyLocksOnTheGunThenShootsThePlayerOnSight()
    {
        // The Deflector at 5, 5 faces down, its right turned -90 degrees, toward the gun's path at
        // y 2.
        Play(None, E(("Player", 1, 2, 0), ("Deflector", 5, 5, -90)));
        Gun g = Throw(5, 2);
        Until(() => g.transform.position.x > 4.9f);
        g.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        // After 40 frames its laser is on but it has not shot; a shot follows within 40 frames and
        // knocks a part off the gun.
        Run("frames 40");
        Assert.True(Get<LineRenderer>("Deflector").enabled);
        Assert.Null(Find("Bullet(Clone)"));
        Assert.True(Until(() => Find("Bullet(Clone)"), 40));
        Assert.True(Until(() => Find("BottomPart(Clone)"), 20));
        // Walking right brings the player into view, and it is shot within 60 frames.
        Run("axis Horizontal 1");
        Assert.True(Until(() => !Find("Player"), 60));
        Vector3 r = Find("Remains(Clone)").transform.position - new Vector3(5, 5, 0);
        // The remains face away from the Deflector, along the line from it to them.
        Assert.Equal(Mathf.Atan2(r.y, r.x) * Mathf.Rad2Deg, Z(Find("Remains(Clone)").transform), 1);
    }

    // With TurnRight (flip) true as the editor places it
    [Fact]
    public void PacerLooksBothWaysAtAWallAndTurnsBack()
    {
        Play(W(10, 0, 10, 9), Flipped("Pacer", 2, 2, true));
        Transform p = Find("Pacer").transform;
        bool left = false, right = false;
        Assert.True(Until(() =>
        {
            float z = Z(p);
            // The heading stays within 90 degrees of its start until it has looked both ways, then
            // turns to face back.
            Assert.True(left && right || Math.Abs(z) < 90.5f);
            left |= z > 89.5f;
            right |= z < -89.5f;
            return left && right && Math.Abs(z) > 179.5f;
        }));
        float x = p.position.x;
        Assert.True(x > 4);
        Run("frames 10");
        // After turning, it walks back more than half a unit in ten frames.
        Assert.True(p.position.x < x - .5f);
    }

    [Theory, InlineData(true), InlineData(false)]
    public void PatrollerTurnsAQuarterToItsSideAtAWall(bool turnRight)
    {
        Play(W(10, 0, 10, 9), Flipped("Patroller", 2, 2, turnRight));
        Transform p = Find("Patroller").transform;
        // Turning right heads to -90 degrees, left to 90; the heading never leans to the other
        // side on the way.
        float side = turnRight ? -1 : 1;
        Assert.True(Until(() => { Assert.True(Z(p) * side > -.5f); return Z(p) * side > 89.5f; }));
        Assert.True(p.position.x > 4);
        float y = p.position.y;
        Run("frames 10");
        Assert.True((p.position.y - y) * side > .8f);
    }

    // Shield.Protected in front and behind
    [Fact]
    public void DeflectorSendsFrontHitsBackAndDiesFromBehind()
    {
        Play(None, E(("Player", 1, 2, 0), ("Deflector", 5, 5, -90)));
        Gun g = Throw(5, 2);
        Until(() => g.transform.position.x > 4.9f);
        g.holder.rotation = Quaternion.identity;
        g.Fire();
        // The bullet fired up at the Deflector comes back heading down.
        Assert.True(Until(() => FindAll("Bullet(Clone)").Any(b => b.transform.up.y < -.99f), 20));
        Deflector d = Get<Deflector>("Deflector");
        foreach (float a in new[] { 0f, 40, -40, 50, -50, 180 })
            Assert.Equal(Math.Abs(a) < 45, d.Protected(Hit(Quaternion.Euler(0, 0, a) * Vector3.up)));
        // A hit from behind kills it within one frame.
        d.Damage(Hit(Vector3.down));
        Run("frames 1");
        Assert.Null(Find("Deflector"));
    }

    [Fact]
    public void DoorHitByTheGunBreaksIntoRemainsShardsAndSmoke()
    {
        Play(None, E(("Player", 1, 3, 0)), Group("Door", ("Door", 3, 3, 0)));
        Throw(5, 3);
        Assert.True(Until(() => !Find("Door"), 30));
        Assert.NotNull(Find("DoorRemains(Clone)"));
        Assert.NotNull(Find("Smoke(Clone)"));
        GameObject[] shards = FindAll("Shard(Clone)");
        // The door leaves seven shards, all flying in the gun's direction, to the right.
        Assert.Equal(7, shards.Length);
        Assert.All(shards, s => Assert.True(s.GetComponent<Rigidbody2D>().velocity.x > 0));
        Assert.All(shards, s => Assert.StartsWith("shard_", s.GetComponent<SpriteRenderer>().sprite.name));
    }

    [Fact]
    public void EditorStripsAPlacedEnemyOfPhysicsAndDeath()
    {
        Load("Editor");
        Run("click Panels OnEntityButton", "click PacerButton Push");
        MouseAt(3, 3);
        Run("press 0", "frames 1", "release 0", "frames 2");
        GameObject p = Find("Pacer(Clone)");
        // The placed Pacer sits at the click point without its physics body, death, movement
        // component or its own layer.
        Assert.Equal(new Vector3(3, 3, 0), p.transform.position);
        Assert.Null(p.GetComponent<Rigidbody2D>());
        Assert.Null(p.GetComponent<Death>());
        Assert.Null(p.GetComponent<Pacer>());
        Assert.Equal(1, p.layer);
    }

    // Enemy.Insight: in the cone and range and in the open, or not seen.
    [Theory]
    [InlineData(16, 3, false, true)]
    [InlineData(5, 4, false, false)]
    [InlineData(18, 2, false, false)]
    [InlineData(5, 2, true, false)]
    public void EnemySeesThePlayerOnlyInItsViewAndInTheOpen(float x, float y, bool wall, bool seen)
    {
        // The Deflector at 1, 2 faces right. Player at 16, 3 is about 15.03 away at about 3.8
        // degrees and is shot; 5, 4 is about 26.6 degrees off; 18, 2 is 17 away; the wall at world
        // x 3 to 3.5 blocks 5, 2.
        Play(wall ? W(6, 2, 6, 6) : None, E(("Player", x, y, 0), ("Deflector", 1, 2, 0)));
        Run("frames 1");
        // Being seen here means being shot in the first frame, so a missing player stands for
        // seen.
        Assert.Equal(seen, !Find("Player"));
    }

    // The gun's aim assist: within 20 degrees, the smallest angle in sight wins.
    [Fact]
    public void AimAssistPicksTheSmallestVisibleAngle()
    {
        // Seen from (2, 2) aiming right: 8 and 15 degrees in the open, 3 degrees behind a wall.
        Play(W(14, 4, 14, 5), E(("Player", 1, 0, 0), ("Deflector", 8, 1.157f, 0), ("Deflector", 8, 3.608f, 0), ("Deflector", 8, 2.314f, 0)));
        Gun g = Throw(1, 5);
        // Moved and turned so the shot starts at 2, 2 pointing right, with holder up at -90
        // degrees.
        g.transform.position = new Vector3(2, 2, 0);
        g.holder.rotation = Quaternion.Euler(0, 0, -90);
        g.Fire();
        // From 2, 2 the Deflectors lie at 8 degrees below, 15 above and 3 above; the wall at world
        // x 7 to 7.5, y 2 to 3 hides the 3-degree one, so the shot turns toward 6, -0.843.
        Assert.True(Vector3.Angle(g.transform.up, new Vector3(6, -.843f, 0)) < .1f);
    }
}

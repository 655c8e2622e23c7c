// Stand-in for Unity's 2D physics, written for this project: Unity's physics engine is not rebuilt.
// Colliders are circles and oriented boxes; bodies move by velocity with no collision response.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine;
// World-space geometry of a collider: a circle (r) or an oriented box (axes u, v, half-extents hx, hy).
internal struct Shape2D
{
    const float Inf = float.PositiveInfinity;
    public bool box;
    public float cx, cy, r, ux, uy, vx, vy, hx, hy;

    // Point relative to the centre, in the box's local frame.
    void Local(float px, float py, out float lx, out float ly)
    {
        float dx = px - cx, dy = py - cy;
        lx = dx * ux + dy * uy; ly = dx * vx + dy * vy;
    }

    public bool Contains(float px, float py)
    {
        if (!box) { float dx = px - cx, dy = py - cy; return dx * dx + dy * dy <= r * r; }
        Local(px, py, out float lx, out float ly);
        return Math.Abs(lx) <= hx && Math.Abs(ly) <= hy;
    }

    // Distance along unit direction (dx, dy) at which the ray enters; +inf when it misses, 0 when
    // it starts inside (as Unity's default, queries start in colliders).
    public float RayEntry(float ox, float oy, float dx, float dy)
    {
        if (Contains(ox, oy)) return 0;
        if (!box)
        {
            float mx = ox - cx, my = oy - cy;
            float b = mx * dx + my * dy, c = mx * mx + my * my - r * r, disc = b * b - c;
            if (disc < 0) return Inf;
            float t = -b - (float)Math.Sqrt(disc);
            return t < 0 ? Inf : t;
        }
        Local(ox, oy, out float lx, out float ly);
        float ldx = dx * ux + dy * uy, ldy = dx * vx + dy * vy;
        float tmin = float.NegativeInfinity, tmax = Inf;
        if (!Slab(lx, ldx, hx, ref tmin, ref tmax) || !Slab(ly, ldy, hy, ref tmin, ref tmax)) return Inf;
        if (tmin > tmax || tmax < 0) return Inf;
        return Math.Max(tmin, 0f);
    }

    static bool Slab(float o, float d, float h, ref float tmin, ref float tmax)
    {
        if (Math.Abs(d) < 1e-9f) return Math.Abs(o) <= h;
        float t1 = (-h - o) / d, t2 = (h - o) / d;
        if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
        tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
        return true;
    }

    // Radius of a circle around the centre that holds the whole shape.
    public float Bound => box ? (float)Math.Sqrt(hx * hx + hy * hy) : r;

    // Half-length of the shape's projection on unit axis (ax, ay).
    float Extent(float ax, float ay) =>
        box ? hx * Math.Abs(ux * ax + uy * ay) + hy * Math.Abs(vx * ax + vy * ay) : r;

    // Touching counts as overlapping.
    public static bool Overlap(Shape2D a, Shape2D b)
    {
        float dx = b.cx - a.cx, dy = b.cy - a.cy, rb = (a.Bound + b.Bound) * 1.0001f + 1e-5f;
        if (dx * dx + dy * dy > rb * rb) return false;
        if (!a.box && !b.box) return true;
        if (!a.box) { Shape2D s = a; a = b; b = s; }
        if (!b.box)
        {
            // Circle b against box a: closest point of the box to the circle centre, in box space.
            a.Local(b.cx, b.cy, out float lx, out float ly);
            float qx = lx - Math.Clamp(lx, -a.hx, a.hx), qy = ly - Math.Clamp(ly, -a.hy, a.hy);
            return qx * qx + qy * qy <= b.r * b.r;
        }
        // Box against box: separating axis test on both boxes' axes.
        return Axis(a, b, a.ux, a.uy) && Axis(a, b, a.vx, a.vy) && Axis(a, b, b.ux, b.uy) && Axis(a, b, b.vx, b.vy);
    }

    static bool Axis(Shape2D a, Shape2D b, float ax, float ay) =>
        Math.Abs((b.cx - a.cx) * ax + (b.cy - a.cy) * ay) <= a.Extent(ax, ay) + b.Extent(ax, ay);
}

public class Collider2D : Behaviour
{
    public bool isTrigger;
    public Vector2 offset;

    public Rigidbody2D attachedRigidbody
    {
        get { Rigidbody2D rb = GetComponentInParent<Rigidbody2D>(); return rb != null ? rb : null; }
    }

    internal virtual Shape2D GetShape() => Centre();

    internal Shape2D Centre()
    {
        Vector3 c = transform.TransformPoint(new Vector3(offset.x, offset.y, 0));
        return new Shape2D { cx = c.x, cy = c.y };
    }
}

public class CircleCollider2D : Collider2D
{
    public float radius = 0.5f;

    internal override Shape2D GetShape()
    {
        Shape2D s = Centre();
        Vector3 k = transform.lossyScale;
        s.r = radius * Math.Max(Math.Abs(k.x), Math.Abs(k.y));
        return s;
    }
}

public class BoxCollider2D : Collider2D
{
    public Vector2 size = new Vector2(1f, 1f);

    internal override Shape2D GetShape()
    {
        Shape2D s = Centre();
        Vector3 k = transform.lossyScale, u = transform.right, v = transform.up;
        float lu = (float)Math.Sqrt(u.x * u.x + u.y * u.y), lv = (float)Math.Sqrt(v.x * v.x + v.y * v.y);
        if (lu < 1e-9f) { u = new Vector3(1, 0, 0); lu = 1; }
        if (lv < 1e-9f) { v = new Vector3(0, 1, 0); lv = 1; }
        s.box = true;
        s.ux = u.x / lu; s.uy = u.y / lu; s.vx = v.x / lv; s.vy = v.y / lv;
        s.hx = Math.Abs(size.x * k.x) / 2; s.hy = Math.Abs(size.y * k.y) / 2;
        return s;
    }
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    internal bool movePending;
    internal Vector2 moveTarget;

    // Puts the body at position on the next physics step.
    public void MovePosition(Vector2 position) { moveTarget = position; movePending = true; }

    // Mass 1, applied over one step.
    public void AddForce(Vector2 force)
    {
        float dt = Time.deltaTime;
        velocity = new Vector2(velocity.x + force.x * dt, velocity.y + force.y * dt);
    }
}

public struct RaycastHit2D
{
    public Collider2D collider;
    public Vector2 point;
    public float distance;
    public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
}

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
}

public class Collision2D
{
    // All about the other side of the contact.
    public GameObject gameObject; public Collider2D collider; public Transform transform; public Rigidbody2D rigidbody;
}

public static class Physics2D
{
    // Unordered pair of colliders, compared by reference.
    readonly struct Pair : IEquatable<Pair>
    {
        public readonly Collider2D a, b;
        public Pair(Collider2D a, Collider2D b) { this.a = a; this.b = b; }
        public bool Equals(Pair o) =>
            (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
        public override bool Equals(object o) => o is Pair p && Equals(p);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
    }

    static readonly HashSet<Pair> ignored = new HashSet<Pair>();
    static Dictionary<Pair, bool> touching = new Dictionary<Pair, bool>(); // value: is a trigger pair

    internal static void Reset() { ignored.Clear(); touching.Clear(); }

    public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
    {
        if ((object)collider1 == null || (object)collider2 == null) return;
        var p = new Pair(collider1, collider2);
        if (ignore) ignored.Add(p); else ignored.Remove(p);
    }

    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity) =>
        Raycast(origin, direction, distance, -1);

    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) =>
        Hits(origin, direction, distance, layerMask).FirstOrDefault();

    public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity) =>
        Hits(origin, direction, distance, -1).ToArray();

    // Every hit, nearest first.
    static IEnumerable<RaycastHit2D> Hits(Vector2 origin, Vector2 direction, float distance, int layerMask)
    {
        var hits = new List<(float key, RaycastHit2D hit)>();
        float len = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
        foreach (Collider2D c in Colliders())
        {
            if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
            Shape2D s = c.GetShape();
            if (len < 1e-9f)
            {
                // Zero direction (a ray along z): the colliders holding the origin, nearest centre first.
                if (!s.Contains(origin.x, origin.y)) continue;
                float dx = s.cx - origin.x, dy = s.cy - origin.y;
                hits.Add((dx * dx + dy * dy, new RaycastHit2D { collider = c, point = origin }));
                continue;
            }
            float t = s.RayEntry(origin.x, origin.y, direction.x / len, direction.y / len);
            if (t <= distance)
                hits.Add((t, new RaycastHit2D { collider = c, distance = t,
                    point = new Vector2(origin.x + direction.x / len * t, origin.y + direction.y / len * t) }));
        }
        return hits.OrderBy(h => h.key).Select(h => h.hit);
    }

    // Enabled colliders on active live objects, as a snapshot.
    static List<Collider2D> Colliders()
    {
        var list = new List<Collider2D>();
        foreach (Collider2D c in Engine.Active<Collider2D>()) if (c.enabled) list.Add(c);
        return list;
    }

    internal static void Step(float dt)
    {
        // 1. Move bodies.
        foreach (Rigidbody2D rb in Engine.Active<Rigidbody2D>())
        {
            Transform t = rb.transform;
            Vector3 p = t.position;
            if (rb.movePending) { rb.movePending = false; t.position = new Vector3(rb.moveTarget.x, rb.moveTarget.y, p.z); }
            else if (rb.velocity.x != 0 || rb.velocity.y != 0)
                t.position = new Vector3(p.x + rb.velocity.x * dt, p.y + rb.velocity.y * dt, p.z);
        }

        // 2. Find the touching pairs.
        List<Collider2D> cols = Colliders();
        int n = cols.Count;
        var bodies = new Rigidbody2D[n];
        var shapes = new Shape2D[n];
        for (int i = 0; i < n; i++) { bodies[i] = cols[i].attachedRigidbody; shapes[i] = cols[i].GetShape(); }
        ignored.RemoveWhere(p => p.a == null || p.b == null);

        var now = new Dictionary<Pair, bool>();
        for (int i = 0; i < n; i++)
        {
            if (bodies[i] == null) continue;
            for (int j = 0; j < n; j++)
            {
                // Each pair once (with two bodies, from the lower index); none within one body.
                if (j == i || (bodies[j] != null && j < i)) continue;
                Collider2D a = cols[i], b = cols[j];
                if (ReferenceEquals(a.gameObject, b.gameObject) || ReferenceEquals(bodies[i], bodies[j])) continue;
                if (!Shape2D.Overlap(shapes[i], shapes[j])) continue;
                bool trigger = a.isTrigger || b.isTrigger;
                var pair = new Pair(a, b);
                if (!trigger && ignored.Contains(pair)) continue;
                now[pair] = trigger;
            }
        }

        // 3. Work out the events first, then send them (handlers may destroy or create objects).
        var enters = new List<KeyValuePair<Pair, bool>>();
        // A pair that switched between solid and trigger counts as a new contact.
        foreach (var kv in now) if (!touching.TryGetValue(kv.Key, out bool was) || was != kv.Value) enters.Add(kv);
        var live = new HashSet<Collider2D>(cols, ReferenceEqualityComparer.Instance);
        var exits = new List<Pair>();
        foreach (var kv in touching)
            if (kv.Value && !(now.TryGetValue(kv.Key, out bool trig) && trig) && live.Contains(kv.Key.a) && live.Contains(kv.Key.b))
                exits.Add(kv.Key);
        touching = now;

        foreach (var kv in enters)
        {
            Pair p = kv.Key;
            if (kv.Value) { Trigger("OnTriggerEnter2D", p.a, p.b); Trigger("OnTriggerEnter2D", p.b, p.a); }
            else { Collide(p.a, p.b); Collide(p.b, p.a); }
        }
        foreach (Pair p in exits) { Trigger("OnTriggerExit2D", p.a, p.b); Trigger("OnTriggerExit2D", p.b, p.a); }
    }

    static void Trigger(string method, Collider2D self, Collider2D other)
    {
        if (self == null || self.gameObject == null) return;
        self.gameObject.Message(method, other);
    }

    static void Collide(Collider2D self, Collider2D other)
    {
        if (self == null || self.gameObject == null) return;
        self.gameObject.Message("OnCollisionEnter2D", new Collision2D { gameObject = other.gameObject, collider = other,
            transform = other.transform, rigidbody = other != null ? other.attachedRigidbody : null });
    }
}

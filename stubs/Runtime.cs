// Stand-in for Unity's renderers, assets, camera, input, resources and the small static services
// (Debug, Screen, Application, QualitySettings), written for this project from what its scripts
// call. Nothing is drawn: these hold what the scripts set, so the host and tests can read it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Scripts set the fields on these renderer, asset, input and service classes and read them
    /// back; the host drives Input.BeginFrame between frames and registers assets with
    /// Resources.Register, which hands prefabs to Engine.MarkAsset.
    /// </summary>
    public class Texture : Object
    {
        public int width = 1, height = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Reads the size from a PNG's header; the pixels are not kept.</summary>
        public bool LoadImage(byte[] data)
        {
            // Unity's LoadImage also decodes JPG data, but this stub returns false for anything
            // without the PNG signature.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Bounds bounds;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // The pivot is ignored, so the bounds are always centred on zero; in Unity the pivot
            // shifts the sprite's bounds.
            return new Sprite { texture = texture, rect = rect, bounds = new Bounds(Vector3.zero, rect.size / pixelsPerUnit) };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            textures = new Dictionary<string, Texture>(source.textures);
            scales = new Dictionary<string, Vector2>(source.scales);
        }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
        public void SetTextureScale(string name, Vector2 value) { scales[name] = value; }
        public Vector2 GetTextureScale(string name) { return scales.TryGetValue(name, out Vector2 v) ? v : Vector2.one; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] shared = { new Material { name = "Default" } };
        [NonSerialized] bool instanced;

        public Material sharedMaterial { get { return shared[0]; } set { shared = new[] { value }; instanced = false; } }

        /// <summary>Each renderer gets its own copies of its shared materials on first use.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced) shared = shared.Select(m => m == null ? null : new Material(m)).ToArray();
                instanced = true;
                return (Material[])shared.Clone();
            }
            set { shared = (Material[])value.Clone(); instanced = true; }
        }
        public Material material { get { return materials[0]; } set { materials = new[] { value }; } }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public bool flipX, flipY;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public float startWidth = 1, endWidth = 1;
        public Color startColor = Color.white, endColor = Color.white;
        Vector3[] points = new Vector3[2];

        public void SetPosition(int index, Vector3 position) { points[index] = position; }
        public Vector3 GetPosition(int index) { return points[index]; }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 0.5f;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        [NonSerialized] public bool isPlaying;
        /// <summary>
        /// No sound is played and isPlaying never turns back to false, unlike Unity, where it
        /// clears when the clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// The trigger name is ignored here; in Unity this sets the named trigger parameter on the
        /// animator.
        /// </summary>
        public void SetTrigger(string name) { }
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1, startSpeed = 5, startLifetime = 5;
        [NonSerialized] public bool isPlaying;
        public void Clear() { isPlaying = false; }
        public void Play() { isPlaying = true; }
    }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public float orthographicSize = 5f;
        public Color backgroundColor = Color.black;

        /// <summary>The enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            float w = rect.width * Screen.width, h = rect.height * Screen.height;
            float nx = (screen.x - rect.x * Screen.width) / w * 2 - 1;
            float ny = (screen.y - rect.y * Screen.height) / h * 2 - 1;
            return transform.position + transform.right * (nx * orthographicSize * w / h)
                + transform.up * (ny * orthographicSize) + transform.forward * screen.z;
        }

        public Ray ScreenPointToRay(Vector3 screen)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0)), transform.forward);
        }

        /// <summary>
        /// Renders nothing, unlike Unity's Camera.Render.
        /// </summary>
        public void Render() { }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class Application
    {
        /// <summary>Writes a blank 1x1 placeholder PNG: nothing is rendered here.</summary>
        public static void CaptureScreenshot(string path)
        {
            // Written at once, whereas Unity writes the screenshot at the end of the frame.
            File.WriteAllBytes(path, Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
        }
    }

    public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }

    public static class QualitySettings
    {
        public static ColorSpace activeColorSpace { get; set; } = ColorSpace.Linear;
    }

    public static class Debug
    {
        /// <summary>
        /// Fixed at true here; in Unity it is true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogException(Exception e)
        {
            Console.WriteLine(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace?.Split('\n').FirstOrDefault());
        }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftControl, RightControl, LeftShift, RightShift
    }

    /// <summary>Input that the host sets between frames; Down and Up hold for the one frame after a change.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        static readonly bool[] held = new bool[3], was = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), taps = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), heldNow = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly bool[] buttonDown = new bool[3], buttonUp = new bool[3];

        public static void SetMouseButton(int button, bool pressed) { held[button] = pressed; }
        public static void SetKey(KeyCode key, bool pressed) { if (pressed) keys.Add(key); else keys.Remove(key); }
        public static void TapKey(KeyCode key) { taps.Add(key); }
        public static void SetAxis(string name, float value) { axes[name] = value; }

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                buttonDown[i] = held[i] && !was[i];
                buttonUp[i] = !held[i] && was[i];
                was[i] = held[i];
            }
            down.Clear();
            down.UnionWith(taps);
            down.UnionWith(keys.Where(k => !heldNow.Contains(k)));
            heldNow.Clear();
            heldNow.UnionWith(keys);
            heldNow.UnionWith(taps);
            taps.Clear();
        }

        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return buttonDown[button]; }
        public static bool GetMouseButtonUp(int button) { return buttonUp[button]; }
        public static bool GetKey(KeyCode key) { return heldNow.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
    }

    /// <summary>
    /// Assets that the host registers under paths such as "Tiles/Floors/wood"; a registered
    /// GameObject is a prefab: it gets no messages and Find does not see it.
    /// </summary>
    public static class Resources
    {
        static readonly List<(string path, Object asset)> assets = new List<(string, Object)>();

        public static void Register(string path, params Object[] items)
        {
            foreach (Object item in items)
            {
                assets.Add((path.Trim('/'), item));
                if (item is GameObject go) Engine.MarkAsset(go);
            }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            return assets.FirstOrDefault(a => a.path == path.Trim('/') && type.IsInstanceOfType(a.asset)).asset;
        }

        /// <summary>What lies at the path (a sheet's sprites) or directly in the folder.</summary>
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type type)
        {
            string p = path.Trim('/');
            return assets.Where(a => (a.path == p || Folder(a.path) == p) && type.IsInstanceOfType(a.asset)).Select(a => a.asset).ToArray();
        }

        static string Folder(string path)
        {
            int i = path.LastIndexOf('/');
            return i < 0 ? string.Empty : path.Substring(0, i);
        }
    }
}

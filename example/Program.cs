// The host: loads a scene, then reads the player's input as commands, one a line (see README.md).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // Makes the invariant culture the default for every thread, so number parsing and
        // formatting in the game's own scripts use a dot as the decimal separator whatever the
        // machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        // The first argument names the scene; without one the game starts at MainMenu.
        Scenes.Load(args.Length > 0 ? args[0] : "MainMenu");
        // Load has already run one frame; this one more gives scripts awoken by then a Start, a
        // FixedUpdate and an Update before the first command is read.
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Words are split on single spaces with empty entries dropped, so "mouse 10   20"
            // gives mouse, 10 and 20; tabs are not separators.
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) continue;
            // A missing word, a bad number or key name, or an unknown command only prints "? "
            // with the line and the message, and the loop goes on.
            try { Run(w); }
            catch (Exception e) { Console.WriteLine("? " + line + ": " + e.Message); }
        }
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    public static void Run(string[] w)
    {
        switch (w[0])
        {
            case "mouse": Input.mousePosition = new Vector3(F(w[1]), F(w[2]), 0); break;
            case "press": Input.SetMouseButton(int.Parse(w[1]), true); break;
            case "release": Input.SetMouseButton(int.Parse(w[1]), false); break;
            // Key names go through Enum.Parse, which is case-sensitive here, so they must be
            // spelled as the KeyCode member is.
            case "key": Input.TapKey(Enum.Parse<KeyCode>(w[1])); break;
            case "hold": Input.SetKey(Enum.Parse<KeyCode>(w[1]), true); break;
            case "let": Input.SetKey(Enum.Parse<KeyCode>(w[1]), false); break;
            case "axis": Input.SetAxis(w[1], F(w[2])); break;
            // A count of zero or below runs no frame.
            case "frames": Engine.Frames(int.Parse(w[1])); break;
            case "click": Click(w[1], w[2], w.Length > 3 ? w[3] : null); break;
            case "show": Show(); break;
            default: throw new ArgumentException("unknown command");
        }
    }

    /// <summary>What a UI control's click does: a public method on a component of a live, active object.</summary>
    public static void Click(string target, string method, string arg)
    {
        string[] parts = target.Split('#');
        // "Name#2" picks the second active object called Name, in Engine.Objects order; no suffix
        // means the first, and #0 or a number past the count gives null and so the exception.
        int n = parts.Length > 1 ? int.Parse(parts[1]) : 1;
        GameObject go = Engine.Objects.Where(o => o.name == parts[0] && o.activeInHierarchy).ElementAtOrDefault(n - 1)
            ?? throw new ArgumentException("no active object " + target);
        foreach (Component c in go.GetComponents<Component>())
        {
            // Searches the components in order for a public method of that name taking no
            // parameter when arg is null and one parameter otherwise; the first match on the first
            // such component is the one called.
            MethodInfo m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
            if (m == null) continue;
            // The argument text is converted to the parameter's type, e.g. "2" becomes the int 2
            // for an int parameter; a type it can't be converted to throws.
            object[] a = arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
            // An exception inside the called method comes back wrapped in
            // TargetInvocationException, so Main prints the wrapper's message.
            m.Invoke(c, a);
            return;
        }
        throw new ArgumentException("no method " + method + " on " + target);
    }

    static void Show()
    {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
        // Only root objects start the listing; Show(Transform) walks down to their children.
        foreach (GameObject go in Engine.Objects.Where(o => o.transform.parent == null)) Show(go.transform, "");
    }

    static void Show(Transform t, string indent)
    {
        Vector3 p = t.position;
        string shows = string.Join(" ", t.gameObject.GetComponents<Component>().Select(Shows).Where(s => s != null));
        // A root Player at (1.5, -2) turned 90 degrees prints "Player (1.5, -2) 90" and then its
        // shows; "inactive" follows activeSelf, so children of an inactive parent are not marked.
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}{1} ({2:0.##}, {3:0.##}) {4:0.#}{5}{6}", indent, t.gameObject.name,
            p.x, p.y, t.eulerAngles.z, t.gameObject.activeSelf ? "" : " inactive", shows.Length > 0 ? " " + shows : ""));
        foreach (Transform child in t) Show(child, indent + "  ");
    }

    static string Shows(Component c)
    {
        // Tested before the general Renderer case, so a sprite renderer is reported by its sprite
        // name and flip rather than by a material texture.
        if (c is SpriteRenderer s) return s.sprite == null ? null : "sprite=" + s.sprite.name + (s.flipX ? " flipX" : "");
        // Line and trail renderers are left out, and a renderer without a material or main texture
        // adds nothing.
        if (c is Renderer r && !(c is LineRenderer) && !(c is TrailRenderer)) return r.sharedMaterial?.mainTexture == null ? null : "texture=" + r.sharedMaterial.mainTexture.name;
        // A disabled Text adds nothing to the line.
        if (c is Text x) return x.enabled ? "text=\"" + x.text + "\"" : null;
        if (c is RawImage i) return i.texture == null ? null : "image=" + i.texture.name;
        if (c is Image im) return im.sprite == null ? null : "image=" + im.sprite.name;
        return null;
    }
}

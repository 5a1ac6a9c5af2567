// Runs the app: loads the main scene, runs the engine's frame loop in real time and takes typed
// commands from standard input, one a line, one per frame:
//   type <path> <text> | click <path> | press <path> | call <path> <EngineComponent> <Method> [arg]
//   drag <path> <dx> <dy> | slide <path> <value> | net off|on | wait <seconds> | dump [path] | quit
// Objects are named by their hierarchy path, e.g. Canvas/Login/Bg/InputUser.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Drives the app from text commands, one per frame, and prints results and errors to standard
/// output.
/// </summary>
public static class Program
{
    /// <summary>
    /// Set by the quit command. Loop.Quit ends the main loop as well.
    /// </summary>
    static bool quit;

    static void Main()
    {
        // The scene builders must be registered before the first LoadScene, so that SampleScene
        // can be built.
        Scenes.Register();
        SceneManager.LoadScene("SampleScene");
        var input = new BlockingCollection<string>();
        // A background thread reads standard input and queues the lines, so the frame loop never
        // blocks on input. End of input queues quit, which ends a piped run.
        new Thread(() =>
        {
            for (string l; (l = Console.ReadLine()) != null;) input.Add(l);
            input.Add("quit");
        }) { IsBackground = true }.Start();
        while (!quit && !Loop.Quit)
        {
            // Real time is set again on every frame, because a wait command switches it off for
            // its run.
            Loop.RealTime = true;
            Loop.Step();
            // TryTake does not block, so frames keep running while no command is waiting, and at
            // most one command runs per frame.
            if (input.TryTake(out var line))
                try { Run(line.Trim()); }
                catch (Exception e) { Console.WriteLine("error: " + ((e as TargetInvocationException)?.InnerException ?? e).Message); }
        }
    }

    public static void Run(string line)
    {
        // Blank lines and lines starting with # are skipped, which lets a command file carry
        // comments.
        if (line == "" || line.StartsWith("#")) return;
        // Splits off only the first word, so the rest, including text with spaces, stays whole.
        var a = line.Split(' ', 2);
        string rest = a.Length > 1 ? a[1].Trim() : "";
        switch (a[0])
        {
            case "type":
                var p = rest.Split(' ', 2);
                var field = Active(p[0])?.GetComponent<InputField>();
                if (field == null) { Console.WriteLine("no input field at " + p[0]); return; }
                string text = p.Length > 1 ? p[1] : "";
                field.text = "";
                // The field passes through each prefix as keystrokes would produce it, so "ab"
                // sets "a" and then "ab". End-edit then fires once with the full text.
                for (int i = 1; i <= text.Length; i++) field.text = text.Substring(0, i);
                field.onEndEdit.Invoke(field.text);
                break;
            case "click": Send(rest, ExecuteEvents.pointerClickHandler); break;
            case "press": Send(rest, ExecuteEvents.pointerDownHandler); break;
            // Splitting into at most four parts keeps a space-containing argument intact.
            case "call": Call(rest.Split(' ', 4)); break;
            case "drag":
            case "slide":
                // A swipe over the object by (dx, dy), or a slider's handle moved to the value.
                var q = rest.Split(' ');
                var target = Active(q[0]);
                if (target == null) return;
                // One event serves begin, drag and end. For a slide the delta stays zero and the
                // value is set before the drag handlers run, so they read the new value.
                var e = new PointerEventData(EventSystem.current);
                if (a[0] == "drag") e.delta = new Vector2(float.Parse(q[1], CultureInfo.InvariantCulture), float.Parse(q[2], CultureInfo.InvariantCulture));
                ExecuteEvents.Execute(target, e, ExecuteEvents.beginDragHandler);
                if (a[0] == "slide") target.GetComponent<Slider>().value = float.Parse(q[1], CultureInfo.InvariantCulture);
                ExecuteEvents.Execute(target, e, ExecuteEvents.dragHandler);
                ExecuteEvents.Execute(target, e, ExecuteEvents.endDragHandler);
                break;
            // Any word other than "off" turns the network back on.
            case "net": Application.NetworkOff = rest == "off"; break;
            case "wait":
                Loop.RealTime = false;
                // Runs the given seconds of game time without real-time pacing, for example "wait
                // 2.5".
                Loop.RunFor(float.Parse(rest, CultureInfo.InvariantCulture));
                break;
            case "dump":
                // With no path, every active root of the loaded scenes is dumped. With a path,
                // that object is dumped even when it is inactive.
                foreach (var g in rest == "" ? Roots().Where(r => r.activeSelf) : new[] { Any(rest) }.Where(g => g != null))
                    foreach (var l in Lines(g, 0, rest != "")) Console.WriteLine(l);
                if (rest != "" && Any(rest) == null) Console.WriteLine("no object at " + rest);
                break;
            case "quit": quit = true; break;
            default: Console.WriteLine("unknown command: " + a[0]); break;
        }
    }

    /// <summary>
    /// Lists only the roots of those two scenes that are loaded; "scene" is the mini-game.
    /// </summary>
    static IEnumerable<GameObject> Roots() =>
        new[] { "SampleScene", "scene" }.Select(SceneManager.GetSceneByName).Where(s => s.isLoaded).SelectMany(s => s.GetRootGameObjects());

    /// <summary>An active object by path (GameObject.Find), else null with a message.</summary>
    static GameObject Active(string path)
    {
        // GameObject.Find sees only active objects. Any is asked only to tell an inactive object
        // apart from a missing one in the message.
        var g = GameObject.Find(path);
        if (g == null) Console.WriteLine((Any(path) == null ? "no object at " : "object not active: ") + path);
        return g;
    }

    /// <summary>An object by its full path from a root, active or not.</summary>
    static GameObject Any(string path)
    {
        // An inactive object is found by matching the root name and then walking the rest of the
        // path with Transform.Find. When several roots share the name, the first one holding the
        // path wins.
        var g = GameObject.Find(path);
        if (g != null) return g;
        var parts = path.Trim('/').Split('/', 2);
        return Roots().Where(r => r.name == parts[0])
            .Select(r => parts.Length == 1 ? r.transform : r.transform.Find(parts[1])).FirstOrDefault(t => t != null)?.gameObject;
    }

    static void Send<T>(string path, ExecuteEvents.EventFunction<T> f) where T : IEventSystemHandler
    {
        var g = Active(path);
        // Execute returns false when no component on the object handles the event, and that case
        // is reported.
        if (g != null && !ExecuteEvents.Execute(g, new PointerEventData(EventSystem.current), f))
            Console.WriteLine("nothing there takes it: " + path);
    }

    static void Call(string[] p)
    {
        if (p.Length < 3) { Console.WriteLine("call <path> <Component> <Method> [arg]"); return; }
        var g = Any(p[0]);
        if (g == null) { Console.WriteLine("no object at " + p[0]); return; }
        // Takes the first component whose short or full type name matches.
        var c = g.GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == p[1] || x.GetType().FullName == p[1]);
        if (c == null) { Console.WriteLine("no " + p[1] + " at " + p[0]); return; }
        // Only the engine's own components: the app's scripts are reached through the screen alone.
        if (!(c.GetType().Namespace ?? "").StartsWith("UnityEngine")) { Console.WriteLine("not an engine component: " + p[1]); return; }
        string arg = p.Length > 3 ? p[3] : null;
        // Overloads with the same name and a matching parameter count are tried in turn. The first
        // one whose parameter type the argument converts to is invoked, and only once.
        foreach (var m in c.GetType().GetMethods().Where(m => m.Name == p[2] && m.GetParameters().Length == (arg == null ? 0 : 1)))
        {
            object v = null;
            // A failed conversion, or a path that finds nothing, returns null and moves on to the
            // next overload.
            if (arg != null && (v = Parse(arg, m.GetParameters()[0].ParameterType)) == null) continue;
            m.Invoke(c, arg == null ? null : new[] { v });
            return;
        }
        Console.WriteLine("no method " + p[1] + "." + p[2] + (arg == null ? "()" : "(" + arg + ")"));
    }

    /// <summary>
    /// Strings pass through unchanged, paths become objects or components, and anything else goes
    /// through invariant-culture conversion, so "1.5" becomes a float. Every failure returns null.
    /// </summary>
    static object Parse(string s, Type t)
    {
        try
        {
            if (t == typeof(string) || t == typeof(object)) return s;
            if (t == typeof(GameObject)) return Any(s);
            if (typeof(Component).IsAssignableFrom(t)) return Any(s)?.GetComponent(t);
            return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }
        catch (Exception) { return null; }
    }

    /// <summary>The lines of an object's tree: name and what it shows. Left out: objects that show
    /// nothing (no graphic, input, button, ...) and hold
    /// nothing shown, and the insides of a switched-off canvas.</summary>
    static List<string> Lines(GameObject g, int depth, bool top)
    {
        string info = "";
        // Each component adds at most one tag, from the first case it matches. An Image shows its
        // sprite's name, or its fill only when it has no sprite.
        foreach (var c in g.GetComponents<Component>())
            switch (c)
            {
                case Canvas cv when !cv.enabled: info += " [canvas off]"; break;
                case Text t when t.text != "": info += " \"" + t.text.Replace("\n", "\\n") + "\""; break;
                case InputField f: info += " [input \"" + f.text + "\"]"; break;
                case Toggle tg: info += tg.isOn ? " [x]" : " [ ]"; break;
                case Button _: info += " [button]"; break;
                case Image i when i.sprite != null: info += " <" + i.sprite.name + ">"; break;
                case Image i when i.fillAmount < 1: info += " [fill " + i.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + "]"; break;
                case RawImage r when r.texture != null: info += " <texture " + (r.texture.name == "" ? "" : r.texture.name + " ") + r.texture.width + "x" + r.texture.height + ">"; break;
                case AudioSource a when a.isPlaying: info += " [playing " + a.clip.name + "]"; break;
                case Renderer _: info += " [model]"; break;
                case Slider s: info += " [slider " + s.value.ToString("0.00", CultureInfo.InvariantCulture) + "]"; break;
                case LayoutGroup _ when g.transform.localPosition != Vector3.zero: info += " [at " + g.transform.localPosition.x + "," + g.transform.localPosition.y + "]"; break;
                case VideoPlayer v when v.url != null: info += " [video " + System.IO.Path.GetFileName(v.url) + " " + v.frame + "/" + v.frameCount + (v.isPlaying ? " playing]" : "]"); break;
                case Camera cam: info += " [camera at " + g.transform.position + " size " + cam.orthographicSize.ToString("0.00", CultureInfo.InvariantCulture) + "]"; break;
                case LeftRight _: case UpDown _: info += " [at " + g.transform.position + "]"; break;
            }
        // Only the dumped object itself is marked inactive, because children are visited only when
        // they are active themselves.
        if (top && !g.activeInHierarchy) info += " (inactive)";
        var lines = new List<string>();
        // The children of a switched-off canvas are skipped, unless that canvas is the object
        // being dumped.
        if (!info.Contains("[canvas off]") || top)
            foreach (Transform ch in g.transform)
                if (ch.gameObject.activeSelf) lines.AddRange(Lines(ch.gameObject, depth + 1, false));
        // An object is listed when it has a tag, a listed child or a Graphic, or when it is the
        // dumped object. Indentation is two spaces per level, so a root's child starts with two
        // spaces.
        if (info != "" || lines.Count > 0 || top || g.GetComponent<Graphic>() != null) lines.Insert(0, new string(' ', 2 * depth) + g.name + info);
        return lines;
    }
}

// The start: dotnet run --project example -- [httpPort] [tcpPort] [prefsFile]
// It does the engine's part and no more: it makes the objects that live through every scene,
// registers the scenes, loads Login, runs the frames in real time, takes typed commands and
// prints the screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drives the game headless. A console loop feeds typed commands to Execute and runs a frame
/// whenever no command arrives within 15 ms. Commands reach objects by the same paths that Screen
/// prints.
/// </summary>
public class GameStart
{
    private readonly TextWriter _out;
    /// <summary>
    /// Real time since construction; every frame step is measured from it.
    /// </summary>
    private readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();
    /// <summary>
    /// Clock time of the previous frame, 0 before the first one.
    /// </summary>
    private double _last;

    /// <summary>
    /// Sets the proxy and the certificate file before any scene code runs, then registers the
    /// scenes, builds the persistent objects and loads Login, in that order. The certificate file
    /// is named per port: port 8080 gives holdem-server-8080.cer in the temp folder.
    /// </summary>
    public GameStart(int httpPort, int tcpPort, TextWriter output)
    {
        _out = output;
        Engine.HttpProxy = "https://127.0.0.1:" + httpPort;
        Engine.TrustedCertificateFile = Path.Combine(Path.GetTempPath(), "holdem-server-" + httpPort + ".cer");
        Scenes.Register();
        Scenes.Persistent(httpPort, tcpPort);
        Engine.LoadScene("Login");
    }

    public static int Main(string[] args)
    {
        // Ports default to 8080 and 8888; a non-numeric argument makes int.Parse throw before
        // anything starts.
        int httpPort = args.Length > 0 ? int.Parse(args[0]) : 8080;
        int tcpPort = args.Length > 1 ? int.Parse(args[1]) : 8888;
        if (args.Length > 2) Engine.PlayerPrefsPath = args[2];
        var game = new GameStart(httpPort, tcpPort, Console.Out);
        var lines = new BlockingCollection<string>();
        // Console.ReadLine blocks, so input is read on a background thread and handed over through
        // the collection. At end of input, CompleteAdding lets the loop below end once the last
        // command has been taken.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!lines.IsCompleted)
        {
            // TryTake waits at most 15 ms. A command is run if one arrives, and otherwise a frame
            // is run, so the game keeps ticking while the user is idle.
            if (lines.TryTake(out string command, 15))
            {
                if (!game.Execute(command)) break;
            }
            else game.Frame();
        }
        // Reached on quit or at end of input; the process exits with code 0 in both cases.
        Environment.Exit(0);
        return 0;
    }

    /// <summary>One frame, as long as the time since the last one.</summary>
    public void Frame()
    {
        double now = _clock.Elapsed.TotalSeconds;
        // The step is capped at 0.1 s: after a command that blocked for 2 s, the next frame still
        // advances only 0.1 s. The first frame measures from construction.
        Engine.Frame((float)Math.Min(now - _last, 0.1));
        _last = now;
    }

    public void Wait(float seconds)
    {
        // Runs frames about every 15 ms until the given seconds of real time pass: "wait 1.5"
        // gives roughly 100 frames.
        double end = _clock.Elapsed.TotalSeconds + seconds;
        while (_clock.Elapsed.TotalSeconds < end)
        {
            Thread.Sleep(15);
            Frame();
        }
    }

    /// <summary>Runs one typed command; false when the player quits.</summary>
    public bool Execute(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with # are skipped without an echo, so command scripts
        // can carry comments.
        if (line.Length == 0 || line.StartsWith("#")) return true;
        _out.WriteLine("> " + line);
        // Only the first space splits: "type _inputChat hello there" gives the command "type" and
        // the rest "_inputChat hello there".
        string[] words = line.Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
        try
        {
            switch (words[0])
            {
                case "quit": return false;
                // Parsed with the invariant culture, so "1.5" means the same under any locale.
                case "wait": Wait(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
                // One frame is run right after the load, so the loaded scene is stepped once
                // before the next command.
                case "scene": Engine.LoadScene(rest); Frame(); break;
                case "screen": Screen(); break;
                case "type": Type(rest); break;
                // Object prints a message and returns null when the input field cannot be found,
                // and ?. then skips Submit.
                case "submit": Object<TMP_InputField>(rest)?.Submit(); break;
                case "click": Click(rest); break;
                case "slide": Slide(rest); break;
                case "call": Call(rest); break;
                default: _out.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e)
        {
            // Any failure, such as a missing argument or a bad number, is printed and the loop
            // goes on. Exceptions thrown inside a method run by Call arrive wrapped in
            // TargetInvocationException, so the inner one is shown.
            _out.WriteLine("error: " + (e is TargetInvocationException t ? t.InnerException : e));
        }
        return true;
    }

    // ---- objects by path ----

    private static IEnumerable<(string path, GameObject go)> All()
    {
        // Depth-first over the scene roots, which are copied to a list before the walk.
        foreach (var entry in Children(Engine.Roots.ToList(), string.Empty)) yield return entry;
    }

    private static IEnumerable<(string path, GameObject go)> Children(List<GameObject> objects, string prefix)
    {
        // Names are counted per sibling list: a second "Card" under the same parent is "Card#2"
        // and a third is "Card#3". Equal names under different parents keep plain paths.
        var seen = new Dictionary<string, int>();
        foreach (GameObject go in objects)
        {
            seen[go.name] = seen.TryGetValue(go.name, out int n) ? n + 1 : 1;
            string path = prefix + go.name + (seen[go.name] > 1 ? "#" + seen[go.name] : string.Empty);
            yield return (path, go);
            var children = new List<GameObject>();
            foreach (Transform child in go.transform) children.Add(child.gameObject);
            foreach (var entry in Children(children, path + "/")) yield return entry;
        }
    }

    /// <summary>The objects whose path is the name or ends with it.</summary>
    private static List<(string path, GameObject go)> Matches(string name)
    {
        // A suffix match must start after a slash, so "Chair1/_posCard" finds
        // "Main/_chains/Chair1/_posCard", but "Card" never matches "_posCard".
        return All().Where(e => e.path == name || e.path.EndsWith("/" + name)).ToList();
    }

    private GameObject Find(string name)
    {
        var matches = Matches(name);
        // When a name is ambiguous but exactly one match is active in the hierarchy, that one
        // wins. Otherwise any ambiguity is reported with all the matching paths and null is
        // returned.
        if (matches.Count > 1 && matches.Count(e => e.go.activeInHierarchy) == 1) matches = matches.Where(e => e.go.activeInHierarchy).ToList();
        if (matches.Count == 1) return matches[0].go;
        if (matches.Count == 0) _out.WriteLine("no object: " + name);
        else _out.WriteLine("more than one object: " + string.Join(", ", matches.Select(e => e.path)));
        return null;
    }

    private T Object<T>(string name) where T : Component
    {
        GameObject go = Find(name);
        if (go == null) return null;
        // A found object without the component also yields null, with a message.
        T component = go.GetComponent<T>();
        if (component == null) _out.WriteLine(name + " has no " + typeof(T).Name);
        return component;
    }

    // ---- commands ----

    private void Type(string rest)
    {
        // The first word names the target and the rest is the text; with no text the field is set
        // empty. Scene objects take precedence, and only when no path matches is the name passed
        // to GUILayout.Type as a label.
        string[] parts = rest.Split(' ', 2);
        string text = parts.Length > 1 ? parts[1] : string.Empty;
        if (Matches(parts[0]).Count > 0)
        {
            TMP_InputField field = Object<TMP_InputField>(parts[0]);
            if (field != null) field.text = text;
        }
        else GUILayout.Type(parts[0], text);
        Frame();
    }

    private void Click(string name)
    {
        // A GUILayout button with this label is clicked only when no scene object path matches the
        // name.
        if (Matches(name).Count == 0 && GUILayout.Drawn.Any(c => c.Kind == "button" && c.Label == name))
        {
            GUILayout.Click(name);
            Frame();
            return;
        }
        GameObject go = Find(name);
        if (go == null) return;
        if (!go.activeInHierarchy)
        {
            _out.WriteLine("not shown: " + name);
            return;
        }
        Button button = go.GetComponent<Button>();
        // A non-interactable button gets a warning, and the pointer events below are still sent.
        if (button != null && !button.IsInteractable()) _out.WriteLine("not interactable: " + name);
        var data = new PointerEventData();
        // Down, up and click go in that order with one shared event data, to every matching
        // handler on the object, as a real tap would.
        foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
        foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
        foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
        Frame();
    }

    private void Slide(string rest)
    {
        // Expects "name value", e.g. "slide _betSlider 25"; a missing value throws, and Execute
        // prints the error.
        string[] parts = rest.Split(' ');
        Slider slider = Object<Slider>(parts[0]);
        if (slider != null) slider.value = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
        Frame();
    }

    private void Call(string rest)
    {
        string[] parts = rest.Split(' ');
        // The target is "Type.Method" followed by space-separated arguments, e.g. "call
        // PanelRBet.Slider" for the parameterless method; the type is matched by its simple name.
        string[] target = parts[0].Split('.');
        string[] args = parts.Skip(1).ToArray();
        // Takes the first component of that type on an active object, in root order.
        Component component = Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Component>())
            .FirstOrDefault(c => c.gameObject.activeInHierarchy && c.GetType().Name == target[0]);
        if (component == null)
        {
            _out.WriteLine("no live component: " + target[0]);
            return;
        }
        // Overloads are told apart only by argument count; the first public instance method with
        // that name and count is used.
        MethodInfo method = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == target[1] && m.GetParameters().Length == args.Length);
        if (method == null)
        {
            _out.WriteLine("no public method " + target[1] + " with " + args.Length + " arguments on " + target[0]);
            return;
        }
        // Each text argument is converted to its parameter's type with the invariant culture, so
        // "3" becomes the int 3 for an int parameter. A failed conversion throws and is printed.
        object[] values = method.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        object result = method.Invoke(component, values);
        // An IEnumerator result is started as a coroutine on that component instead of being
        // printed. Void methods give null and print nothing.
        if (result is System.Collections.IEnumerator routine && component is MonoBehaviour mb) mb.StartCoroutine(routine);
        else if (result != null) _out.WriteLine(result);
        Frame();
    }

    /// <summary>Every active object that shows something, one a line.</summary>
    public void Screen()
    {
        // Walks the tree in the same order and with the same paths that the commands accept, so
        // any printed path can be typed back.
        foreach (var (path, go) in All())
        {
            if (!go.activeInHierarchy) continue;
            var shown = new List<string>();
            TMP_InputField input = go.GetComponent<TMP_InputField>();
            if (input != null) shown.Add("[input] " + input.text);
            // Rich-text tags are stripped, so "<b>100</b>" prints as "100". Disabled or empty
            // texts are left out.
            foreach (TMP_Text text in go.GetComponents<TMP_Text>()) if (text.enabled && text.text != string.Empty) shown.Add(System.Text.RegularExpressions.Regex.Replace(text.text, "<[^>]+>", string.Empty));
            foreach (Text text in go.GetComponents<Text>()) if (text.enabled && text.text != string.Empty) shown.Add(text.text);
            Button button = go.GetComponent<Button>();
            if (button != null) shown.Add(button.interactable ? "[button]" : "[button, not interactable]");
            Slider slider = go.GetComponent<Slider>();
            if (slider != null) shown.Add("[slider " + slider.value + " in " + slider.minValue + ".." + slider.maxValue + "]");
            Image image = go.GetComponent<Image>();
            if (image != null && image.sprite != null) shown.Add("[image " + image.sprite.name + "]");
            SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.enabled && sprite.sprite != null) shown.Add("[sprite " + sprite.sprite.name + "]");
            // Objects that show nothing are not listed at all.
            if (shown.Count > 0) _out.WriteLine(path + ": " + string.Join(" ", shown));
        }
        // After the objects come the controls drawn through GUILayout, which have no object path.
        foreach (GUILayout.Control c in GUILayout.Drawn)
            _out.WriteLine("[gui " + c.Kind + "] " + c.Label + (c.Value != null ? ": " + c.Value : string.Empty));
    }
}

// The start: does the host's part through the engine stand-in. It registers the game's scenes
// (built in code in Scenes*.cs), starts the cloud-save stand-in, loads "Splash", runs the loop and
// takes typed commands on standard input in place of the touch screen, one a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        // The save folder comes from GAME_DATA, else a "save" folder under the current directory.
        Engine.DataPath = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Environment.CurrentDirectory, "save");
        var server = CloudServer.Start();
        // Must be set before any scene is loaded: Home builds its cloud URLs from CloudUrl when it
        // is built.
        Scenes.CloudUrl = server.BaseUrl;
        Scenes.Register();
        SceneManager.LoadScene("Splash");
        // Lets one second of game time pass after loading Splash, before the first command is
        // read.
        Engine.Advance(1f);
        string line;
        // Stops at the end of input or once something has requested a quit.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Blank lines and lines starting with # are skipped and not echoed.
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            // A failing command, including one with too few words, prints its message after "!"
            // and the loop carries on.
            try { Run(line.Trim()); }
            catch (Exception e) { Console.WriteLine("! " + e.Message); }
        }
        Application.Quit(); // the end of the input quits as `quit` does
        server.Stop();
        return 0;
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same under every locale.
    /// </summary>
    static float Seconds(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// One typed command.
    public static void Run(string line)
    {
        // Runs of spaces collapse, words past those a command reads are ignored, and a missing
        // word throws an index error that Main reports.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            // "tap Name" taps the named object. "tap List 2" taps the third Button under List,
            // counting inactive buttons.
            case "tap": Tap(w.Length > 2 ? Child(w[1], int.Parse(w[2])) : Find(w[1])); break;
            // Anything but "on" switches the toggle off; then one frame runs.
            case "toggle": Find(w[1]).GetComponent<Toggle>().isOn = w[2] == "on"; Engine.Frame(); break;
            // The key is down for exactly one frame and released in the next.
            case "key": Input.PressKey(Key(w[1])); Engine.Frame(); Input.ReleaseKey(Key(w[1])); Engine.Frame(); break;
            case "hold": Hold(Key(w[1]), Seconds(w[2])); break;
            case "gas": Hold(KeyCode.UpArrow, Seconds(w[1])); break;
            case "brake": Hold(KeyCode.DownArrow, Seconds(w[1])); break;
            case "drag": Drag(Seconds(w[1]), Seconds(w[2])); break;
            case "wait": Engine.Advance(Seconds(w[1])); break;
            case "show": Console.WriteLine(Show(Find(w[1])) + ", at " + Find(w[1]).transform.position); break;
            case "call": Call(w[1], w[2], w.Skip(3).ToArray()); Engine.Frame(); break;
            // "focus on" sends OnApplicationFocus with true, and anything else sends false.
            case "focus": Engine.Send("OnApplicationFocus", w[1] == "on"); Engine.Frame(); break;
            case "quit": Application.Quit(); break;
            default: Console.WriteLine("! commands: tap, toggle, drag, key, hold, gas, brake, wait, show, call, focus, quit"); break;
        }
    }

    static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

    /// <summary>
    /// The key stays down through every frame of the given time. One more frame after the release
    /// lets scripts see the key go up.
    /// </summary>
    static void Hold(KeyCode key, float seconds)
    {
        Input.PressKey(key);
        Engine.Advance(seconds);
        Input.ReleaseKey(key);
        Engine.Frame();
    }

    /// A finger drawn across the screen by (dx, dy) pixels over ten frames.
    static void Drag(float dx, float dy)
    {
        // Starts at the screen centre. For "drag 100 0" each of the ten moves adds (10, 0), ending
        // 100 px to the right.
        var at = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Input.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
        Engine.Frame();
        var step = new Vector2(dx / 10f, dy / 10f);
        for (int i = 0; i < 10; i++)
        {
            at += step;
            Input.SetTouches(new Touch { position = at, deltaPosition = step, phase = TouchPhase.Moved });
            Engine.Frame();
        }
        Input.SetTouches(new Touch { position = at, phase = TouchPhase.Ended });
        Engine.Frame();
    }

    /// <summary>
    /// Prefers an active object with the name, falls back to an inactive one, and throws if there
    /// is neither.
    /// </summary>
    public static GameObject Find(string name) =>
        Engine.SceneObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy)
        ?? Engine.SceneObjects.FirstOrDefault(g => g.name == name)
        ?? throw new ArgumentException("no object named " + name);

    /// <summary>
    /// Counts Buttons under the list, inactive ones included; ElementAt throws when the index is
    /// past the end.
    /// </summary>
    static GameObject Child(string list, int index) =>
        Find(list).GetComponentsInChildren<Button>(true).Select(b => b.gameObject).ElementAt(index);

    public static void Tap(GameObject go)
    {
        var button = go.GetComponent<Button>();
        // Inactive, buttonless or non-interactable objects are reported on the console instead of
        // throwing, and no frame runs.
        if (!go.activeInHierarchy || button == null || !button.interactable) { Console.WriteLine("! " + go.name + " can't be tapped now"); return; }
        button.onClick.Invoke();
        Engine.Frame();
    }

    public static string Show(GameObject go)
    {
        // Takes text from a legacy Text first, then a TextMeshProUGUI, then a 3D TextMeshPro.
        string text = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMeshProUGUI>()?.text ?? go.GetComponent<TextMeshPro>()?.text;
        return go.name + (go.activeInHierarchy ? " (active)" : " (inactive)") + (text != null ? ": " + text : "");
    }

    static void Call(string typeName, string method, string[] args)
    {
        // Searches only the game's assembly, matching either the full or the short type name.
        var type = typeof(GameManager).Assembly.GetTypes().FirstOrDefault(t => t.FullName == typeName || t.Name == typeName) ?? throw new ArgumentException("no component " + typeName);
        // Picks the first public method with that name and argument count; if none matches, First
        // throws.
        var m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .First(x => x.Name == method && x.GetParameters().Length == args.Length);
        // Instance methods run on the first live object of the type. Static methods need none.
        var target = m.IsStatic ? null : UnityEngine.Object.FindObjectOfType(type) ?? throw new ArgumentException("no " + typeName + " in the scenes");
        // Enum arguments are parsed by member name; others go through ChangeType with the
        // invariant culture, so "2.5" becomes a float 2.5.
        var values = m.GetParameters().Select((p, i) => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i])
            : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        var result = m.Invoke(target, values);
        // Only methods that return a value print a line, prefixed with "= ".
        if (m.ReturnType != typeof(void)) Console.WriteLine("= " + Convert.ToString(result, CultureInfo.InvariantCulture));
    }
}

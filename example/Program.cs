// The example host: starts the game on IntroScene, on the data folder given as its optional first
// argument (one device), and runs the frame loop on commands typed one a line
// (down/move/up X Y, wait S, click OBJECT METHOD, type OBJECT TEXT, slide OBJECT VALUE, drag OBJECT DX,
// show, quit).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>
    /// Each simulated step advances the game by one sixtieth of a second, so 60 frames make one
    /// second of game time.
    /// </summary>
    const float FrameTime = 1 / 60f;

    /// <summary>
    /// Scene builders are registered before the first load so that IntroScene resolves by name, and
    /// one frame runs before any command is read.
    /// </summary>
    public static void Start()
    {
        Scenes.Register();
        SceneManager.LoadScene("IntroScene");
        Host.Frame(FrameTime);
    }

    /// <summary>
    /// Parses with the invariant culture, so 1.5 reads the same in every locale; text that is not a
    /// number throws FormatException.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>
    /// Prints a note and returns null when no active object has the name; callers skip their action
    /// on null.
    /// </summary>
    static GameObject Find(string name)
    {
        GameObject g = GameObject.Find(name);
        if (g == null) { Console.WriteLine("no active object named " + name); }
        return g;
    }

    /// <summary>
    /// Sends a single touch with the given phase at screen coordinates x, y, then runs one frame so
    /// the game can read it.
    /// </summary>
    static void Touch(TouchPhase phase, string x, string y)
    {
        Host.SetTouches(new UnityEngine.Touch { phase = phase, position = new Vector2(Number(x), Number(y)) });
        Host.Frame(FrameTime);
    }

    // Runs one command; returns false on quit.
    public static bool Run(string line)
    {
        // Repeated spaces are dropped, so a blank or space-only line does nothing.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) { return true; }
        switch (words[0]) {
            case "down": Touch(TouchPhase.Began, words[1], words[2]); break;
            case "move": Touch(TouchPhase.Moved, words[1], words[2]); break;
            case "up": Touch(TouchPhase.Ended, words[1], words[2]); break;
            case "wait":
                // Runs S times 60 frames, rounded: wait 0.5 gives 30 frames, wait 0.01 rounds 0.6
                // up to 1, and zero or negative runs none.
                for (int i = (int)Math.Round(Number(words[1]) * 60); i > 0; i--) { Host.Frame(FrameTime); }
                break;
            case "click": Click(words[1], words[2]); break;
            case "type":
                GameObject field = Find(words[1]);
                // The text is the remaining words joined by single spaces, so runs of spaces in
                // the input collapse; no frame is run afterwards.
                if (field != null) { field.GetComponent<InputField>().text = string.Join(" ", words.Skip(2)); }
                break;
            case "slide":
                GameObject slider = Find(words[1]);
                if (slider != null) { slider.GetComponent<Slider>().value = Number(words[2]); }
                // The frame runs even when the slider was not found.
                Host.Frame(FrameTime);
                break;
            case "drag": Drag(words[1], Number(words[2])); break;
            case "show": Show(); break;
            case "quit": Host.Quit(); return false;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
        return true;
    }

    /// <summary>
    /// Looks through the object's MonoBehaviours in component order and calls the first public
    /// parameterless instance method with that name.
    /// </summary>
    static void Click(string name, string method)
    {
        GameObject g = Find(name);
        if (g == null) { return; }
        var target = g.GetComponents<MonoBehaviour>()
            .Select(c => new { c, m = c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes) })
            .FirstOrDefault(x => x.m != null);
        if (target == null) { Console.WriteLine(name + " has no button method " + method); return; }
        // An exception thrown inside the method is printed instead of ending the command loop, and
        // the frame runs either way.
        try { target.m.Invoke(target.c, null); } catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
        Host.Frame(FrameTime);
    }

    /// <summary>
    /// Plays a whole horizontal drag in one call: every begin, drag and end handler on the object
    /// gets the same event data with delta (dx, 0), then one frame runs.
    /// </summary>
    static void Drag(string name, float dx)
    {
        GameObject g = Find(name);
        if (g == null) { return; }
        var data = new PointerEventData { delta = new Vector2(dx, 0) };
        foreach (var h in g.GetComponents<IBeginDragHandler>()) { h.OnBeginDrag(data); }
        foreach (var h in g.GetComponents<IDragHandler>()) { h.OnDrag(data); }
        foreach (var h in g.GetComponents<IEndDragHandler>()) { h.OnEndDrag(data); }
        Host.Frame(FrameTime);
    }

    static void Show()
    {
        Console.WriteLine("scenes: " + string.Join(", ", Host.LoadedScenes.Where(s => s != "")));
        foreach (var g in Host.Objects.Where(o => o.activeInHierarchy)) {
            Text text = g.GetComponent<Text>();
            Slider slider = g.GetComponent<Slider>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) { Console.WriteLine("  " + g.name + ": " + text.text); }
            // Values print with up to two decimals in invariant form, so 0.333 of 1 shows as 0.33
            // of 1.
            if (slider != null) { Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0}: {1:0.##} of {2:0.##}", g.name, slider.value, slider.maxValue)); }
        }
        foreach (var label in Host.GuiLabels) { Console.WriteLine("  gui: " + label); }
    }

    public static void Main(string[] args)
    {
        if (args.Length > 0) { Host.SetPersistentDataPath(args[0]); }
        Start();
        string line;
        while ((line = Console.ReadLine()) != null) {
            // Echoes each command when input comes from a file or pipe, so the printed transcript
            // shows commands next to their output.
            if (Console.IsInputRedirected) { Console.WriteLine("> " + line); }
            if (!Run(line)) { return; }
        }
        Host.Quit();
    }
}

// The example host: the host's part of the game (what Unity does), no more. It registers each
// scene's builder, loads Splash, runs the player loop and reads the player's commands from
// standard input, one a line (see README.md).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Reads flag/value pairs, starts the scenes, then passes each line of standard input to
    /// Commands.Run and prints the echoed line and its result. It returns 0 once input runs out.
    /// </summary>
    public static int Main(string[] args)
    {
        string server = "http://127.0.0.1:5080/api/";
        string prefs = "game.prefs.json";
        // Arguments are read in pairs by stepping two at a time. An unrecognised flag skips its
        // value as well. A lone last argument is ignored because i + 1 must be in range: with
        // "--prefs a.json --x", prefs becomes a.json and "--x" is dropped.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--server") server = args[i + 1];
            else if (args[i] == "--prefs") prefs = args[i + 1];
        }

        Scenes.Start(server, prefs);
        string line;
        // ReadLine gives null at the end of input, which ends the loop and the program.
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with '#' are skipped without an echo, so a command
            // script can hold comments.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // A command that throws prints "error: " with the message, and the loop carries on
            // with the next line. One bad command does not end a script.
            try { Console.WriteLine(Commands.Run(line)); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        return 0;
    }
}

/// <summary>The player's hands and eyes: the typed commands of SCENES.md.</summary>
public static class Commands
{
    /// <summary>
    /// One frame at 60 frames per second, about 0.0167 s. Commands step this much after they act,
    /// so what they started is processed before the next command looks at the scene.
    /// </summary>
    const float Frame = 1f / 60f;

    /// <summary>
    /// The first word picks the command. list, wait, scene and key take no object. The rest take an
    /// object path as the second word and any remaining text as their argument: "click
    /// Canvas/Skills/Boost" looks up Canvas/Skills/Boost with an empty argument.
    /// </summary>
    public static string Run(string line)
    {
        // Splitting into at most two parts keeps the spaces inside the remainder, so "type" can
        // set text that contains spaces.
        string[] words = line.Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "list": return string.Join("\n", EngineHost.Roots.SelectMany(r => Paths(r.transform, "")));
            case "wait": EngineHost.Run(Float(rest)); return "";
            // The scene loads by name, and one frame is stepped before the active scene's name is
            // reported.
            case "scene": SceneManager.LoadScene(rest); EngineHost.Step(Frame); return "scene " + SceneManager.GetActiveScene().name;
            case "key": return Key(rest);
        }

        string[] parts = rest.Split(' ', 2);
        GameObject go = EngineHost.Find(parts[0]);
        // An object that is missing or inactive ends the command here, and no frame is stepped.
        if (go == null) return "no active object at " + parts[0];
        string arg = parts.Length > 1 ? parts[1] : "";
        string result;
        switch (words[0])
        {
            case "type":
                go.GetComponent<TMP_InputField>().text = arg;
                result = "";
                break;
            case "click":
                result = UIHost.Click(go) ? "clicked" : "not clickable (inactive or not interactable)";
                break;
            case "call":
                result = Call(go, arg);
                break;
            // drag presses at (0,0), drags to the given offset, runs for the optional third number
            // of seconds (0.5 by default) and releases at the offset. For example, "drag Canvas/X
            // 100 0 1" holds for 1 s and releases at (100,0).
            case "drag":
                string[] d = arg.Split(' ');
                Vector2 start = new Vector2(0, 0), end = new Vector2(Float(d[0]), Float(d[1]));
                UIHost.PointerDown(go, start);
                UIHost.Drag(go, end);
                EngineHost.Run(d.Length > 2 ? Float(d[2]) : 0.5f);
                UIHost.PointerUp(go, end);
                result = "";
                break;
            // show changes nothing, so it returns without stepping a frame.
            case "show":
                return Show(go);
            default:
                return "unknown command " + words[0];
        }
        // Every other object command steps one frame before returning, so its effects have run
        // before the next command.
        EngineHost.Step(Frame);
        return result;
    }

    static string Key(string rest)
    {
        // KEY may name several keys held together, joined by '+' (A+D paddles on both sides).
        string[] k = rest.Split(' ');
        // ToArray parses every key name before any key is pressed. One unknown name therefore
        // throws without leaving other keys held. Parsing ignores case, so "a+d" also works.
        KeyCode[] keys = k[0].Split('+').Select(name => (KeyCode)Enum.Parse(typeof(KeyCode), name, true)).ToArray();
        foreach (KeyCode key in keys) EngineHost.PressKey(key);
        EngineHost.Run(k.Length > 1 ? Float(k[1]) : Frame);
        foreach (KeyCode key in keys) EngineHost.ReleaseKey(key);
        EngineHost.Step(Frame);
        return "";
    }

    /// <summary>
    /// Handles "Component.Method [value]". It picks the first component whose short type name
    /// matches. It then picks the first public instance method with that name taking one parameter
    /// if a value was given, or none if not. The value is converted to that parameter's type with
    /// the invariant culture: "SkillController.ActivateBoosterSkill" calls the method with no
    /// arguments.
    /// </summary>
    static string Call(GameObject go, string arg)
    {
        string[] p = arg.Split(' ', 2);
        string[] cm = p[0].Split('.');
        Component target = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == cm[0]);
        if (target == null) return "no component " + cm[0];
        MethodInfo method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == cm[1] && m.GetParameters().Length == (p.Length > 1 ? 1 : 0));
        if (method == null) return "no method " + p[0];
        object[] values = p.Length > 1
            ? new[] { Convert.ChangeType(p[1], method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) }
            : new object[0];
        object returned = method.Invoke(target, values);
        // Invoking an iterator method only creates the enumerator, so it is started as a coroutine
        // on the component to run its body.
        if (returned is System.Collections.IEnumerator routine) ((MonoBehaviour)target).StartCoroutine(routine);
        return "called";
    }

    static string Show(GameObject go)
    {
        string s = $"{go.name}: active={go.activeInHierarchy}";
        TMP_Text text = go.GetComponent<TMP_Text>();
        if (text != null) s += $" text=\"{text.text}\"";
        TMP_InputField input = go.GetComponent<TMP_InputField>();
        if (input != null) s += $" text=\"{input.text}\" contentType={input.contentType}";
        Slider slider = go.GetComponent<Slider>();
        if (slider != null) s += " value=" + slider.value.ToString(CultureInfo.InvariantCulture);
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null) s += " isOn=" + toggle.isOn;
        TMP_Dropdown dropdown = go.GetComponent<TMP_Dropdown>();
        if (dropdown != null) s += " value=" + dropdown.value;
        Image image = go.GetComponent<Image>();
        if (image != null) s += " sprite=" + (image.sprite != null ? image.sprite.name : "none");
        Selectable selectable = go.GetComponent<Selectable>();
        if (selectable != null) s += " interactable=" + selectable.interactable;
        return s + " position=" + go.transform.position;
    }

    /// <summary>
    /// Walks depth-first and yields slash-joined paths such as "Canvas/Skills/Boost [button]". An
    /// object whose activeSelf is false is skipped along with its whole subtree.
    /// </summary>
    static System.Collections.Generic.IEnumerable<string> Paths(Transform t, string prefix)
    {
        if (!t.gameObject.activeSelf) yield break;
        string path = prefix + t.name;
        string marks = (t.GetComponent<Button>() != null ? " [button]" : "") + (t.GetComponent<TMP_InputField>() != null ? " [input]" : "");
        yield return path + marks;
        for (int i = 0; i < t.childCount; i++)
            foreach (string child in Paths(t.GetChild(i), path + "/")) yield return child;
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same whatever the machine's locale.
    /// </summary>
    static float Float(string s) => float.Parse(s, CultureInfo.InvariantCulture);
}

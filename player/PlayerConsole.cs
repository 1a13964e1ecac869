// The Unity player's part: boots the engine stand-in and the start scene, and runs the player's commands (tree, click, send ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerConsole
{
    /// <summary>
    /// Every message, listing and error from the commands goes to this writer.
    /// </summary>
    readonly TextWriter output;

    public PlayerConsole(TextWriter output) => this.output = output;

    public static void Boot()
    {
        // The host is reset before the start scene loads, and one frame then runs, so the scene
        // has advanced once before any command executes.
        EngineHost.Reset();
        GameStart.Load();
        EngineHost.Frame();
    }

    // Runs one command line; false on `quit`.
    public bool Execute(string line)
    {
        // Blank lines and lines whose first word starts with '#' do nothing and return true, so
        // the input loop keeps going.
        List<string> words = Split(line);
        if (words.Count == 0 || words[0].StartsWith("#"))
            return true;
        // The words after the command are joined again with single spaces; for click "Canvas/Play
        // Button" the words are click and Canvas/Play Button, and rest is Canvas/Play Button.
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "tree":
                Tree(rest);
                break;
            case "click":
                Click(rest);
                break;
            // Needs a path and a method; the fourth and later words become one argument, and
            // without them no argument is passed.
            case "send" when words.Count >= 3:
                Send(words[1], words[2], words.Count > 3 ? string.Join(" ", words.Skip(3)) : null);
                break;
            case "key" when words.Count == 2:
                // The key name is matched ignoring case, so space gives KeyCode.Space; one frame
                // follows the key down, and no key up is sent.
                if (Enum.TryParse(words[1], true, out KeyCode key))
                {
                    EngineHost.KeyDown(key);
                    EngineHost.Frame();
                }
                else
                    output.WriteLine("unknown key: " + words[1]);
                break;
            // A guard that fails, by word count or by a word Numbers rejects, falls to default, so
            // a bad number prints both "not a number" and "unknown command".
            case "touch" when words.Count == 3 && Numbers(words, out float[] point):
                // A touch is a press and a release at the same point, with a frame after each; z
                // is always 0.
                EngineHost.MouseDown(new Vector3(point[0], point[1], 0f));
                EngineHost.Frame();
                EngineHost.MouseUp(new Vector3(point[0], point[1], 0f));
                EngineHost.Frame();
                break;
            // Takes x and y of the start, then x and y of the end.
            case "drag" when words.Count == 5 && Numbers(words, out float[] ends):
                Drag(new Vector3(ends[0], ends[1], 0f), new Vector3(ends[2], ends[3], 0f));
                break;
            case "wait" when words.Count == 2 && Numbers(words, out float[] seconds):
                EngineHost.Run(seconds[0]);
                break;
            case "clock" when words.Count == 2 && Numbers(words, out float[] hours):
                // Offsets add up across calls and may be negative or fractional; clock 1.5 moves
                // the clock 90 minutes on.
                EngineHost.ClockOffset += TimeSpan.FromHours(hours[0]);
                break;
            case "prefs":
                Prefs(rest);
                break;
            case "quit":
                return false;
            default:
                output.WriteLine("unknown command: " + line.Trim());
                break;
        }
        return true;
    }

    // Words split at spaces; "double quotes" keep a name with spaces in one word.
    static List<string> Split(string line)
    {
        var words = new List<string>();
        var word = new System.Text.StringBuilder();
        bool quoted = false, started = false;
        // A quote toggles quoting and starts a word even if nothing follows it, so "" gives an
        // empty word, and a"b c"d gives the single word ab cd.
        foreach (char character in line.Trim())
        {
            if (character == '"')
            {
                quoted = !quoted;
                started = true;
            }
            else if (char.IsWhiteSpace(character) && !quoted)
            {
                if (started)
                    words.Add(word.ToString());
                word.Clear();
                started = false;
            }
            else
            {
                word.Append(character);
                started = true;
            }
        }
        // Keeps the last word; a quote left open runs to the end of the line.
        if (started)
            words.Add(word.ToString());
        return words;
    }

    /// <summary>
    /// Parses every word after the command with the invariant culture, so 0.5 reads the same in any
    /// locale; word i lands in numbers[i - 1], and the first bad word stops parsing.
    /// </summary>
    bool Numbers(List<string> words, out float[] numbers)
    {
        numbers = new float[words.Count - 1];
        for (int index = 1; index < words.Count; index++)
            if (!float.TryParse(words[index], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[index - 1]))
            {
                output.WriteLine("not a number: " + words[index]);
                return false;
            }
        return true;
    }

    /// <summary>
    /// Prints why and returns null both for a missing object and for one that is inactive itself or
    /// under an inactive parent.
    /// </summary>
    GameObject FindActive(string path)
    {
        GameObject found = EngineHost.Find(path);
        if (found == null)
            output.WriteLine("not found: " + path);
        else if (!found.activeInHierarchy)
            output.WriteLine("not active: " + path);
        else
            return found;
        return null;
    }

    void Tree(string path)
    {
        if (path.Length == 0)
        {
            // With no path, each root is printed; ToArray takes a copy of Roots before the walk.
            foreach (GameObject root in EngineHost.Roots.ToArray())
                PrintTree(root, 0);
            return;
        }
        GameObject start = FindActive(path);
        if (start != null)
            PrintTree(start, 0);
    }

    void PrintTree(GameObject gameObject, int depth)
    {
        // An object inactive itself is skipped with its whole subtree.
        if (!gameObject.activeSelf)
            return;
        // Each line reads like    Play [Image, Button] "Start" on <icon>: two spaces per depth,
        // components other than Transform, the first label of TMP_Text, Text or TextMesh with
        // newlines shown as \n, a toggle's state and a sprite name.
        string line = new string(' ', depth * 2) + gameObject.name;
        string[] names = gameObject.GetComponents<Component>().Where(component => !(component is Transform))
            .Select(component => component.GetType().Name).ToArray();
        if (names.Length > 0)
            line += " [" + string.Join(", ", names) + "]";
        string label = gameObject.GetComponent<TMP_Text>()?.text ?? gameObject.GetComponent<Text>()?.text ?? gameObject.GetComponent<TextMesh>()?.text;
        if (label != null)
            line += " \"" + label.Replace("\n", "\\n") + "\"";
        Toggle toggle = gameObject.GetComponent<Toggle>();
        if (toggle != null)
            line += toggle.isOn ? " on" : " off";
        Sprite sprite = gameObject.GetComponent<Image>()?.sprite ?? gameObject.GetComponent<SpriteRenderer>()?.sprite;
        if (sprite != null)
            line += " <" + sprite.name + ">";
        output.WriteLine(line);
        foreach (Transform child in gameObject.transform)
            PrintTree(child.gameObject, depth + 1);
    }

    void Click(string path)
    {
        GameObject target = FindActive(path);
        if (target == null)
            return;
        EngineHost.Click(target);
        EngineHost.Frame();
    }

    void Send(string path, string method, string argument)
    {
        // Unlike Click, the target is looked up without the active check.
        GameObject target = EngineHost.Find(path);
        if (target == null)
        {
            output.WriteLine("not found: " + path);
            return;
        }
        // The method's parameter type decides the conversion: enums are parsed ignoring case,
        // other types go through Convert.ChangeType, so 3 for an int parameter becomes 3; with no
        // parameter type found, any argument is dropped and null is sent.
        Type parameter = ParameterType(target, method);
        object value = null;
        if (argument != null && parameter != null)
        {
            try
            {
                value = parameter.IsEnum ? Enum.Parse(parameter, argument, true)
                    : Convert.ChangeType(argument, parameter, CultureInfo.InvariantCulture);
            }
            catch (Exception exception) when (exception is FormatException || exception is ArgumentException || exception is InvalidCastException)
            {
                output.WriteLine("bad argument for " + method + ": " + argument);
                return;
            }
        }
        target.SendMessage(method, value);
        EngineHost.Frame();
    }

    // The parameter type of the first component method of that name taking one parameter (null if none).
    static Type ParameterType(GameObject target, string method)
    {
        // DeclaredOnly with the walk up BaseType reaches private methods of base classes, which a
        // single GetMethods call on the derived type would not return; a matching method with no
        // parameters also ends the search and gives null.
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
            for (Type type = behaviour.GetType(); type != null; type = type.BaseType)
                foreach (MethodInfo candidate in type.GetMethods(flags))
                    if (candidate.Name == method && candidate.GetParameters().Length <= 1)
                        return candidate.GetParameters().FirstOrDefault()?.ParameterType;
        return null;
    }

    static void Drag(Vector3 from, Vector3 to)
    {
        // Ten moves with a frame after each; from (0,0) to (100,0) the pointer moves to 10, 20 and
        // so on up to 100, so the last move reaches the end before the release.
        const int moves = 10;
        EngineHost.MouseDown(from);
        EngineHost.Frame();
        for (int step = 1; step <= moves; step++)
        {
            EngineHost.MouseMove(Vector3.Lerp(from, to, step / (float)moves));
            EngineHost.Frame();
        }
        EngineHost.MouseUp(to);
        EngineHost.Frame();
    }

    void Prefs(string key)
    {
        // An empty key lists every pref; "no key" is printed only when a named key matches
        // nothing.
        bool any = false;
        foreach (KeyValuePair<string, object> pair in PlayerPrefs.All)
            if (key.Length == 0 || pair.Key == key)
            {
                // Values print with the invariant culture, so floats use a dot.
                output.WriteLine(pair.Key + " = " + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
                any = true;
            }
        if (!any && key.Length > 0)
            output.WriteLine("no key: " + key);
    }
}

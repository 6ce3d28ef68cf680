// The start: does the Unity player's part for the start scene, whose one object is GameEnter, and reads the
// user's input one line at a time (README). An optional argument names the folder for the game's saved data.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WellaVio;
using WellaVio.Game;
using Object = UnityEngine.Object;

/// <summary>
/// Drives the game from standard input, one command per line; commands that change the UI advance
/// the engine so their effects show before the next line.
/// </summary>
static class Program
{
    /// <summary>
    /// Sets up GameEnter and calls Engine.Frame once before reading any input. It then passes each
    /// non-blank line, split on spaces, to Run until input ends.
    /// </summary>
    static void Main(string[] args)
    {
        if (args.Length > 0) Application.persistentDataPath = args[0];
        new GameObject("GameEnter").AddComponent<GameEnter>();
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            try
            {
                Run(w);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine($"> cannot do '{line}': {e.Message}");
            }
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same on every locale, while "0,5" throws
    /// FormatException, which Main reports.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static T Control<T>(string name) where T : Component
    {
        T found = Object.FindObjectsOfType<T>().LastOrDefault(c => c.name == name);
        if (found == null) throw new ArgumentException($"no active {typeof(T).Name} {name}");
        return found;
    }

    static void Run(string[] w)
    {
        switch (w[0])
        {
            case "wait":
                Engine.Run(Number(w[1]));
                break;
            case "click":
                // A button name may hold spaces, so all words after the command are joined again.
                // The name matches either the object's own name or the text of any Text beneath
                // it, as in "click Play Again".
                string name = string.Join(" ", w.Skip(1));
                Button button = Object.FindObjectsOfType<Button>().LastOrDefault(b => b.interactable
                    && (b.name == name || b.GetComponentsInChildren<Text>().Any(t => t.text == name)));
                if (button == null) throw new ArgumentException($"no interactable button {name}");
                button.onClick.Invoke();
                break;
            case "slide":
                Control<Slider>(w[1]).value = Number(w[2]);
                break;
            case "toggle":
                // Any word other than "on" turns the toggle off.
                Control<Toggle>(w[1]).isOn = w[2] == "on";
                break;
            case "key":
                // Key names match case-insensitively, so "space" and "Space" both work; an unknown
                // name throws ArgumentException.
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                Engine.Frame();
                break;
            case "tilt":
                Input.acceleration = new Vector3(Number(w[1]), Number(w[2]), 0);
                break;
            case "screen":
                Screen();
                break;
            default:
                throw new ArgumentException("unknown command");
        }
        // click, slide and toggle get one Engine.Frame after the change, as key does inside its
        // case; wait, tilt and screen advance no frame here.
        if (w[0] == "click" || w[0] == "slide" || w[0] == "toggle") Engine.Frame();
    }

    /// <summary>Prints the active UI objects of each open page with their texts, then the rings and bubbles.</summary>
    static void Screen()
    {
        Console.WriteLine($"--- screen at {Time.time:F2} s ---");
        foreach (UIPanel page in Object.FindObjectsOfType<UIPanel>()) Print(page.transform, 0);
        foreach (RingController ring in Object.FindObjectsOfType<RingController>())
            Console.WriteLine($"ring at {(Vector2)ring.transform.position}{(ring.IsEnter ? " (on a peg)" : "")}");
        foreach (Bubble bubble in Object.FindObjectsOfType<Bubble>())
            Console.WriteLine($"bubble at {(Vector2)bubble.transform.position}");
        Console.WriteLine("---");
    }

    static void Print(Transform t, int depth)
    {
        // An inactive object hides its whole subtree, since its children are never visited.
        if (!t.gameObject.activeSelf) return;
        // GetComponentsInChildren also returns the components of descendants, so the filter keeps
        // only this object's own. Children are printed by the recursion, indented two more spaces.
        string what = string.Concat(t.gameObject.GetComponentsInChildren<Component>().Where(c => c.gameObject == t.gameObject).Select(Describe));
        Console.WriteLine(new string(' ', depth * 2) + t.name + what);
        foreach (Transform child in t) Print(child, depth + 1);
    }

    /// <summary>
    /// Components not listed here, and images without a sprite, add nothing to the line.
    /// </summary>
    static string Describe(Component c) => c switch
    {
        Text text => $" \"{text.text}\"",
        Slider slider => $" [slider {slider.value:0.##}]",
        Toggle toggle => $" [toggle {(toggle.isOn ? "on" : "off")}]",
        Button button => button.interactable ? " [button]" : " [button, disabled]",
        Image image => image.sprite != null ? $" [image {image.sprite.name}]" : "",
        _ => ""
    };
}

// Starts the game and plays Unity's part: reads the player's input from stdin, a command a line,
// runs the frames it needs, and prints what the game logs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Start(args.Contains("--online"));
        string line;
        // Reads one command per line until stdin ends or a line reads just quit, with or without
        // spaces around it.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Every word after the command is parsed as an invariant-culture float, and a word
            // that fails becomes NaN; so "tap 1.5 x" gives n = [1.5, NaN], numbers is false, and
            // the line is reported as unknown.
            float[] n = words.Skip(1).Select(word => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
            bool numbers = !n.Any(float.IsNaN);
            string command = words.Length == 0 ? "" : words[0];
            // Each command needs its exact count of arguments; "tap 1 2 3" matches no branch and
            // also gets the unknown-command message.
            if (command == "tap" && numbers && n.Length == 2)
            {
                Scenes.Tap(n[0], n[1]);
            }
            else if (command == "swipe" && numbers && n.Length == 4)
            {
                Scenes.Swipe(n[0], n[1], n[2], n[3]);
            }
            else if (command == "press" && words.Length == 2)
            {
                // The name is a single word taken as typed, so a name holding a space cannot be
                // pressed from here.
                Scenes.Press(words[1]);
            }
            else if (command == "wait" && numbers && n.Length == 1)
            {
                // Runs frames for S seconds at the engine's fixed step with no new input, since
                // each input command spends its input in its own frame.
                Engine.Run(n[0]);
            }
            else if (command == "show" && words.Length <= 2)
            {
                Show(words.Length == 2 ? words[1] : null);
            }
            else if (command != "")
            {
                Console.WriteLine("Unknown command: " + line.Trim() + " (tap X Y, swipe X1 Y1 X2 Y2, press NAME, wait S, show [NAME], quit)");
            }
        }
    }

    static void Show(string name)
    {
        // With no name, every root object is printed with its tree; with a name, only the object
        // GameObject.Find returns, or an empty array when it finds none.
        Transform[] tops = name == null
            ? UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToArray()
            : new[] { GameObject.Find(name)?.transform }.Where(t => t != null).ToArray();
        if (tops.Length == 0)
        {
            Console.WriteLine("No active object named " + name);
        }
        foreach (Transform top in tops)
        {
            Show(top, "");
        }
    }

    // Each active object with its position and what it shows.
    static void Show(Transform t, string indent)
    {
        // Returning here also skips all the children, so an inactive object hides its whole
        // subtree.
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        // The world position is cut to x and y for printing.
        List<string> shows = new List<string> { indent + t.gameObject.name, ((Vector2)t.position).ToString() };
        SpriteRenderer sprite = t.GetComponent<SpriteRenderer>();
        Image image = t.GetComponent<Image>();
        Text text = t.GetComponent<Text>();
        Toggle toggle = t.GetComponent<Toggle>();
        Selectable control = t.GetComponent<Selectable>();
        AudioSource[] sources = t.GetComponents<AudioSource>();
        SkeletonAnimation skeleton = t.GetComponent<SkeletonAnimation>();
        if (sprite != null && sprite.sprite != null)
        {
            // Alpha prints only when below 1, with at most one decimal.
            shows.Add("sprite " + sprite.sprite.name + (sprite.color.a < 1 ? " alpha " + sprite.color.a.ToString("0.#", CultureInfo.InvariantCulture) : ""));
        }
        if (image != null && image.sprite != null)
        {
            shows.Add("image " + image.sprite.name);
        }
        // Fill prints only when it is not exactly 1, with up to three decimals.
        if (image != null && image.fillAmount != 1)
        {
            shows.Add("fill " + image.fillAmount.ToString("0.###", CultureInfo.InvariantCulture));
        }
        if (text != null)
        {
            shows.Add("text \"" + text.text + "\"");
        }
        if (toggle != null)
        {
            shows.Add(toggle.isOn ? "on" : "off");
        }
        if (control != null && !control.interactable)
        {
            shows.Add("not interactable");
        }
        foreach (AudioSource source in sources.Where(s => s.isPlaying))
        {
            shows.Add("playing " + source.clip.name);
        }
        if (skeleton != null)
        {
            shows.Add("animation " + skeleton.AnimationName);
        }
        // Fields are joined by two spaces, and each level of depth indents two spaces more.
        Console.WriteLine(string.Join("  ", shows));
        for (int i = 0; i < t.childCount; i++)
        {
            Show(t.GetChild(i), indent + "  ");
        }
    }
}

// The example program: it does the engine's part (builds the scenes, runs 60 frames a game second)
// and reads one player command a line from standard input. See README.md for the commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        // Both the default for new threads and the current thread are set, so floats parse and
        // print with '.' on any machine locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The first argument, when given, replaces the default data folder under local application
        // data.
        string dataPath = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CubeGame");
        EngineHost.SetDataPath(dataPath);
        EngineHost.RegisterScene("Loader", Scenes.BuildLoader);
        EngineHost.RegisterScene("Game", Scenes.BuildGame);
        EngineHost.LoadFirstScene("Loader");

        string line;
        // The quit flag is checked before reading, so a quit ends the loop without waiting for
        // another line; end of input ends it too.
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with '#' are skipped, so command scripts can hold
            // comments.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Run(words);
        }
        EngineHost.Shutdown();
        return 0;
    }

    static void Run(string[] words)
    {
        // Words that don't parse become 0, so "wait abc" runs no time; a command given fewer
        // numbers than it reads throws.
        float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f).ToArray();
        switch (words[0])
        {
            case "key":
                // Key names ignore case, so "key w" gives KeyCode.W; an unknown name throws.
                EngineHost.PressKey(Enum.Parse<KeyCode>(words[1], true));
                EngineHost.RunFrame();
                break;
            case "swipe":
            case "touch":
                // "swipe" drives the mouse and "touch" drives touch input; both use the same
                // timing.
                bool mouse = words[0] == "swipe";
                Press(mouse, new Vector2(numbers[0], numbers[1]), true);
                // The press gets one frame inside Press, then is held for 0.1 s before the release
                // at the second point.
                EngineHost.RunSeconds(0.1f);
                Press(mouse, new Vector2(numbers[2], numbers[3]), false);
                EngineHost.RunFrame();
                break;
            case "click":
                if (!EngineHost.Click(words[1])) Console.WriteLine($"click {words[1]}: no active button or toggle");
                EngineHost.RunFrame();
                break;
            case "type":
                GameObject field = EngineHost.Find(words[1]);
                if (field != null && field.GetComponent<InputField>() != null) field.GetComponent<InputField>().text = string.Join(" ", words.Skip(2));
                else Console.WriteLine($"type {words[1]}: no input field");
                EngineHost.RunFrame();
                break;
            case "focus":
                EngineHost.Focus(words[1] == "on");
                EngineHost.RunFrame();
                break;
            case "network":
                EngineHost.NetworkOn = words[1] == "on";
                EngineHost.RunFrame();
                break;
            case "wait":
                EngineHost.RunSeconds(numbers[0]);
                break;
            case "show":
                Show(words[1]);
                break;
            case "status":
                Status();
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    /// <summary>
    /// Runs a frame only on the way down, so the press is seen before the hold; the caller runs the
    /// frame after the release.
    /// </summary>
    static void Press(bool mouse, Vector2 position, bool down)
    {
        if (mouse) EngineHost.Mouse(position, down); else EngineHost.Touch(position, down);
        if (down) EngineHost.RunFrame();
    }

    static void Show(string name)
    {
        GameObject go = EngineHost.Find(name);
        if (go == null)
        {
            Console.WriteLine($"show {name}: not found");
            return;
        }
        Transform t = go.transform;
        // The first of Text, TextMesh and InputField with text wins.
        string text = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMesh>()?.text ?? go.GetComponent<InputField>()?.text;
        Sprite sprite = go.GetComponent<Image>()?.sprite;
        AudioSource[] sources = go.GetComponents<AudioSource>();
        Console.WriteLine($"show {name} active={go.activeInHierarchy} pos={t.position} rot={t.eulerAngles} scale={t.localScale}"
            + (text == null ? string.Empty : $" text=\"{Flat(text)}\"")
            + (sprite == null ? string.Empty : $" sprite={sprite.name}")
            + (sources.Length == 0 ? string.Empty : " mute=" + string.Join(",", sources.Select(a => a.mute))));
    }

    static void Status()
    {
        LevelData level = LevelManager.Instance?.CurrentLevelData;
        // With no ReferenceManager, as in the loader scene, the player reports (0.0, 0.0, 0.0).
        Vector3 p = ReferenceManager.Instance != null ? ReferenceManager.Instance.Player.transform.position : Vector3.zero;
        MessageBoxFactory factory = MessageBoxFactory.Instance;
        // Only the first active box in this order is reported, by object name such as
        // "RateMessageBox".
        MessageBox open = factory == null ? null : new[] { factory.InfoMessageBox, factory.RateMessageBox, factory.SubscribeMessageBox, factory.QuitMessageBox,
            factory.SkinUnlockMessageBox, factory.LevelUnlockMessageBox, factory.AllLevelsUnlockMessageBox }.FirstOrDefault(b => b.gameObject.activeInHierarchy);
        string box = open == null ? "none" : $"{open.name}:\"{Flat(open.Text.text)}\"";
        Console.WriteLine($"status level={(level == null ? 0 : level.Number)} player=({p.x:F1}, {p.y:F1}, {p.z:F1}) box={box} input={(InputManager.Instance?.InputEnabled == true ? "on" : "off")} skin={DataManager.Instance?.GameData.SelectedSkin}");
    }

    /// <summary>
    /// Keeps every report on one output line.
    /// </summary>
    static string Flat(string text) => text.Replace("\n", "\\n");
}

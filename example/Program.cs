// The start: loads StartScene and GameScene on the engine stand-in, as the start menu's play would, then
// runs frames from commands typed one a line, and prints the screen as text after each.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Contains("--save-levels"))
        {
            SaveLevels();
            return;
        }
        int at = Array.IndexOf(args, "--prefs");
        Boot(at >= 0 && at + 1 < args.Length ? args[at + 1] : "playerprefs.txt");
        Console.Write(Show());
        for (string line; (line = Console.ReadLine()) != null;) Console.Write(Command(line));
    }

    // A new run of the player: the managers' scene and a frame for them to start, then the game.
    public static void Boot(string prefsPath)
    {
        Engine.Reset(prefsPath);
        Scenes.Register();
        SceneManager.LoadScene("StartScene");
        Engine.Frame();
        SceneManager.LoadScene("GameScene");
        Engine.Frame();
    }

    // The level generator, run on the scene's pairs list without starting a level.
    public static void SaveLevels()
    {
        GameScene game = Scenes.BuildGame();
        typeof(GameScene).GetMethod("SaveLevels", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, null);
    }

    public static string Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float[] n = words.Skip(1).Select(w => float.TryParse(w, out float f) ? f : float.NaN).ToArray();
        bool numbers = n.All(float.IsFinite);
        switch (words.FirstOrDefault())
        {
            case null:
                return "";
            case "tap" when numbers && n.Length == 2:
                Drag(n[0], n[1], n[0], n[1], 0);
                break;
            case "drag" when numbers && n.Length == 4:
                Drag(n[0], n[1], n[2], n[3], 10);
                break;
            case "click" when words.Length == 2:
                Button button = Engine.Objects.Where(o => o.name == words[1] && o.activeInHierarchy).Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null);
                if (button == null) return "no button " + words[1] + "\n";
                button.onClick.Invoke();
                Engine.Frame();
                break;
            case "wait" when numbers && n.Length == 1:
                for (int i = 0; i < Math.Round(n[0] * 60); i++) Engine.Frame();
                break;
            default:
                return "commands: tap X Y, drag X1 Y1 X2 Y2, click NAME, wait S\n";
        }
        return Show();
    }

    // Press, then move a step a frame, then release.
    static void Drag(float x1, float y1, float x2, float y2, int steps)
    {
        Input.mousePosition = new Vector3(x1, y1, 0);
        Input.Press();
        Engine.Frame();
        for (int i = 1; i <= steps; i++)
        {
            Input.mousePosition = new Vector3(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps, 0);
            Engine.Frame();
        }
        Input.Release();
        Engine.Frame();
    }

    // Each active object that draws, with its text and screen position; then what happened besides.
    public static string Show()
    {
        var screen = new StringBuilder();
        Camera camera = Camera.main;
        foreach (GameObject o in Engine.Objects.Where(o => camera != null && o.activeInHierarchy))
        {
            string text = o.GetComponent<Text>()?.text ?? o.GetComponent<TextMeshPro>()?.text ?? "";
            if (text == "" && o.GetComponent<SpriteRenderer>()?.sprite == null) continue;
            Vector3 p = camera.WorldToScreenPoint(o.transform.position);
            Transform parent = o.transform.parent;
            screen.Append(parent is null ? o.name : parent.name + "/" + o.name);
            screen.AppendLine((text == "" ? "" : " \"" + text + "\"") + $" ({p.x:0}, {p.y:0})");
        }
        Engine.Events.ForEach(e => screen.AppendLine("* " + e));
        Engine.Events.Clear();
        return screen.AppendLine("--").ToString();
    }
}

// Plays the game as a player would: the example's scenes on the engine stand-in, driven by its commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Player
{
    public readonly string Prefs = Path.GetTempFileName();
    public Dictionary<string, GameObject> Tiles;
    public Dictionary<string, Vector3> Home;

    static Player()
    {
        string folder = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(folder, "Assets"))) folder = Path.GetDirectoryName(folder);
        Directory.SetCurrentDirectory(folder);
    }

    public Player(string prefs = "FIRST_PLAY=1")
    {
        File.WriteAllText(Prefs, prefs);
        Restart();
    }

    // A new run of the player on the same prefs file.
    public void Restart()
    {
        Program.Boot(Prefs);
        Look();
    }

    // The tiles of the level just loaded, where they rest.
    public void Look()
    {
        Tiles = Engine.Objects.Where(o => o.name.StartsWith("moving_")).ToDictionary(o => o.GetComponentInChildren<TextMeshPro>().text);
        Home = Tiles.ToDictionary(t => t.Key, t => t.Value.transform.position);
    }

    public string Do(string command) => Program.Command(command);

    // By name, or by "parent/name".
    public static GameObject Find(string path)
    {
        string[] names = path.Split('/');
        return Engine.Objects.FirstOrDefault(o => o.name == names[^1] && (names.Length == 1 || o.transform.parent?.name == names[0]));
    }

    public static string Text(string path) => Find(path).GetComponent<Text>()?.text ?? Find(path).GetComponent<TextMeshPro>().text;

    public static string Pos(GameObject o)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(o.transform.position);
        return p.x + " " + p.y;
    }

    public static GameObject Slot(int index) => Engine.Objects.Where(o => o.name == "slot").ElementAt(index);

    // Five right pairs, then the decoy.
    public static string[][] Level(int level) => File.ReadAllLines($"Assets/Resources/Data/level_{level}.txt").Select(l => l.Split('-')).ToArray();

    public bool AtHome(string word) => Near(Tiles[word].transform.position, Home[word]);

    public bool InSlot(string word, int slot) => Near(Tiles[word].transform.position, Slot(slot).transform.position);

    static bool Near(Vector3 a, Vector3 b) => Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y) < 0.01;

    // One second of game time.
    public string Place(string word, int slot)
    {
        string screen = Do($"drag {Pos(Tiles[word])} {Pos(Slot(slot))}");
        return screen + Do("wait 0.8");
    }

    // Five seconds of game time, the alert gone.
    public string Pair(string first, string second) => Place(first, 0) + Place(second, 1) + Do("wait 3");

    public string Finish(int level) => string.Join("", Level(level).Take(5).Select(p => Pair(p[0], p[1]))) + Do("wait 1");

    public string TimeOut() => Do("wait 64");
}

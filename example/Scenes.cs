// The game's two scenes as the engine would load them, built from code: blank placeholder art, and each
// script given the fields and buttons that the scene sets in the editor.
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builders run by name when Engine loads a scene, after the unkept objects of the last scene are
/// gone; the new behaviours are woken in that same frame.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Must run before the first SceneManager.LoadScene, since the frame that loads a scene looks
    /// its name up here and fails on a name it lacks.
    /// </summary>
    public static void Register()
    {
        Engine.Scenes["StartScene"] = BuildStart;
        Engine.Scenes["GameScene"] = () => BuildGame();
    }

    // The managers kept across scenes; the start menu's own script is not part of this code.
    static void BuildStart()
    {
        GameObject audio = new GameObject("AudioPlay");
        audio.AddComponent<AudioSource>();
        // The clip fields are private, so reflection fills them, each with a placeholder clip
        // carrying the field's own name.
        AudioPlay audioPlay = audio.AddComponent<AudioPlay>();
        foreach (string clip in new[] { "clickClip", "wrongClip", "rightClip", "timeOutClip", "alertClip", "disappearClip" })
        {
            typeof(AudioPlay).GetField(clip, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(audioPlay, new AudioClip(clip));
        }
        // RewardAds marks its object kept in Awake, which runs in this same load frame, so it
        // outlives the GameScene load that follows.
        new GameObject("Ads").AddComponent<Ads>();
        new GameObject("AdmobRewardedAds").AddComponent<AdmobRewardedAds>();
        new GameObject("RewardAds").AddComponent<RewardAds>();
    }

    /// <summary>
    /// Returns the GameScene so SaveLevels can call into it with no frame run; Engine.Prefab takes
    /// each original and its children out of the scene, so only Instantiate copies appear.
    /// </summary>
    public static GameScene BuildGame()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        GameScene game = new GameObject("GameScene").AddComponent<GameScene>();
        game.frameEmptyPrefab = Engine.Prefab(Art("slot", 300, 100));
        // The collider lets a tile be hit, and its word sits in a TextMeshPro child at the tile's
        // centre.
        GameObject tile = Art("tile", 300, 100);
        tile.AddComponent<BoxCollider2D>();
        Tmp("text", tile, 0, "");
        game.frameMovableFrefab = Engine.Prefab(tile);
        game.frameFocusPrefab = Engine.Prefab(Art("focus", 300, 100));
        GameObject alertArt = Art("alert", 600, 400);
        Alert alert = alertArt.AddComponent<Alert>();
        // Both faces start hidden, and Instantiate keeps activeSelf, so a fresh alert copy shows
        // neither face.
        alert.smileSpr = Hidden(Art("smile", 100, 100, alertArt, 0, 1));
        alert.crySpr = Hidden(Art("cry", 100, 100, alertArt, 0, 1));
        alert.txtPro = Tmp("text", alertArt, -0.5f, "");
        game.frameAlertFrefab = Engine.Prefab(alertArt);
        game.frameBgBlurPrefab = Engine.Prefab(Art("blur", 100, 100));
        GameObject panel = Art("panel", 800, 1000);
        GameEnd end = panel.AddComponent<GameEnd>();
        end.txtProTitle = Tmp("title", panel, 3.5f, "WELL DONE !");
        end.txtProLevel = Tmp("level", panel, 1.5f, "");
        end.txtProSecBonus = Tmp("bonus", panel, 0.5f, "");
        end.homeSpr = PanelButton("home", panel, -3);
        end.rateSpr = PanelButton("rate", panel, -1);
        // Next and retry share the spot at x 3; with video they start hidden, so a fresh panel
        // copy shows only home and rate.
        end.videoSpr = Hidden(PanelButton("video", panel, 1));
        end.nextSpr = Hidden(PanelButton("next", panel, 3));
        end.retrySpr = Hidden(PanelButton("retry", panel, 3));
        game.frameGEFrefab = Engine.Prefab(panel);
        // Both fields hold the same TextAsset; the path is relative, so the program must run from
        // the folder that holds Assets.
        game.textAsset = game.textAssetFull = new TextAsset(File.ReadAllText("Assets/Data/pairs.txt"));

        GameFace face = new GameObject("GameFace").AddComponent<GameFace>();
        face.txtTimer = Label("timer", null, -3.9f, 8.9f, "60");
        face.txtLevel = Label("level", null, 0, 8.9f, "");
        face.txtCount = Label("count", null, 3.9f, 8.9f, "");
        Label("help", null, 4.5f, -8.8f, "HELP").gameObject.AddComponent<Button>().onClick.AddListener(face.BtnHelp);
        // Close is a child of the hidden guide, so it is inactive, and the click command cannot
        // find it, until the guide is shown.
        face.canvasGuide = Hidden(Label("guide", null, 0, 2, "GUIDE: drag two words that make one word into the two slots").gameObject);
        Label("close", face.canvasGuide, 0, -3, "CLOSE").gameObject.AddComponent<Button>().onClick.AddListener(face.BtnClose);
        face.canvasLevel = Hidden(new GameObject("levels"));
        face.scrollView = Child("scrollView", face.canvasLevel, 0, 0);
        face.scrollView.AddComponent<ScrollRect>();
        face.levelContent = Child("content", face.scrollView, 0, 7);
        // Level i sits at column i % 4 and row i / 4 under content: i = 5 gives x = -3.6 + 2.4 =
        // -1.2 and y = -1.2, below content's own y of 7.
        for (int i = 0; i < Common.MAX_LEVEL; i++)
        {
            // four to a row: a number as child 0 and a lock as child 1
            GameObject button = Child("level" + (i + 1), face.levelContent, -3.6f + 2.4f * (i % 4), -1.2f * (i / 4));
            button.AddComponent<Button>();
            Label("number", button, 0, 0, "");
            Child("lock", button, 0, 0);
        }
        return game;
    }

    /// <summary>
    /// A null parent leaves a root object, whose local position is its world position.
    /// </summary>
    static GameObject Child(string name, GameObject parent, float x, float y)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.parent = parent?.transform;
        gameObject.transform.localPosition = new Vector3(x, y, 0);
        return gameObject;
    }

    /// <summary>
    /// Show prints only objects with a sprite or text, so this placeholder sprite is what makes an
    /// art object appear there.
    /// </summary>
    static GameObject Art(string name, float width, float height, GameObject parent = null, float x = 0, float y = 0)
    {
        GameObject gameObject = Child(name, parent, x, y);
        gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite(name, width, height);
        return gameObject;
    }

    static GameObject Tmp(string name, GameObject parent, float y, string text)
    {
        GameObject gameObject = Child(name, parent, 0, y);
        gameObject.AddComponent<TextMeshPro>().text = text;
        return gameObject;
    }

    static Text Label(string name, GameObject parent, float x, float y, string text)
    {
        Text label = Child(name, parent, x, y).AddComponent<Text>();
        label.text = text;
        return label;
    }

    // GameEnd finds these by name through the tap test.
    static GameObject PanelButton(string name, GameObject panel, float x)
    {
        GameObject button = Art(name, 150, 150, panel, x, -3);
        button.AddComponent<BoxCollider2D>();
        button.GetComponent<SpriteRenderer>().sortingOrder = Common.A_ORDER + 1;
        return button;
    }

    static GameObject Hidden(GameObject gameObject)
    {
        // An inactive object's behaviours stay in the wake queue and get no Awake, Start or Update
        // until it and its parents are active.
        gameObject.SetActive(false);
        return gameObject;
    }
}

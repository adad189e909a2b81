// Stand-in for the Unity engine's components and services, not the engine: camera, screen, pointer,
// the tap test, sprites, sound, logs, prefs, resources and scene loading, as the scripts call them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    // Orthographic, at the origin.
    public class Camera : Component
    {
        public float orthographicSize = 5;

        public static Camera main => Engine.objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        float UnitsPerPixel => orthographicSize * 2 / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel, (p.y - Screen.height / 2f) * UnitsPerPixel, p.z);

        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(p.x / UnitsPerPixel + Screen.width / 2f, p.y / UnitsPerPixel + Screen.height / 2f, p.z);
    }

    // The host sets the size.
    public static class Screen
    {
        public static int width = 1080, height = 1920;
    }

    // The host moves the pointer and presses or releases the button; each counts for the next frame.
    public static class Input
    {
        public static Vector3 mousePosition;
        static bool down, up, pressNext, releaseNext;

        public static void Press() => pressNext = true;

        public static void Release() => releaseNext = true;

        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        internal static void NextFrame()
        {
            down = pressNext;
            up = releaseNext;
            pressNext = releaseNext = false;
        }
    }

    public struct RaycastHit2D
    {
        public Transform transform { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.transform != null;
    }

    public static class Physics2D
    {
        /// <summary>
        /// The point test the scripts use: the active object with a BoxCollider2D whose sprite box holds the
        /// point, the highest sortingOrder where several do. The direction is not followed.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var hit = new RaycastHit2D();
            int order = int.MinValue;
            foreach (GameObject gameObject in Engine.objects.Where(o => o.activeInHierarchy && o.GetComponent<BoxCollider2D>() != null))
            {
                SpriteRenderer renderer = gameObject.GetComponent<SpriteRenderer>();
                Vector3 centre = gameObject.transform.position, scale = gameObject.transform.lossyScale;
                if (renderer?.sprite == null || renderer.sortingOrder <= order) continue;
                if (Mathf.Abs(origin.x - centre.x) * 200 <= renderer.sprite.rect.width * Mathf.Abs(scale.x)
                    && Mathf.Abs(origin.y - centre.y) * 200 <= renderer.sprite.rect.height * Mathf.Abs(scale.y))
                {
                    hit.transform = gameObject.transform;
                    order = renderer.sortingOrder;
                }
            }
            return hit;
        }
    }

    public class BoxCollider2D : Component
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public int sortingOrder;
    }

    // Blank placeholder art: a size in pixels, 100 pixels a unit.
    public class Sprite : Object
    {
        public Sprite(string name, float width, float height)
        {
            this.name = name;
            rect = new Rect(0, 0, width, height);
        }

        public Rect rect { get; }
    }

    // Blank placeholder sound: playing it reports its name.
    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip) => Engine.Report("sound " + clip.name);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;

        public string text { get; }
    }

    public class SerializeField : Attribute
    {
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        public static int targetFrameRate;

        public static void OpenURL(string url) => Engine.Report("open " + url);
    }

    // Ints kept in a plain text file, one key=value a line, whose path the host gives.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        static string path;

        internal static void Load(string file)
        {
            path = file;
            ints.Clear();
            if (!File.Exists(file)) return;
            foreach (string[] pair in File.ReadAllLines(file).Select(l => l.Split('=')).Where(p => p.Length == 2))
            {
                ints[pair[0]] = int.Parse(pair[1]);
            }
        }

        public static bool HasKey(string key) => ints.ContainsKey(key);

        public static int GetInt(string key) => ints.TryGetValue(key, out int value) ? value : 0;

        public static void SetInt(string key, int value) => ints[key] = value;

        public static void Save() => File.WriteAllLines(path, ints.Select(p => p.Key + "=" + p.Value));
    }

    // Text assets under Assets/Resources of the working folder.
    public static class Resources
    {
        public static Object Load(string path)
        {
            string file = Path.Combine("Assets", "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } : null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Loads at the start of the next frame, by the builder the host registered under that name.
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}

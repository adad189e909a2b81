// Stand-in for the Unity engine's player loop, not the engine: the host steps frames of game time and
// this runs Awake, Start and Update, coroutines, tweens, Destroy and scene loads on them. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;

namespace UnityEngine
{
    public static class Engine
    {
        public const double FrameTime = 1.0 / 60;
        public static double time;

        // Scene builders by the names SceneManager.LoadScene is given; the host registers them.
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        // What a player would see or hear outside the scene: sounds, addresses, ads, scene loads, exceptions.
        public static readonly List<string> Events = new List<string>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> awakeQueue = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Tweener> tweens = new List<Tweener>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Action> posted = new List<Action>();
        internal static string pendingScene;

        public static IEnumerable<GameObject> Objects => objects;

        /// <summary>
        /// Starts over as a new run of the player: no object, no pending work, the prefs read from the file.
        /// </summary>
        public static void Reset(string prefsPath)
        {
            foreach (GameObject gameObject in objects.ToList()) Kill(gameObject);
            foreach (var list in new System.Collections.IList[] { awakeQueue, coroutines, tweens, destroyQueue, posted, Events }) list.Clear();
            pendingScene = null;
            time = 0;
            Input.NextFrame();
            PlayerPrefs.Load(prefsPath);
            GoogleMobileAds.Api.RewardBasedVideoAd.instance = null;
            UnityEngine.Advertisements.Advertisement.initialized = false;
        }

        /// <summary>
        /// Keeps an original for Instantiate only: it leaves the scene, so it is neither woken, updated nor tapped.
        /// </summary>
        public static GameObject Prefab(GameObject original)
        {
            objects.Remove(original);
            awakeQueue.RemoveAll(b => b.gameObject == original);
            foreach (Transform child in original.transform.children) Prefab(child.gameObject);
            return original;
        }

        public static void Report(string what) => Events.Add(what);

        // Runs an action at the start of the next frame, as a service's callback would arrive.
        public static void Post(Action action) => posted.Add(action);

        public static void Frame()
        {
            time += FrameTime;
            Input.NextFrame();
            if (pendingScene != null) LoadPending();
            AwakePending();
            List<Action> actions = posted.ToList();
            posted.Clear();
            actions.ForEach(Guard);
            List<MonoBehaviour> behaviours = objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.awoken).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour && behaviour.gameObject.activeInHierarchy) Call(behaviour, "Update");
            }
            foreach (Coroutine coroutine in coroutines.ToList()) coroutine.Step();
            coroutines.RemoveAll(c => c.done);
            foreach (Tweener tweener in tweens.ToList()) tweener.Step();
            tweens.RemoveAll(t => t.done);
            FlushDestroy();
        }

        internal static void Destroy(Object obj) => destroyQueue.Add(obj);

        internal static void AwakePending()
        {
            foreach (MonoBehaviour behaviour in awakeQueue.ToList())
            {
                if (!behaviour.gameObject.activeInHierarchy) continue;
                awakeQueue.Remove(behaviour);
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
        }

        // An exception is logged and the frame goes on, as in the engine.
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = (e as TargetInvocationException)?.InnerException ?? e;
                Console.Error.WriteLine(inner);
                Report("exception " + inner.GetType().Name + " " + inner.Message);
            }
        }

        static void Call(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method != null) Guard(() => method.Invoke(behaviour, null));
        }

        static void LoadPending()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject gameObject in objects.ToList())
            {
                Transform root = gameObject.transform;
                while (!(root.parent is null)) root = root.parent;
                if (!root.gameObject.kept) Kill(gameObject);
            }
            Scenes[name]();
            Report("scene " + name + " loaded");
            AwakePending();
            FlushDestroy();
        }

        static void FlushDestroy()
        {
            List<Object> queue = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (Object obj in queue)
            {
                if (obj is GameObject gameObject) Kill(gameObject);
                else if (obj is Component component)
                {
                    component.destroyed = true;
                    component.gameObject.components.Remove(component);
                }
            }
        }

        static void Kill(GameObject gameObject)
        {
            if (gameObject.destroyed) return;
            gameObject.destroyed = true;
            gameObject.components.ForEach(c => c.destroyed = true);
            objects.Remove(gameObject);
            gameObject.transform.parent?.children.Remove(gameObject.transform);
            foreach (Transform child in gameObject.transform.children.ToList()) Kill(child.gameObject);
        }
    }
}

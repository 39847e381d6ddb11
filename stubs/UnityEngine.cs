// Stand-in for the Unity engine, which no registry serves: written from the calls that the game's
// scripts make, with the player loop that Unity runs. No renderer and no sound device.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            Player.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        /// <summary>
        /// Only the flag changes; this stub calls no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => Player.objects.Find(o => o.activeSelf && o.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }

        public void Invoke(string methodName, float time) => Player.timers.Add((this, methodName, Player.time + time));

        public void StartCoroutine(IEnumerator routine) => Player.Resume(routine);

        public void StopCoroutine(IEnumerator routine) => Player.coroutines.RemoveAll(c => c.routine == routine);
    }

    // The host's side of the player: the scene list, the frame loop, key presses and Quit.
    public static class Player
    {
        public const float FrameTime = 1f / 64;
        public static readonly List<System.Action> Scenes = new();
        public static int LoadedScene { get; private set; }
        public static bool HasQuit { get; internal set; }

        internal static readonly List<GameObject> objects = new();
        internal static readonly List<(MonoBehaviour owner, string method, float due)> timers = new();
        internal static readonly List<(IEnumerator routine, float due, int frame)> coroutines = new();
        internal static readonly HashSet<KeyCode> pressed = new();
        internal static float time;
        internal static int sceneToLoad = -1;
        private static int frame;

        public static void Start(int scene)
        {
            HasQuit = false;
            Time.timeScale = 1;
            Load(scene);
        }

        public static void Press(KeyCode key) => pressed.Add(key);

        public static void Run(float seconds)
        {
            for (int i = Mathf.CeilToInt(seconds / FrameTime); i > 0 && !HasQuit; i--)
            {
                Frame();
            }
        }

        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                coroutines.Add((routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0), frame));
            }
        }

        private static void Frame()
        {
            Input.down.UnionWith(pressed);
            pressed.Clear();
            // Each frame advances a fixed 1/64 s times timeScale, unlike Unity, where deltaTime
            // follows the real frame time.
            Time.deltaTime = FrameTime * Time.timeScale;
            time += Time.deltaTime;
            MonoBehaviour[] running = objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToArray();
            foreach (MonoBehaviour behaviour in running.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in running.Where(b => b.enabled && b.gameObject.activeSelf))
            {
                behaviour.Call("Update");
            }
            foreach (var timer in timers.Where(t => t.due <= time).ToArray())
            {
                timers.Remove(timer);
                timer.owner.Call(timer.method);
            }
            foreach (var coroutine in coroutines.Where(c => c.due <= time && c.frame < frame).ToArray())
            {
                coroutines.Remove(coroutine);
                Resume(coroutine.routine);
            }
            Input.down.Clear();
            frame++;
            if (sceneToLoad >= 0)
            {
                Load(sceneToLoad);
            }
        }

        private static void Load(int scene)
        {
            sceneToLoad = -1;
            // Objects are dropped without any OnDestroy call, unlike Unity, which calls OnDestroy
            // on the objects that a scene load destroys.
            objects.Clear();
            timers.Clear();
            coroutines.Clear();
            LoadedScene = scene;
            Scenes[scene]();
        }
    }
}

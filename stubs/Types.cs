// Stand-in for the Unity engine, which no registry serves: the types that the game's scripts call,
// written from those calls. No renderer, no sound device: an AudioSource prints the clip it plays.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1, 0, 0, 1);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = System.Math.Clamp(t, 0, 1);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

    public static class Mathf
    {
        public static float MoveTowards(float current, float target, float maxDelta)
        {
            return System.Math.Abs(target - current) <= maxDelta ? target : current + System.Math.Sign(target - current) * maxDelta;
        }

        public static float Min(float a, float b) => System.Math.Min(a, b);

        public static int Max(int a, int b) => System.Math.Max(a, b);

        public static int RoundToInt(float f) => (int)System.Math.Round(f);

        public static int CeilToInt(float f) => (int)System.Math.Ceiling(f);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>
        /// NextDouble never returns 1, so this stub's value stays below 1, unlike Unity's
        /// Random.value, which can return 1.
        /// </summary>
        public static float value => (float)generator.NextDouble();

        public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);

        public static void InitState(int seed) => generator = new System.Random(seed);
    }

    public enum KeyCode
    {
        Space = 32
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
    }

    public static class Application
    {
        public static void Quit() => Player.HasQuit = true;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new();

        /// <summary>
        /// This stub stores any parameter name without an animator controller, unlike Unity, which
        /// sets only parameters the controller defines and warns about others.
        /// </summary>
        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => System.Console.WriteLine($"AudioSource plays {clip.name}");
    }

    public class WaitForSeconds(float seconds)
    {
        internal readonly float seconds = seconds;
    }

    public class SerializeField : System.Attribute
    {
    }

    public class ContextMenu(string itemName) : System.Attribute
    {
    }

    public class AddComponentMenu(string menuName) : System.Attribute
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Player.sceneToLoad = sceneBuildIndex;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;

        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color { get; set; } = new Color(1, 1, 1, 1);
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text { get; set; }
    }
}

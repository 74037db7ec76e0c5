// A plain stand-in for the Unity engine, not the engine: only the members that the scripts in src/
// call, with the engine behaviour they rely on, and Engine, the frame loop that the start and the
// tests drive. A frame is 0.1 s of game time.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum KeyCode { Space = 32, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color Lerp(Color from, Color to, float t)
        {
            t = System.Math.Clamp(t, 0, 1);
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public class RectTransform { public Vector2 localPosition; }
    public class Sprite { public string name; }
    public class AudioClip { public string name; }

    public class Component
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { public bool enabled = true; }
    public class Camera : Behaviour { public Color backgroundColor; }
    public class Animation : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        /// <summary>
        /// Play and Stop do nothing in this stub; in Unity they start and stop the clip.
        /// </summary>
        public void Play() { }
        public void Stop() { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object value) && (bool)value;
    }

    public class Transform : Component
    {
        internal Transform parent;
        internal readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// Matches only the exact name of a direct child in this stub; Unity's Transform.Find also
        /// takes slash-separated paths through the hierarchy.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(child => child.gameObject.name == name);
    }

    public class GameObject
    {
        public string name;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name, GameObject parent = null)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            if (parent != null)
            {
                transform.parent = parent.transform;
                parent.transform.children.Add(transform);
            }
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value) Engine.Awake();
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time) => Engine.invokes.Add((Engine.frame + (int)System.Math.Round(time * 10), this, methodName));

        public static void print(object message) => System.Console.WriteLine(message);

        public static T FindObjectOfType<T>() => Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).FirstOrDefault();

        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Input
    {
        static string held = "";
        public static string inputString { get; private set; } = "";
        public static bool anyKey => held.Length > 0;
        public static bool anyKeyDown => inputString.Length > 0;
        public static bool GetKey(KeyCode key) => held.Contains((char)key);

        internal static void Hold(string keys)
        {
            keys = keys.ToLower();
            inputString = new string(keys.Where(key => !held.Contains(key)).ToArray());
            held = keys;
        }
    }

    public static class Engine
    {
        public static int frame;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(int due, MonoBehaviour target, string method)> invokes = new List<(int, MonoBehaviour, string)>();
        static readonly Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();
        internal static string scene;
        static string pending;
        static bool inFrame;

        public static void AddScene(string name, System.Action build) => scenes[name] = build;

        /// <summary>Plays one frame with these keys held: Start, Update, then the Invokes now due.</summary>
        public static void Frame(string keys)
        {
            inFrame = true;
            frame++;
            Input.Hold(keys);
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.gameObject.activeInHierarchy && !behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                // Update runs here whatever a behaviour's enabled flag says, unlike Unity, which
                // calls Update only on enabled behaviours.
                if (behaviour.gameObject.activeInHierarchy && behaviour.started) behaviour.Call("Update");
            }
            foreach (var call in invokes.Where(call => call.due <= frame).ToList())
            {
                invokes.Remove(call);
                call.target.Call(call.method);
            }
            inFrame = false;
            if (pending != null) LoadScene(pending);
        }

        internal static void LoadScene(string name)
        {
            // Inside a frame the stub waits until that frame's invokes have run, and outside one
            // it builds the scene at once; Unity's SceneManager.LoadScene completes the load in
            // the next frame.
            pending = inFrame ? name : null;
            if (inFrame) return;
            objects.Clear();
            invokes.Clear();
            scene = name;
            scenes[name]();
            Awake();
        }

        internal static void Awake()
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.gameObject.activeInHierarchy && !behaviour.awoken)
                {
                    behaviour.awoken = true;
                    behaviour.Call("Awake");
                }
            }
        }

        static List<MonoBehaviour> Behaviours() => objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
        public readonly RectTransform rectTransform = new RectTransform();
    }

    public class Text : Behaviour
    {
        public string text = "";
        public Color color = new Color(1, 1, 1);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.scene };
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}

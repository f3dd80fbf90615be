// Stand-in for the Unity engine, which can't run here: only the members that src/ calls, plus the
// host's calls in Engine. It runs the frame loop, scenes, Invoke and coroutines in memory; nothing
// is rendered, and what leaves the game is printed one line each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: scenes, the frame loop, input and triggers.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// The real time of one frame, in seconds.
        /// </summary>
        public const float Step = 0.02f;
        public static readonly List<GameObject> Scene = new List<GameObject>();
        public static readonly List<string> Output = new List<string>();
        public static bool QuitAsked;
        internal static readonly List<string> order = new List<string>();
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static string sceneName = "";
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(double at, int frame, Action run)> timers = new List<(double, int, Action)>();
        static double now;
        static int frame, busy;
        static string pendingScene;

        public static IReadOnlyDictionary<string, object> Prefs
        {
            get { return PlayerPrefs.values; }
        }

        /// <summary>
        /// The order of registration is the build index.
        /// </summary>
        public static void Register(string name, Action build)
        {
            if (!builders.ContainsKey(name))
            {
                order.Add(name);
            }
            builders[name] = build;
        }

        /// <summary>
        /// A load asked for during a frame or a press waits until it ends.
        /// </summary>
        internal static void Load(string name)
        {
            if (busy > 0)
            {
                pendingScene = name;
                return;
            }
            // Outside any press the scene is replaced at once, whereas Unity's
            // SceneManager.LoadScene does not finish the load before the next frame.
            Scene.Clear();
            timers.Clear();
            sceneName = name;
            Say("load: " + name);
            // A name with no builder still empties the scene and becomes the loaded name here.
            // Unity instead logs an error and keeps the current scene when asked for a scene that
            // is not in the build.
            if (builders.TryGetValue(name, out Action build))
            {
                build();
            }
        }

        /// <summary>
        /// Runs a button press, or any other call into the scripts, as the engine would.
        /// </summary>
        public static void Press(Action action)
        {
            busy++;
            try
            {
                action();
            }
            finally
            {
                busy--;
            }
            if (busy == 0 && pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                Load(name);
            }
        }

        public static void Frame()
        {
            Press(() =>
            {
                Time.deltaTime = Step * Time.timeScale;
                now += Time.deltaTime;
                frame++;
                List<MonoBehaviour> scripts = Scene.SelectMany(go => go.GetComponents<MonoBehaviour>()).ToList();
                // Only Start and Update are sent. Awake, OnEnable and Unity's other messages never
                // run in this stub.
                foreach (MonoBehaviour script in scripts.Where(s => s.live && !s.started))
                {
                    script.started = true;
                    Call(script, "Start");
                }
                foreach (MonoBehaviour script in scripts.Where(s => s.live && s.started))
                {
                    Call(script, "Update");
                }
                foreach (var timer in timers.ToList())
                {
                    if (frame >= timer.frame && now >= timer.at && timers.Remove(timer))
                    {
                        timer.run();
                    }
                }
                held.Clear();
            });
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Step); i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Holds the key for the next frame.
        /// </summary>
        public static void Hold(KeyCode key)
        {
            held.Add(key);
        }

        /// <summary>
        /// The rider enters the trigger, which only an enabled collider of an active object has.
        /// </summary>
        public static void Ride(GameObject rider, GameObject trigger)
        {
            Collider collider = trigger.GetComponent<Collider>();
            if (collider == null || !collider.enabled || !trigger.activeSelf)
            {
                return;
            }
            Press(() =>
            {
                foreach (MonoBehaviour script in rider.GetComponents<MonoBehaviour>())
                {
                    // Only the rider's scripts get OnTriggerEnter. Unity sends the message to the
                    // scripts on both the rider and the trigger.
                    Call(script, "OnTriggerEnter", collider);
                }
            });
        }

        public static void Say(string line)
        {
            Console.WriteLine(line);
            Output.Add(line);
        }

        internal static void After(float seconds, Action run)
        {
            timers.Add((now + seconds, frame + 1, run));
        }

        /// <summary>
        /// Steps a coroutine to its next yield and schedules the step after it.
        /// </summary>
        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                WaitForSeconds wait = routine.Current as WaitForSeconds;
                // A coroutine keeps stepping after its object is deactivated, until a load clears
                // the timers. Unity stops the coroutines of an object that becomes inactive.
                After(wait == null ? 0 : wait.seconds, () => Resume(routine));
            }
        }

        internal static void Call(MonoBehaviour script, string method, params object[] args)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            script.GetType().GetMethod(method, flags)?.Invoke(script, args.Length == 0 ? null : args);
        }
    }

    public class Object
    {
        public static T FindObjectOfType<T>() where T : class
        {
            return Engine.Scene.Where(go => go.activeSelf).Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
        }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        public string name;
        public string tag = "Untagged";

        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.Scene.Add(this);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return GetComponents<T>().FirstOrDefault();
        }

        internal IEnumerable<T> GetComponents<T>()
        {
            return components.OfType<T>();
        }

        /// <summary>
        /// Finds an active object of the loaded scene by name.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.Scene.FirstOrDefault(go => go.activeSelf && go.name == name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal bool live
        {
            get { return enabled && gameObject.activeSelf; }
        }

        public void Invoke(string methodName, float time)
        {
            Engine.After(time, () => Engine.Call(this, methodName));
        }

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(routine);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    // Colliders and renderers share Behaviour's enabled here.
    public class Collider : Behaviour
    {
    }

    public class BoxCollider : Collider
    {
    }

    public class Renderer : Behaviour
    {
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// No physics runs in this stub: isKinematic is only a flag, and a body never falls or moves
    /// unless its position is set, unlike Unity.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class AudioSource : Component
    {
        public void Play()
        {
            Engine.Say("sound: " + gameObject.name);
        }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion
    {
    }

    public static class Time
    {
        public static float timeScale = 1;

        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Say("log: " + message);
        }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key)
        {
            return Engine.held.Contains(key);
        }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Kept in memory for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key)
        {
            return values.TryGetValue(key, out object value) && value is int number ? number : 0;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static float GetFloat(string key)
        {
            return values.TryGetValue(key, out object value) && value is float number ? number : 0;
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value;
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }

    public static class Application
    {
        public static string loadedLevelName
        {
            get { return Engine.sceneName; }
        }

        public static int loadedLevel
        {
            get { return Engine.order.IndexOf(Engine.sceneName); }
        }

        public static void LoadLevel(string name)
        {
            Engine.Load(name);
        }

        public static void LoadLevel(int index)
        {
            Engine.Load(Engine.order[index]);
        }

        public static void Quit()
        {
            Engine.QuitAsked = true;
            Engine.Say("quit");
        }

        /// <summary>
        /// No browser is opened.
        /// </summary>
        public static void OpenURL(string url)
        {
            Engine.Say("url: " + url);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string name)
        {
            Engine.Load(name);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Scrollbar : Component
    {
        public float value;
    }
}

namespace UnityEngine.SocialPlatforms
{
}

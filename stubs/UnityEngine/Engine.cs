// Stand-in for the Unity engine: the player loop that runs the scenes frame by frame, and the
// static services that the scripts call (Application, Time, Screen, Input, PlayerPrefs).
// No renderer, no audio output, no network.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The part of the engine that the start drives: the scenes registered by name, the frame
    /// loop, the log and the GUI lines of the last frame.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        public static Action<string> Log = line => { };
        public static bool QuitRequested;
        public static readonly List<GameObject> Objects = new List<GameObject>();
        public static readonly List<GuiLine> Gui = new List<GuiLine>();
        internal static Touch? touch;
        internal static KeyCode[] keys = new KeyCode[0];
        internal static string pendingLevel;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Repeat> invokes = new List<Repeat>();
        static double now;
        static int frame;

        class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Steps;
            public int ResumeFrame;
            public double ResumeAt;
            public bool Done;
        }

        class Repeat
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Next;
            public float Rate;
            public bool Cancelled;
        }

        public static void AddScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>
        /// Takes out the objects, coroutines, invokes, GUI and skybox of the old scene and builds
        /// the new one.
        /// </summary>
        public static void Load(string name)
        {
            Objects.Clear();
            routines.Clear();
            invokes.Clear();
            Gui.Clear();
            RenderSettings.skybox = null;
            Application.loadedLevelName = name;
            Log("LoadLevel " + name);
            scenes[name]();
        }

        /// <summary>
        /// Runs one frame of 1/60 s with this input: Start for new behaviours, Update, due invokes
        /// and coroutines, rigidbody motion, then OnGUI; a level asked for is loaded at the end.
        /// </summary>
        public static void Frame(Touch? frameTouch, params KeyCode[] frameKeys)
        {
            touch = frameTouch;
            keys = frameKeys;
            frame++;
            // Every frame advances a fixed 1/60 s scaled by timeScale, unlike Unity, whose
            // deltaTime follows the real time each frame took.
            Time.deltaTime = FrameTime * Time.timeScale;
            now += Time.deltaTime;
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                Call(behaviour, "Update");
            }
            foreach (Repeat repeat in invokes.ToArray())
            {
                while (!repeat.Cancelled && Objects.Contains(repeat.Owner.gameObject) && repeat.Next <= now + 1e-6)
                {
                    Call(repeat.Owner, repeat.Method);
                    repeat.Next += repeat.Rate;
                }
            }
            invokes.RemoveAll(repeat => repeat.Cancelled);
            foreach (Routine routine in routines.ToArray())
            {
                if (Objects.Contains(routine.Owner.gameObject) && frame >= routine.ResumeFrame && routine.ResumeAt <= now + 1e-6)
                {
                    Step(routine);
                }
            }
            routines.RemoveAll(routine => routine.Done);
            foreach (GameObject gameObject in Objects)
            {
                foreach (Rigidbody body in gameObject.GetComponents(typeof(Rigidbody)))
                {
                    if (body.useGravity)
                    {
                        // Bodies move once per frame by plain velocity steps, with no collision
                        // response, unlike Unity, which simulates physics in fixed steps and
                        // resolves contacts.
                        body.velocity = body.velocity + Physics.gravity * Time.deltaTime;
                    }
                    body.transform.position = body.transform.position + body.velocity * Time.deltaTime;
                }
            }
            Gui.Clear();
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                Call(behaviour, "OnGUI");
            }
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                Load(level);
            }
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator steps)
        {
            Routine routine = new Routine { Owner = owner, Steps = steps };
            routines.Add(routine);
            Step(routine);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new Repeat { Owner = owner, Method = method, Next = now + time, Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.ForEach(repeat => repeat.Cancelled |= repeat.Owner == owner && repeat.Method == method);
        }

        static void Step(Routine routine)
        {
            routine.Done = !routine.Steps.MoveNext();
            WaitForSeconds wait = routine.Steps.Current as WaitForSeconds;
            routine.ResumeFrame = frame + 1;
            routine.ResumeAt = now + (wait == null ? 0 : wait.seconds);
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject gameObject in Objects.ToArray())
            {
                foreach (MonoBehaviour behaviour in gameObject.GetComponents(typeof(MonoBehaviour)))
                {
                    behaviours.Add(behaviour);
                }
            }
            return behaviours;
        }

        /// <summary>
        /// Calls a script's method by its name, as the engine finds Start, Update and OnGUI.
        /// </summary>
        static void Call(MonoBehaviour behaviour, string method)
        {
            if (Objects.Contains(behaviour.gameObject))
            {
                // GetMethod with no binding flags finds only public methods, so a private Start,
                // Update or OnGUI is never called here, unlike Unity, which calls them whatever
                // their access.
                behaviour.GetType().GetMethod(method, Type.EmptyTypes)?.Invoke(behaviour, null);
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Application
    {
        public static string loadedLevelName;

        /// <summary>
        /// Loads the level at the end of this frame.
        /// </summary>
        public static void LoadLevel(string name)
        {
            Engine.pendingLevel = name;
        }

        public static void OpenURL(string url)
        {
            // The URL is only logged, unlike Unity, which opens it.
            Engine.Log("OpenURL " + url);
        }

        public static void Quit()
        {
            Engine.Log("Quit");
            Engine.QuitRequested = true;
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime;
    }

    public static class Screen
    {
        public static int width;
        public static int height;
    }

    public enum TouchPhase
    {
        Began,
        Moved
    }

    public enum KeyCode
    {
        Escape
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        public static int touchCount
        {
            // At most one touch exists per frame, unlike Unity, which reports every finger on the
            // screen.
            get { return Engine.touch.HasValue ? 1 : 0; }
        }

        public static Touch GetTouch(int index)
        {
            // The index is ignored and the frame's single touch is returned.
            return Engine.touch.Value;
        }

        public static bool GetKey(KeyCode key)
        {
            return Array.IndexOf(Engine.keys, key) >= 0;
        }
    }

    /// <summary>
    /// Kept in memory for the run; each write goes to the log.
    /// </summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for this run, unlike Unity, which keeps them between runs.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            ints[key] = value;
            Engine.Log("PlayerPrefs " + key + " = " + value);
        }

        public static void DeleteAll()
        {
            ints.Clear();
        }
    }
}

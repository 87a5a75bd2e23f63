// Stand-in for the Unity engine (no Unity here): the frame loop and host API, time, input, screen, log, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    // What the host drives: one call per frame, a reset between runs, the scene's objects.
    public static class Engine
    {
        // Index = layer: the engine's built-in layers plus the project's "Actor".
        internal static readonly string[] LayerNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Actor" };
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<(float Due, Component Owner, Action Action)> _timers = new List<(float, Component, Action)>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        // Set by Application.Quit.
        public static bool QuitRequested { get; internal set; }

        public static string ResourcesRoot { get; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        // The live scene objects in creation order (a copy).
        public static IEnumerable<GameObject> SceneObjects => Objects.ToArray();

        // Time, Start for the behaviours not yet started, Update, due Invokes, coroutines, animators.
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            for (bool started = true; started;)
            {
                started = false;
                foreach (Component c in Components())
                {
                    if (c._live && !c._started)
                    {
                        c._started = started = true;
                        Send(c, "Start");
                    }
                }
            }
            foreach (Component c in Components())
                if (c._live && c._started)
                    Send(c, "Update");
            foreach ((float Due, Component Owner, Action Action) timer in _timers.ToArray())
                if (timer.Due <= Time.time && _timers.Remove(timer))
                    Run(timer.Action);
            foreach (Coroutine co in _coroutines.ToArray())
                if (co.Ready)
                    co.Advance();
            _coroutines.RemoveAll(co => co.Done);
            Animator.ProcessAll();
            Input.EndFrame();
        }

        // Destroys every scene object (OnDisable/OnDestroy as on unload); clears time, input, invokes, coroutines.
        public static void Reset()
        {
            foreach (GameObject go in Objects.ToArray())
                if (go.transform.parent is null)
                    Object.Destroy(go);
            Objects.Clear();
            _coroutines.Clear();
            _timers.Clear();
            Time.time = Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Input.Clear();
            QuitRequested = false;
        }

        private static List<Component> Components()
        {
            var all = new List<Component>();
            foreach (GameObject go in Objects)
                all.AddRange(go._components);
            return all;
        }

        // The first method of that name with at most maxParameters parameters, most derived class first.
        internal static MethodInfo FindMethod(Type type, string name, int maxParameters)
        {
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == name && m.GetParameters().Length <= maxParameters)
                        return m;
            }
            return null;
        }

        // Sends a lifecycle message; an exception is logged and the engine goes on.
        internal static void Send(Component c, string message)
        {
            Type type = c.GetType();
            if (!_messages.TryGetValue((type, message), out MethodInfo method))
                _messages[(type, message)] = method = FindMethod(type, message, 0);
            if (method != null)
                Run(() => method.Invoke(c, null));
        }

        internal static void LogException(Exception e) => Debug.LogError(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        internal static void AddTimer(float delay, Component owner, Action action)
        {
            _timers.Add((Time.time + delay, owner, action));
        }

        // Refused (logged, null) on an object that is not active in the scene.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject._inScene || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            _coroutines.Add(co);
            co.Advance();
            return co;
        }

        // Those of the object's behaviours, or of one of them.
        internal static void StopCoroutines(GameObject go, Component only)
        {
            foreach (Coroutine co in _coroutines)
                if (ReferenceEquals(co.Owner._gameObject, go) && (only is null || ReferenceEquals(co.Owner, only)))
                    co.Done = true;
        }

        internal static void StopAll(Component c)
        {
            StopCoroutines(c._gameObject, c);
            _timers.RemoveAll(t => ReferenceEquals(t.Owner, c));
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    // Set by the host for the frame; key-downs and the scroll delta last one frame.
    public static class Input
    {
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        private static readonly bool[] _buttons = new bool[3];

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }

        public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);

        public static bool GetMouseButton(int button) => _buttons[button];

        // Down for the next frame only.
        public static void PressKey(KeyCode key) => _keysDown.Add(key);

        public static void SetMouseButton(int button, bool down)
        {
            _buttons[button] = down;
        }

        internal static void EndFrame()
        {
            _keysDown.Clear();
            mouseScrollDelta = new Vector2(0f, 0f);
        }

        internal static void Clear()
        {
            EndFrame();
            Array.Clear(_buttons, 0, _buttons.Length);
            mousePosition = Vector3.zero;
        }
    }

    // The engine's key codes (same values).
    public enum KeyCode
    {
        F1 = 282,
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);

        public static void LogWarning(object message) => Console.Out.WriteLine("[Warning] " + message);

        public static void LogError(object message) => Console.Out.WriteLine("[Error] " + message);
    }

    public static class Application
    {
        // Asks the host to end (Engine.QuitRequested).
        public static void Quit() => Engine.QuitRequested = true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}

namespace UnityEngine.SceneManagement
{
}

// Stand-in for the Unity engine (not Unity's code): the frame loop, coroutines, time, keys and scene
// loading. Engine is the host's handle: the start and the tests run frames, press keys and register scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float step = 0.02f;
        public static int frameCount { get; private set; }
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static bool loading, inFrame;
        static string pendingScene;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float time;
            public bool endOfFrame;
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        // Destroys every object (or every one not kept by DontDestroyOnLoad) and builds the named scene;
        // Awake runs once the whole scene stands, as when Unity loads one.
        public static void LoadScene(string name, bool keepMarked = true)
        {
            foreach (var g in GameObject.all.ToArray())
            {
                Transform root = g.transform;
                while (root.parent != null) root = root.parent;
                if (keepMarked && root.gameObject.keep) continue;
                g.destroyed = true;
                GameObject.all.Remove(g);
                GameObject.version++;
            }
            StopInactive();
            if (name == null) return;
            int kept = GameObject.all.Count;
            loading = true;
            try { scenes[name](); }
            finally { loading = false; }
            foreach (var g in GameObject.all.Skip(kept).Where(g => g.transform.parent == null).ToArray()) WakeAll(g);
        }

        // A fresh world for a new run: no objects, no coroutines, time at zero.
        public static void Reset()
        {
            LoadScene(null, false);
            frameCount = 0;
            pressed.Clear();
            Input.down.Clear();
        }

        public static void Press(KeyCode key) => pressed.Add(key);

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void RunSeconds(float seconds) => Run((int)Math.Round(seconds / step));

        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            for (int i = 0; i < maxSeconds / step; i++)
            {
                if (done()) return true;
                Frame();
            }
            return done();
        }

        static void Frame()
        {
            inFrame = true;
            Input.down.Clear();
            Input.down.UnionWith(pressed);
            pressed.Clear();
            StartAll();
            Each("FixedUpdate");
            Physics.Step(step);
            Each("Update");
            StartAll();
            Resume(false);
            Resume(true);
            frameCount++;
            inFrame = false;
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
        }

        internal static void RequestScene(string name)
        {
            if (inFrame) pendingScene = name;
            else LoadScene(name);
        }

        static IEnumerable<MonoBehaviour> Live() =>
            GameObject.Active<MonoBehaviour>().Where(c => c.enabled && !c.destroyed && c.gameObject.activeInHierarchy);

        static void StartAll()
        {
            foreach (var c in Live().Where(c => !c.started))
            {
                c.started = true;
                Call(c, "Start");
            }
        }

        static void Each(string method)
        {
            foreach (var c in Live()) Call(c, method);
        }

        internal static void WakeAll(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray()) Wake(c);
            foreach (var child in g.transform.children.ToArray()) WakeAll(child.gameObject);
        }

        internal static void Wake(Component c)
        {
            if (loading || !(c is MonoBehaviour m)) return;
            if (!m.awoken)
            {
                m.awoken = true;
                Call(m, "Awake");
            }
            Call(m, "OnEnable");
        }

        static void Call(Component c, string method)
        {
            MethodInfo m = Method(c.GetType(), method, 0);
            if (m != null) Call(c, m, new object[0]);
        }

        // Unity logs what a script throws and goes on with the frame.
        internal static void Call(object target, MethodInfo method, object[] args)
        {
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal static MethodInfo Method(Type type, string name, int parameters)
        {
            if (methods.TryGetValue((type, name, parameters), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            return methods[(type, name, parameters)] = found;
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body) => Advance(new Routine { owner = owner, body = body });

        static void Advance(Routine r)
        {
            bool more;
            try { more = r.body.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            routines.Remove(r);
            if (!more) return;
            object y = r.body.Current;
            r.endOfFrame = y is WaitForEndOfFrame;
            r.frame = frameCount + (r.endOfFrame ? 0 : 1);
            r.time = Time.time + (y is WaitForSeconds w ? w.seconds : 0);
            routines.Add(r);
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var r in routines.ToArray())
                if (r.endOfFrame == endOfFrame && frameCount >= r.frame && Time.time >= r.time - 0.0001f && routines.Contains(r))
                    Advance(r);
        }

        internal static void StopInactive() =>
            routines.RemoveAll(r => r.owner.destroyed || !r.owner.gameObject.activeInHierarchy);
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame { }

    public static class Time
    {
        /// <summary>
        /// Each frame takes a fixed 0.02 s here, whatever the real time, whereas in Unity deltaTime
        /// is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => Engine.step;
        public static float time => Engine.frameCount * Engine.step;
    }

    /// <summary>
    /// Escape is the only key here, whereas Unity's KeyCode names every key, with Escape also being
    /// 27.
    /// </summary>
    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Outside a frame, this loads the scene before returning, whereas Unity never loads it
        /// during the call, only by the next frame.
        /// </summary>
        public static void LoadScene(string name) => Engine.RequestScene(name);
    }
}

// Stand-in for the Unity engine (not Unity's code): the frame loop, scenes, time, input and the small
// static services (Application, Cursor, Debug) that the game calls. EngineHost is the stand-in's own
// handle for the start and the tests: it registers scenes, feeds input and steps frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AI;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 1f / 60f;

        /// <summary>Keys held during the next frames, and the mouse move of the next frame.</summary>
        public static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        public static Vector2 Mouse;
        public static bool QuitRequested { get; internal set; }

        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Object> _toDestroy = new List<Object>();
        static readonly List<(string source, string clip)> _sounds = new List<(string, string)>();
        static readonly Dictionary<int, (string name, Action build)> _scenes = new Dictionary<int, (string, Action)>();
        static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();
        static readonly HashSet<KeyCode> _prevKeys = new HashSet<KeyCode>();
        static int? _pendingLoad;
        static bool _building;
        static long _frame;
        static double _time;
        internal static int activeScene = -1;

        public static void RegisterScene(int buildIndex, string name, Action build) => _scenes[buildIndex] = (name, build);

        internal static string SceneName(int index) => _scenes.TryGetValue(index, out var s) ? s.name : "";

        /// <summary>A fresh world: every object gone, time and input back at the start.</summary>
        public static void Reset()
        {
            foreach (var go in _objects)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            _objects.Clear();
            _coroutines.Clear();
            _toDestroy.Clear();
            _sounds.Clear();
            _touching.Clear();
            Keys.Clear();
            _prevKeys.Clear();
            Mouse = default;
            QuitRequested = false;
            _pendingLoad = null;
            _frame = 0;
            _time = 0;
            activeScene = -1;
            Time.time = 0f;
            Time.timeScale = 1f;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Random.Reset();
        }

        /// <summary>Live objects in the order they were made.</summary>
        public static IEnumerable<GameObject> Objects => Live();
        internal static List<GameObject> Live() => _objects.Where(o => !o.destroyed).ToList();

        /// <summary>Sounds started by Play or PlayOneShot since the last call.</summary>
        public static List<(string source, string clip)> TakeSounds()
        {
            var list = _sounds.ToList();
            _sounds.Clear();
            return list;
        }

        internal static void Sound(AudioSource source, AudioClip clip)
        {
            if (clip != null) _sounds.Add((source.name, clip.name));
        }

        internal static bool KeyHeld(KeyCode k) => Keys.Contains(k);
        internal static bool KeyDown(KeyCode k) => Keys.Contains(k) && !_prevKeys.Contains(k);

        internal static void Register(GameObject go) => _objects.Add(go);

        internal static void Added(Component c)
        {
            if (_building || !(c is MonoBehaviour mb) || !c.gameObject.activeInHierarchy) return;
            Awake(mb);
        }

        static void Awake(MonoBehaviour mb)
        {
            mb.awoken = true;
            mb.Send("Awake");
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Enable(mb);
        }

        static void Enable(MonoBehaviour mb)
        {
            if (mb.enableSent) return;
            mb.enableSent = true;
            mb.Send("OnEnable");
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableSent) return;
            mb.enableSent = false;
            mb.Send("OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Enable(mb); else Disable(mb);
        }

        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToList())
                foreach (var g in Subtree(child.gameObject)) yield return g;
        }

        internal static void ActivationChanged(GameObject go, bool before)
        {
            bool after = go.activeInHierarchy;
            if (before == after || _building) return;
            foreach (var g in Subtree(go))
            {
                if (after && !g.activeInHierarchy) continue;
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (after)
                    {
                        if (!mb.awoken) Awake(mb);
                        else if (mb.enabled) Enable(mb);
                    }
                    else
                    {
                        Disable(mb);
                        StopCoroutines(mb);
                    }
                }
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null) _toDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (var g in Subtree(go))
                {
                    foreach (var c in g.components.ToList()) DestroyNow(c);
                    g.destroyed = true;
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c && !c.destroyed)
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    if (mb.awoken) mb.Send("OnDestroy");
                    StopCoroutines(mb);
                }
                c.destroyed = true;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in _coroutines)
                if (co.owner == owner) co.stopped = true;
        }

        /// <summary>Runs a coroutine to its next yield; a nested IEnumerator runs inside it at once.</summary>
        static void Advance(Coroutine co)
        {
            while (!co.stopped)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e.ToString()); co.stopped = true; return; }
                if (co.stopped) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.stopped = true;
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    case WaitForSeconds w: co.resumeTime = _time + w.seconds; return;
                    default: co.resumeTime = -1; co.resumeFrame = _frame + 1; return;
                }
            }
        }

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;

        /// <summary>One frame, in the stand-in's own order (Unity runs physics and trigger messages before
        /// Update): Start, Update, agents and rigidbodies, coroutines, trigger messages, LateUpdate, then a
        /// scene load that was asked for and the objects destroyed during the frame.</summary>
        public static void Step()
        {
            _frame++;
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            _time += Time.deltaTime;
            Time.time = (float)_time;

            var behaviours = Live().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (var mb in behaviours)
                if (Runs(mb) && !mb.started) { mb.started = true; mb.Send("Start"); }
            foreach (var mb in behaviours)
                if (Runs(mb) && mb.started) mb.Send("Update");

            foreach (var agent in Live().SelectMany(o => o.components.OfType<NavMeshAgent>()).ToList())
                if (agent.enabled && agent.gameObject.activeInHierarchy) agent.Walk(Time.deltaTime);
            foreach (var body in Live().SelectMany(o => o.components.OfType<Rigidbody>()).ToList()) body.Simulate(Time.deltaTime);

            foreach (var co in _coroutines.ToList())
            {
                if (co.stopped || co.owner.destroyed) continue;
                bool due = co.resumeTime >= 0 ? _time >= co.resumeTime - 1e-6 : _frame >= co.resumeFrame;
                if (due) Advance(co);
            }
            _coroutines.RemoveAll(c => c.stopped || c.owner.destroyed);

            Triggers();

            foreach (var mb in behaviours)
                if (Runs(mb) && mb.started) mb.Send("LateUpdate");

            if (_pendingLoad is int index) Load(index);
            foreach (var obj in _toDestroy.ToList()) DestroyNow(obj);
            _toDestroy.Clear();
            _objects.RemoveAll(o => o.destroyed);
            _prevKeys.Clear();
            _prevKeys.UnionWith(Keys);
            Mouse = default;
        }

        internal static void RequestLoad(int index)
        {
            if (!_scenes.ContainsKey(index))
            {
                Debug.LogError($"Scene with build index {index} couldn't be loaded: it is not in the build settings.");
                return;
            }
            _pendingLoad = index;
        }

        internal static int IndexOf(string name) => _scenes.Where(s => s.Value.name == name).Select(s => s.Key).DefaultIfEmpty(-1).First();

        static void Load(int index)
        {
            _pendingLoad = null;
            foreach (var go in Live().Where(o => o.transform.parent == null && !o.persistent)) DestroyNow(go);
            _objects.RemoveAll(o => o.destroyed);
            int first = _objects.Count;
            activeScene = index;
            _building = true;
            try { _scenes[index].build(); }
            finally { _building = false; }
            foreach (var go in _objects.Skip(first).ToList())
                if (go.activeInHierarchy)
                    foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                        if (!mb.awoken) Awake(mb);
        }

        /// <summary>Trigger messages when a trigger and a collider with a body start or stop overlapping.</summary>
        static void Triggers()
        {
            var cols = Physics.AllLive().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Component ba = a.Body, bb = b.Body;
                    if (ba == null && bb == null || ba != null && ba == bb) continue;
                    if (Collider.Overlap(a, b)) now.Add((a, b));
                }
            foreach (var (a, b) in now)
                if (!_touching.Contains((a, b))) Touch("OnTriggerEnter", a, b);
            foreach (var (a, b) in _touching)
                if (!now.Contains((a, b)) && a.Live && b.Live) Touch("OnTriggerExit", a, b);
            _touching = now;
        }

        static void Touch(string message, Collider a, Collider b)
        {
            Tell(message, a, b);
            Tell(message, b, a);
        }

        static void Tell(string message, Collider self, Collider other)
        {
            var receivers = new List<GameObject> { self.gameObject };
            var body = self.Body;
            if (body != null && body.gameObject != self.gameObject) receivers.Add(body.gameObject);
            foreach (var go in receivers)
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                    if (mb.awoken && !mb.destroyed) mb.Send(message, other);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode
    {
        None, Space, Return, Escape, Tab, LeftShift, RightShift, LeftControl, RightControl, LeftAlt,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => EngineHost.KeyHeld(key);
        public static bool GetKeyDown(KeyCode key) => EngineHost.KeyDown(key);

        /// <summary>Keys give -1, 0 or 1 at once; the mouse axes give this frame's move.</summary>
        public static float GetAxis(string axisName)
        {
            float Pair(KeyCode minus, KeyCode plus) => (GetKey(plus) ? 1f : 0f) - (GetKey(minus) ? 1f : 0f);
            switch (axisName)
            {
                case "Horizontal": return Pair(KeyCode.A, KeyCode.D);
                case "Vertical": return Pair(KeyCode.S, KeyCode.W);
                case "Mouse X": return EngineHost.Mouse.x;
                case "Mouse Y": return EngineHost.Mouse.y;
                default: throw new ArgumentException($"Input Axis {axisName} is not setup.");
            }
        }
    }

    public static class Application
    {
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.Error.WriteLine("warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("error: " + message);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>The scene is swapped at the end of the frame, as in Unity.</summary>
        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestLoad(sceneBuildIndex);

        public static void LoadScene(string sceneName)
        {
            int index = EngineHost.IndexOf(sceneName);
            if (index < 0) Debug.LogError($"Scene '{sceneName}' couldn't be loaded: it is not in the build settings.");
            else EngineHost.RequestLoad(index);
        }

        public static Scene GetActiveScene() =>
            new Scene { buildIndex = EngineHost.activeScene, name = EngineHost.SceneName(EngineHost.activeScene) };
    }
}

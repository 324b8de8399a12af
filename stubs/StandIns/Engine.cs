// The stand-in engine's control API (for the host and the tests) and its frame loop: the live objects,
// MonoBehaviour messages, coroutines, deferred Destroy and the main-thread
// SynchronizationContext that async code continues on, as the Unity engine runs them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIns
{
    public static partial class Engine
    {
        public const float FrameStep = 1f / 60f;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Transform> Roots = new List<Transform>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static MainThreadContext context = new MainThreadContext();

        // Exceptions the game threw inside messages, coroutines and async continuations (logged, as the engine does).
        public static readonly List<Exception> Errors = new List<Exception>();
        // Set when the game calls Application.Quit().
        public static bool QuitRequested { get; internal set; }

        // Run by the frame loop after the coroutines (the stand-in SDKs' own per-frame work, e.g. tweens).
        internal static event Action FrameWork;
        internal static event Action Resetting;

        static Engine() { context.Install(); }

        // Starts over on a fresh data folder: every object gone, clock at zero, PlayerPrefs read again.
        public static void Reset(string dataFolder)
        {
            foreach (var go in Objects.ToArray()) Forget(go);
            Objects.Clear(); Roots.Clear(); Coroutines.Clear(); timers.Clear(); destroyQueue.Clear(); Errors.Clear();
            // A new process: what the last one's background work posts back to its main thread is lost with it.
            context = new MainThreadContext();
            Sounds.Clear();
            context.Install();
            Time.Reset();
            Input.Reset();
            UnityEngine.EventSystems.EventSystem.Reset();
            Screen.SetResolution(Screen.DefaultWidth, Screen.DefaultHeight, true);
            QuitRequested = false;
            Directory.CreateDirectory(dataFolder);
            Application.persistentDataPath = dataFolder;
            PlayerPrefs.Reload();
            Device.Clear();
            Resetting?.Invoke();
        }

        // ---- running frames ----

        public static void Frame() { Frame(FrameStep); }

        public static void Frame(float seconds)
        {
            // A device's frames take real time: while an answer is awaited, game time does not run ahead of it.
            if (HttpResult.InFlight > 0) System.Threading.Thread.Sleep((int)(seconds * 1000));
            context.Install();
            Time.Advance(seconds);
            Input.BeginFrame();
            RunStarts();
            UnityEngine.EventSystems.EventSystem.Process();
            Send("Update");
            RunCoroutines(false);
            RunTimers();
            context.Pump();
            FrameWork?.Invoke();
            Send("LateUpdate");
            RunCoroutines(true);
            FlushDestroyed();
            context.Pump();
        }

        public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }

        public static void Seconds(float seconds)
        {
            float end = Time.realtimeSinceStartup + seconds - FrameStep / 2;
            while (Time.realtimeSinceStartup < end) Frame();
        }

        // Runs frames until the condition holds (true) or the time is up (false). Waits on real time
        // too, for network answers and background tasks.
        public static bool Until(Func<bool> condition, float maxSeconds = 10f)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            float end = Time.realtimeSinceStartup + maxSeconds;
            while (!condition())
            {
                if (Time.realtimeSinceStartup >= end && watch.Elapsed.TotalSeconds >= maxSeconds) return false;
                Frame();
                if (Time.realtimeSinceStartup >= end) System.Threading.Thread.Sleep(5);
            }
            return true;
        }

        // ---- the application's life ----

        public static void Pause(bool paused) { SendAll("OnApplicationPause", paused); }
        public static void Focus(bool focused) { SendAll("OnApplicationFocus", focused); }

        // The user leaves the app: OnApplicationQuit, then every object is destroyed.
        public static void Quit()
        {
            SendAll("OnApplicationQuit", null);
            foreach (var root in Roots.ToArray()) Object.DestroyImmediate(root.gameObject);
        }

        static void SendAll(string message, object arg)
        {
            foreach (var mb in Behaviours().ToArray())
                if (mb.awoken) Messages.Send(mb, message, arg);
        }

        // ---- finding objects ----

        public static IEnumerable<GameObject> All { get { return Objects.Where(g => !g.destroyed); } }

        // The first object of that name active in the hierarchy (or any, if includeInactive).
        public static GameObject Find(string name, bool includeInactive = false)
        {
            return Objects.FirstOrDefault(g => g.name == name && (includeInactive || g.activeInHierarchy));
        }

        public static IEnumerable<GameObject> FindAll(string name, bool includeInactive = false)
        {
            return Objects.Where(g => g.name == name && (includeInactive || g.activeInHierarchy)).ToArray();
        }

        // ---- inner workings (called by the UnityEngine stand-ins) ----

        internal static void LogException(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Errors.Add(e);
            Debug.LogException(e);
        }

        internal static void Register(GameObject go)
        {
            Objects.Add(go);
            Roots.Add(go.transform);
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (var root in Roots.ToArray())
                foreach (var go in GameObject.Walk(root, false))
                    foreach (var c in go.components.ToArray())
                        if (c is MonoBehaviour && !c.destroyed) yield return (MonoBehaviour)c;
        }

        static void Send(string message)
        {
            foreach (var mb in Behaviours().ToArray())
                if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy && Messages.Has(mb, message))
                    Messages.Send(mb, message, null);
        }

        static void RunStarts()
        {
            for (bool more = true; more;)
            {
                more = false;
                foreach (var mb in Behaviours().ToArray())
                {
                    if (mb.started || !mb.awoken || !mb.enabled || mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                    mb.started = more = true;
                    var routine = Messages.Send(mb, "Start", null) as System.Collections.IEnumerator;
                    if (routine != null) mb.StartCoroutine(routine);
                }
            }
        }

        internal static bool suppressMessages;

        internal static void ComponentAdded(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || suppressMessages || !c.gameObject.activeInHierarchy) return;
            Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake", null);
            }
            if (mb.enabled && !mb.enabledSent && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enabledSent = true;
                Messages.Send(mb, "OnEnable", null);
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (mb.enabledSent)
            {
                mb.enabledSent = false;
                Messages.Send(mb, "OnDisable", null);
            }
        }

        // A hierarchy became active or inactive: Awake/OnEnable or OnDisable down its active branches.
        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (go.isAsset || suppressMessages) return;
            foreach (var g in Branch(go.transform).ToArray())
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (active) { if (g.activeInHierarchy) Wake(mb); }
                    else { Sleep(mb); foreach (var co in mb.coroutines.ToArray()) co.Stop(); }
                }
        }

        // The object and its descendants that are active in themselves (the root whatever its flag).
        static IEnumerable<GameObject> Branch(Transform t)
        {
            yield return t.gameObject;
            foreach (var c in t.children.ToArray())
                if (c.gameObject.activeSelf)
                    foreach (var g in Branch(c)) yield return g;
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || suppressMessages || b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(mb); else Sleep(mb);
        }

        // Activates a hierarchy built with messages held back (a clone): Awake/OnEnable as on creation.
        internal static void Awaken(GameObject go)
        {
            if (go.activeInHierarchy) ActiveChanged(go, true);
        }

        internal static void DestroyLater(Object obj)
        {
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (!obj.destroyed) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c, active);
                if (go.transform.parent != null) go.transform.parentRef.children.Remove(go.transform);
                Roots.Remove(go.transform);
                Objects.Remove(go);
                go.transform.destroyed = true;
                go.destroyed = true;
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (active) Sleep(mb);
                foreach (var co in mb.coroutines.ToArray()) co.Stop();
                if (mb.awoken) Messages.Send(mb, "OnDestroy", null);
            }
            c.destroyed = true;
        }

        // An object dropped by Reset: gone without messages.
        static void Forget(GameObject go)
        {
            foreach (var c in go.components)
            {
                c.destroyed = true;
                var mb = c as MonoBehaviour;
                if (mb != null) mb.coroutines.Clear();
            }
            go.destroyed = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in Coroutines.Where(c => c.Ready(endOfFrame)).ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.Stop(); continue; }
                co.Step();
            }
        }

        // ---- timers: delayed Destroy, waits of the stand-ins ----

        sealed class Timer
        {
            internal float due;
            internal Action action;
        }

        internal static void After(float seconds, Action action)
        {
            timers.Add(new Timer { due = Time.time + seconds, action = action });
        }

        static void RunTimers()
        {
            foreach (var t in timers.ToArray())
            {
                if (!timers.Contains(t) || Time.time < t.due) continue;
                timers.Remove(t);
                try { t.action(); }
                catch (Exception e) { LogException(e); }
            }
        }
    }
}

namespace StandIns
{
    public static partial class Engine
    {
        // The enabled cameras on active objects, in the order they draw (by depth).
        internal static IEnumerable<Camera> Cameras()
        {
            return Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Camera>()
                          .Where(c => c.enabled && !c.destroyed).OrderBy(c => c.depth);
        }
    }
}

namespace StandIns
{
    public static partial class Engine
    {
        // The names of the audio clips played since the reset, in order.
        public static readonly List<string> Sounds = new List<string>();
    }
}

// Stand-in for the Unity engine's player loop, coroutines and scene loading (UnityEngine.Coroutine,
// WaitForSeconds, WaitForEndOfFrame, AsyncOperation, UnityEngine.SceneManagement), and the host's side of
// the engine (Host): the program that stands in for Unity registers scene builders, assets and layers,
// sets each frame's touches, runs the frames, and pauses or quits the application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float waitUntil;
        internal bool endOfFrame, done;
        internal object waitFor;
        internal int steppedFrame = -1;
    }
    public class AsyncOperation : YieldInstruction { public bool isDone { get; internal set; } }
    public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

    // The host's side of the engine: not Unity's API.
    public static class Host
    {
        public static readonly List<string> GuiLabels = new List<string>();

        public static void RegisterScene(string name, Action build) { Engine.sceneBuilders[name] = build; }
        public static void RegisterAsset(string path, Object asset) { Engine.assets[path] = asset; }
        public static void SetLayer(int layer, string name) { LayerMask.names[layer] = name; }
        public static void SetPersistentDataPath(string path) { Application.dataPath = path; }
        public static void SetTouches(params Touch[] touches) { Input.touches = touches; }
        public static IEnumerable<string> LoadedScenes { get { return Engine.loaded.Select(s => s.name); } }
        public static IEnumerable<GameObject> Objects { get { return Engine.LiveObjects(); } }

        // Objects created inside belong to no scene: prefabs, never started.
        public static void MakePrefabs(Action build)
        {
            Engine.makingPrefabs = true;
            try { build(); } finally { Engine.makingPrefabs = false; }
        }

        public static void Frame(float deltaTime) { Engine.Frame(deltaTime); }

        public static void Pause(bool paused)
        {
            foreach (var b in Engine.LiveBehaviours()) { Engine.Send(b, "OnApplicationPause", paused); }
        }

        public static void Quit()
        {
            foreach (var b in Engine.LiveBehaviours()) { Engine.Send(b, "OnApplicationQuit"); }
        }

        // Ends every scene and object, as a new start of the program would.
        public static void Reset()
        {
            Engine.Install();
            foreach (var g in Engine.objects.ToList()) { if (g.transform.parent == null) { Engine.DestroyNow(g); } }
            Engine.objects.Clear();
            Engine.loaded.Clear();
            Engine.loaded.Add(Engine.activeScene = new Engine.SceneData { name = "" });
            Engine.routines.Clear(); Engine.invokes.Clear(); Engine.pendingDestroys.Clear(); Engine.nextFrame.Clear();
            Engine.assets.Clear(); Engine.sceneBuilders.Clear(); Engine.resources.Clear();
            Physics.Reset();
            Input.touches = new Touch[0];
            Time.time = 0;
        }
    }

    internal static class Engine
    {
        internal class SceneData { public string name; }
        internal class InvokeEntry { public MonoBehaviour owner; public string method; public float next, rate; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static readonly SceneData keepScene = new SceneData { name = "DontDestroyOnLoad" };
        internal static SceneData activeScene, building;
        internal static bool makingPrefabs;
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<Tuple<Object, float>> pendingDestroys = new List<Tuple<Object, float>>();
        internal static List<Action> nextFrame = new List<Action>();
        internal static int frameCount, deferDepth;
        static readonly List<GameObject> deferred = new List<GameObject>();
        static readonly MainThreadContext context = new MainThreadContext();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        static Engine() { loaded.Add(activeScene = new SceneData { name = "" }); Install(); }

        internal static void Install() { SynchronizationContext.SetSynchronizationContext(context); }

        internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => g.Live).ToList(); }

        internal static List<Behaviour> LiveBehaviours()
        {
            return LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Behaviour>())
                .Where(b => !b.destroyed && b.awoken).ToList();
        }

        // Awake and OnEnable wait until the whole clone or scene is built, as in Unity.
        internal sealed class DeferScope : IDisposable
        {
            public void Dispose()
            {
                if (--deferDepth > 0) { return; }
                var roots = deferred.ToList();
                deferred.Clear();
                foreach (var g in roots) { Awaken(g); }
            }
        }

        internal static DeferScope Defer() { deferDepth++; return new DeferScope(); }

        internal static void Awaken(GameObject g, bool enableAwoken = false)
        {
            if (deferDepth > 0) { deferred.Add(g); return; }
            if (!g.Live || !g.activeInHierarchy) { return; }
            foreach (var b in GameObject.Behaviours(g)) {
                if (b.destroyed || !b.gameObject.activeInHierarchy) { continue; }
                if (!b.awoken) {
                    b.awoken = true;
                    Send(b, "Awake");
                    b.Enable();
                } else if (enableAwoken) {
                    b.Enable();
                }
            }
        }

        // Messages are found by name, public or private; one that returns IEnumerator runs as a coroutine.
        internal static void Send(Component c, string message, params object[] args)
        {
            if (!(c is MonoBehaviour mb)) { return; }
            string key = c.GetType().FullName + "." + message;
            if (!methods.TryGetValue(key, out MethodInfo m)) {
                for (Type t = c.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length <= args.Length);
                }
                methods[key] = m;
            }
            if (m == null) { return; }
            try {
                object result = m.Invoke(c, args.Take(m.GetParameters().Length).ToArray());
                if (result is IEnumerator routine) { StartRoutine(mb, routine); }
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            routines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.steppedFrame = frameCount;
            co.waitFor = null;
            co.endOfFrame = false;
            while (co.stack.Count > 0) {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); } catch (Exception e) { Debug.LogException(e); co.stack.Clear(); break; }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) { co.waitUntil = Time.time + w.seconds; }
                else if (y is WaitForEndOfFrame) { co.endOfFrame = true; }
                else if (y is AsyncOperation || y is Coroutine) { co.waitFor = y; }
                return;
            }
            co.done = true;
        }

        static bool Waiting(Coroutine co)
        {
            return co.waitUntil > Time.time || co.waitFor is AsyncOperation op && !op.isDone || co.waitFor is Coroutine c && !c.done;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (var co in routines.ToList()) {
                if (co.done || co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.endOfFrame != endOfFrame || co.steppedFrame == frameCount && !endOfFrame || Waiting(co)) { continue; }
                Step(co);
            }
            routines.RemoveAll(co => co.done);
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToList()) {
                if (i.owner == null || !i.owner.gameObject.activeInHierarchy || i.next > Time.time || !invokes.Contains(i)) { continue; }
                i.next += i.rate;
                if (i.rate <= 0) { invokes.Remove(i); }
                Send(i.owner, i.method);
            }
            invokes.RemoveAll(i => i.owner == null);
        }

        static void RunStarts()
        {
            foreach (var mb in LiveBehaviours().OfType<MonoBehaviour>()) {
                if (!mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
        }

        static void Update(string message)
        {
            foreach (var b in LiveBehaviours()) {
                if (b is MonoBehaviour mb && mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) { Send(mb, message); }
            }
        }

        internal static void Frame(float deltaTime)
        {
            Install();
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var actions = nextFrame;
            nextFrame = new List<Action>();
            foreach (var a in actions) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
            context.Pump();
            RunStarts();
            // FixedUpdate runs exactly once per frame here, and physics steps by the frame's own
            // deltaTime. Unity runs FixedUpdate zero or more times per frame on a fixed timestep.
            Update("FixedUpdate");
            Physics.Step(deltaTime);
            RunStarts();
            Update("Update");
            RunInvokes();
            RunRoutines(false);
            Update("LateUpdate");
            Host.GuiLabels.Clear();
            // OnGUI is sent once per frame here, while Unity can call it several times per frame,
            // once for each GUI event such as layout and repaint.
            Update("OnGUI");
            RunRoutines(true);
            foreach (var d in pendingDestroys.ToList()) {
                if (d.Item2 > Time.time) { continue; }
                pendingDestroys.Remove(d);
                if (d.Item1 is GameObject g) { DestroyNow(g); } else { DestroyComponent(d.Item1 as Component); }
            }
            Input.touches = new Touch[0];
        }

        internal static void DestroyNow(GameObject g)
        {
            if (g.destroyed) { return; }
            foreach (var child in g.transform.children.ToList()) { DestroyNow(child.gameObject); }
            foreach (var c in g.components.ToList()) { DestroyComponent(c); }
            g.destroyed = true;
            if (g.transform.parentTransform != null) { g.transform.parentTransform.children.Remove(g.transform); }
            objects.Remove(g);
        }

        static void DestroyComponent(Component c)
        {
            if (c == null) { return; }
            if (c is Behaviour b && b.awoken) {
                if (b.gameObject.activeInHierarchy) { b.Disable(); }
                Send(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static void LoadScene(string name, LoadSceneMode mode)
        {
            if (!sceneBuilders.TryGetValue(name, out Action build)) {
                // A name that was never registered throws here. Unity only logs this error and
                // loads nothing.
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            }
            if (mode == LoadSceneMode.Single) {
                foreach (var g in LiveObjects()) { if (g.transform.parent == null && g.scene != keepScene) { DestroyNow(g); } }
                loaded.Clear();
            }
            var scene = new SceneData { name = name };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single) { activeScene = scene; }
            var outer = building;
            building = scene;
            using (Defer()) {
                try { build(); } finally { building = outer; }
            }
            if (mode == LoadSceneMode.Single) {
                int index = sceneBuilders.Keys.ToList().IndexOf(name);
                foreach (var b in LiveBehaviours()) { Send(b, "OnLevelWasLoaded", index); }
            }
        }

        internal static void UnloadScene(string name)
        {
            var scene = loaded.FirstOrDefault(s => s.name == name);
            if (scene == null) { return; }
            foreach (var g in LiveObjects()) { if (g.transform.parent == null && g.scene == scene) { DestroyNow(g); } }
            loaded.Remove(scene);
        }

        // Continuations posted to the main thread run at the start of the next frame, as in Unity.
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly Queue<Tuple<SendOrPostCallback, object>> queue = new Queue<Tuple<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state) { lock (queue) { queue.Enqueue(Tuple.Create(d, state)); } }
            public override void Send(SendOrPostCallback d, object state) { d(state); }

            public void Pump()
            {
                while (true) {
                    Tuple<SendOrPostCallback, object> item;
                    lock (queue) { if (queue.Count == 0) { return; } item = queue.Dequeue(); }
                    try { item.Item1(item.Item2); } catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.LoadScene(sceneName, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            // The whole load runs at once at the start of the next frame, and isDone turns true
            // only then. Unity spreads an asynchronous load over frames and reports its progress,
            // which this AsyncOperation has no member for.
            Engine.nextFrame.Add(() => { Engine.LoadScene(sceneName, mode); op.isDone = true; });
            return op;
        }

        /// <summary>
        /// Returns true even when no loaded scene has that name, whereas Unity's UnloadScene
        /// returns whether a scene was unloaded.
        /// </summary>
        public static bool UnloadScene(string sceneName) { Engine.UnloadScene(sceneName); return true; }
    }
}

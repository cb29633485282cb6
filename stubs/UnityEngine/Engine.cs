// Stand-in of the Unity engine's player loop and scene loading (not part of Unity's API).
// The host and the tests drive it: Frame(dt) runs one frame in Unity's order, RegisterScene names
// the code that lays out a scene, Post hands work to the main thread (HTTP answers, native messages).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
        static readonly AutoResetEvent posted = new AutoResetEvent(false);
        static int inFlight;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingScene;

        internal static readonly List<GameObject> sceneRoots = new List<GameObject>();
        internal static readonly List<GameObject> keptRoots = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<CoroutineState> coroutines = new List<CoroutineState>();
        internal static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static bool loading;

        /// <summary>When set (tests), each frame first waits until no background work is in flight,
        /// so every answer arrives before the next frame and no frame needs real time.</summary>
        public static bool Deterministic;
        public static string SceneName { get; private set; }
        public static bool QuitRequested { get; internal set; }
        /// <summary>The tween phase of a frame (DOTween hooks in here).</summary>
        public static event Action<float> TweenUpdate;
        /// <summary>The input phase of a frame, after its Start calls and before its Updates (the host's typed taps).</summary>
        public static event Action InputUpdate;
        /// <summary>Raised by Reset so that other stand-ins drop their state too.</summary>
        public static event Action Resetting;

        public static void Post(Action action)
        {
            mainThread.Enqueue(action);
            posted.Set();
        }

        public static void BeginWork() { Interlocked.Increment(ref inFlight); }

        public static void EndWork()
        {
            Interlocked.Decrement(ref inFlight);
            posted.Set();
        }

        static int InFlight { get { return Volatile.Read(ref inFlight); } }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        internal static void RequestScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pendingScene = name;
        }

        /// <summary>Loads a scene at once (the first scene of a start).</summary>
        public static void LoadScene(string name)
        {
            RequestScene(name);
            LoadPendingScene();
        }

        /// <summary>Waits (real time) until background work has ended or something was posted.</summary>
        static void WaitForWork(int milliseconds)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (InFlight > 0 && DateTime.UtcNow < end)
                posted.WaitOne(20);
        }

        public static void Frame(float deltaTime)
        {
            if (Deterministic)
                WaitForWork(10000);
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;

            // Start comes before the answers of the frame, as in Unity, where the HTTP library hands
            // its answers over in the update phase, after the delayed Start calls; a script that a
            // Start turns on starts in the same pass.
            for (bool pending = true; pending; )
            {
                pending = false;
                foreach (MonoBehaviour b in LiveBehaviours())
                    if (!b.started && b.Runs)
                    {
                        b.started = pending = true;
                        b.CallMessage("Start");
                    }
            }

            InputUpdate?.Invoke();

            int n = mainThread.Count;
            for (int i = 0; i < n && mainThread.TryDequeue(out Action action); i++)
                Safe(action);

            foreach (MonoBehaviour b in LiveBehaviours())
                if (b.started && b.Runs)
                    b.CallMessage("Update");

            foreach (CoroutineState c in coroutines.ToArray())
                c.Step();
            coroutines.RemoveAll(c => c.done);

            TweenUpdate?.Invoke(deltaTime);

            var due = invokes.FindAll(i => i.due <= Time.time);
            invokes.RemoveAll(i => i.due <= Time.time);
            foreach (var i in due)
                if (i.target != null)
                    i.target.CallMessage(i.method);

            DestroyPending();
            LoadPendingScene();
        }

        /// <summary>Drops every object, scene, queued message and timer (between tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in AllRoots())
                go.MarkDestroyed();
            sceneRoots.Clear();
            keptRoots.Clear();
            toDestroy.Clear();
            coroutines.Clear();
            invokes.Clear();
            while (mainThread.TryDequeue(out _)) { }
            scenes.Clear();
            pendingScene = null;
            SceneName = null;
            QuitRequested = false;
            Time.time = 0;
            Time.frameCount = 0;
            Resources.Clear();
            Resetting?.Invoke();
        }

        /// <summary>The root objects: those kept by DontDestroyOnLoad, then the scene's.</summary>
        public static GameObject[] Roots() { return AllRoots().ToArray(); }

        internal static List<GameObject> AllRoots()
        {
            var roots = new List<GameObject>(keptRoots);
            roots.AddRange(sceneRoots);
            return roots;
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject root in AllRoots())
                root.CollectActive(list);
            return list;
        }

        static void DestroyPending()
        {
            while (toDestroy.Count > 0)
            {
                Object[] batch = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in batch)
                {
                    if (o is GameObject go)
                        go.DestroyNow();
                    else if (o is Transform)
                        Debug.LogError("Destroying the transform component is not allowed.");
                    else if (o is Component c && !c.destroyed)
                        c.DestroyNow();
                }
            }
        }

        static void LoadPendingScene()
        {
            if (pendingScene == null)
                return;
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in sceneRoots.ToArray())
                go.DestroyNow();
            sceneRoots.Clear();
            SceneName = name;
            // Like a scene load: everything is laid out first, then Awake/OnEnable run.
            loading = true;
            try { scenes[name](); }
            finally { loading = false; }
            foreach (GameObject go in sceneRoots.ToArray())
                if (go.activeSelf)
                    go.Activate();
        }

        internal static void Safe(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}

// Stand-in for Unity's player loop and UnityEngine.Time: the host (example, tests) loads a scene and
// steps frames of 1/60 s (plain replacement for the engine, not Unity's code).
// A frame: advance Time; wait for tracked tasks; posted actions; Start then Update; due Invokes;
// coroutines; Rigidbody motion; Tick; the Destroys that are due.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;

        public static float time => (float)now;
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance()
        {
            // deltaTime is always 1/60 s times timeScale here, however much real time passes,
            // while Unity measures each real frame; at timeScale 0.5 every frame gets about
            // 0.00833.
            deltaTime = FrameDriver.FrameTime * timeScale;
            now += FrameDriver.FrameTime * (double)timeScale;
        }
    }

    public static class FrameDriver
    {
        internal const float FrameTime = 1f / 60f;
        const double Eps = 1e-4;

        public static event Action Tick;
        public static event Action SceneLoading;
        public static int ExceptionCount;

        internal static int frame;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        static readonly object gate = new object();
        static List<Action> posts = new List<Action>();
        static readonly List<Task> tasks = new List<Task>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float rate;
            public bool cancelled;
        }

        // Destroys the previous scene (except DontDestroyOnLoad roots) with its pending work, raises
        // SceneLoading, then makes the given roots live (Awake/OnEnable as they become active).
        public static void LoadScene(params GameObject[] newRoots)
        {
            foreach (var r in roots.ToArray())
            {
                if (!r.keepOnLoad) Object.DestroyNow(r);
            }
            lock (gate) posts.Clear();
            invokes.RemoveAll(i => i.owner == null);
            coroutines.RemoveAll(c => c.owner == null);
            destroys.RemoveAll(d => d.Key == null);
            Raise(SceneLoading);
            foreach (var r in newRoots)
            {
                if (r == null) continue;
                r.transform.Detach();
                r.transform.Attach(null, true);
            }
            foreach (var r in newRoots)
            {
                if (r != null) Activate(r);
            }
        }

        public static void Step()
        {
            frame++;
            Time.Advance();
            Task[] waiting;
            lock (gate)
            {
                waiting = tasks.ToArray();
                tasks.Clear();
            }
            foreach (var t in waiting)
            {
                try
                {
                    t.Wait(TimeSpan.FromSeconds(10));
                }
                catch (Exception)
                {
                }
            }
            List<Action> run;
            lock (gate)
            {
                run = posts;
                posts = new List<Action>();
            }
            foreach (var a in run) Guard(a);

            var behaviours = new List<MonoBehaviour>();
            var bodies = new List<Rigidbody>();
            foreach (var go in ActiveObjects())
            {
                foreach (var c in go.components)
                {
                    if (c is MonoBehaviour mb && mb.onEnabled) behaviours.Add(mb);
                    else if (c is Rigidbody rb) bodies.Add(rb);
                }
            }
            foreach (var mb in behaviours)
            {
                if (mb.started || !mb.onEnabled) continue;
                mb.started = true;
                if (mb.Send("Start") is IEnumerator routine) mb.StartCoroutine(routine);
            }
            foreach (var mb in behaviours)
            {
                // Step itself sends only Start and Update, never FixedUpdate or LateUpdate, unlike
                // Unity's loop, which calls both each frame.
                if (mb.started && mb.onEnabled) mb.Send("Update");
            }
            RunInvokes();
            RunCoroutines();
            foreach (var rb in bodies)
            {
                // Bodies move once per frame here, after Update and coroutines, using the frame's
                // deltaTime; Unity steps physics on its fixed timestep before Update.
                if (rb != null) rb.Simulate(Time.deltaTime);
            }
            Raise(Tick);
            var due = destroys.FindAll(d => d.Value <= Time.now + Eps);
            destroys.RemoveAll(d => d.Value <= Time.now + Eps);
            foreach (var d in due) Object.DestroyNow(d.Key);
        }

        // Steps frames covering that much time (frames of 1/60 s, whatever Time.timeScale is).
        public static void Run(float seconds)
        {
            int n = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < n; i++) Step();
        }

        public static void Post(Action action)
        {
            lock (gate) posts.Add(action);
        }

        public static void Track(Task task)
        {
            lock (gate) tasks.Add(task);
        }

        public static void Report(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Interlocked.Increment(ref ExceptionCount);
            Console.Error.WriteLine("Exception: " + e);
        }

        static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        static void Raise(Action handlers)
        {
            if (handlers == null) return;
            foreach (Action h in handlers.GetInvocationList()) Guard(h);
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Report(e);
            }
            return null;
        }

        // A parameterless instance method by name, private too, declared on the type or a base type.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
                for (Type k = type; k != null && k != typeof(Object) && found == null; k = k.BaseType)
                {
                    found = k.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = found;
                return found;
            }
        }

        // Brings the behaviours of go's tree in line with its active state.
        internal static void Activate(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                mb.Sync();
                if (!active)
                {
                    foreach (var co in coroutines) if (co.owner == mb) co.done = true;
                }
            }
            foreach (var child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        // Active objects of the scene, depth first; a later item lies on top of an earlier one.
        internal static List<GameObject> ActiveObjects()
        {
            var list = new List<GameObject>();
            foreach (var r in roots.ToArray()) AddActive(r, list);
            return list;
        }

        static void AddActive(GameObject go, List<GameObject> list)
        {
            if (!go.activeSelf || go.destroyed) return;
            list.Add(go);
            foreach (var c in go.transform.children) AddActive(c.gameObject, list);
        }

        internal static void ScheduleDestroy(Object o, float t)
        {
            destroys.Add(new KeyValuePair<Object, double>(o, Time.now + Math.Max(t, 0f)));
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.now + time, rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (var i in invokes)
            {
                if (i.owner == owner && (method == null || i.method == method)) i.cancelled = true;
            }
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            invokes.Exists(i => !i.cancelled && i.owner == owner && i.method == method);

        static void RunInvokes()
        {
            var due = invokes.FindAll(i => i.due <= Time.now + Eps);
            due.Sort((a, b) => a.due.CompareTo(b.due));
            foreach (var i in due)
            {
                if (i.cancelled) continue;
                if (i.owner == null)
                {
                    i.cancelled = true;
                    continue;
                }
                if (i.rate < 0) i.cancelled = true;
                else i.due += Math.Max(i.rate, FrameTime);
                MethodInfo m = FindMethod(i.owner.GetType(), i.method);
                if (m == null) Console.Error.WriteLine("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Call(i.owner, m, null);
            }
            invokes.RemoveAll(i => i.cancelled);
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                bool ready;
                try
                {
                    ready = co.lastFrame < frame && co.Ready;
                }
                catch (Exception e)
                {
                    Report(e);
                    co.done = true;
                    continue;
                }
                if (ready) co.Advance();
            }
            coroutines.RemoveAll(c => c.done);
        }
    }
}

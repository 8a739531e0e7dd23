// Stand-in for Unity's UnityEngine.GameObject, Component and Behaviour: components, activation,
// Find, SendMessage (plain replacement for the engine, not Unity's code).
// A GameObject made with `new` is inert (an "asset": never active in hierarchy, not found by Find,
// no messages) until FrameDriver.LoadScene takes its root or SetParent puts it under a live object.
// Prefabs are simply GameObjects that are never loaded; their Instantiate clones go live.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal bool inScene;
        internal bool keepOnLoad;
        bool destroying;
        readonly Transform tr;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            // Every GameObject gets a RectTransform here, even outside a Canvas; in Unity a plain
            // new GameObject gets a Transform, not a RectTransform.
            tr = new RectTransform();
            tr.gameObject = this;
            components.Add(tr);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => selfActive;

        public bool activeInHierarchy =>
            selfActive && !destroyed && (tr.parentT != null ? tr.parentT.gameObject.activeInHierarchy : inScene);

        // Active flags up the chain, ignoring whether the root is in the scene (GetComponentInChildren on assets).
        internal bool ActiveChain => selfActive && (tr.parentT == null || tr.parentT.gameObject.ActiveChain);

        internal bool IsLive => !destroyed && (tr.parentT != null ? tr.parentT.gameObject.IsLive : inScene);

        public void SetActive(bool value)
        {
            // On a destroyed object SetActive silently does nothing here, whereas Unity throws a
            // MissingReferenceException.
            if (selfActive == value || destroyed) return;
            selfActive = value;
            FrameDriver.Activate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return tr;
            // No RequireComponent dependencies are added and DisallowMultipleComponent is not
            // checked here, unlike Unity's AddComponent.
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) mb.Sync();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive, false);
            return list.ToArray();
        }

        bool Collect<T>(List<T> list, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !ActiveChain) return false;
            foreach (var c in components)
            {
                if (c is T t)
                {
                    list.Add(t);
                    if (firstOnly) return true;
                }
            }
            foreach (var child in tr.children)
            {
                if (child.gameObject.Collect(list, includeInactive, firstOnly) && firstOnly) return true;
            }
            return false;
        }

        // By name, or by a path such as "Canvas/MainUI" (a leading '/' means a root), among active objects.
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            foreach (var go in FrameDriver.ActiveObjects())
            {
                Transform t = go.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.gameObject.name == parts[i])
                {
                    t = t.parentT;
                    i--;
                }
                if (i < 0 && (!rooted || t == null)) return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, whereas Unity throws a
            // UnityException.
            foreach (var go in FrameDriver.ActiveObjects()) if (go.tag == tag) return go;
            return null;
        }

        // Calls the first MonoBehaviour's method of that name (private too). A string value is converted
        // to the parameter's type when needed; missing optional parameters get their defaults.
        public void SendMessage(string methodName, object value = null)
        {
            if (activeInHierarchy)
            {
                foreach (var c in components.ToArray())
                {
                    if (!(c is MonoBehaviour)) continue;
                    object[] args = null;
                    MethodInfo best = null;
                    int bestScore = -1;
                    for (Type k = c.GetType(); k != null && k != typeof(Object); k = k.BaseType)
                    {
                        foreach (var m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            if (m.Name != methodName || m.IsGenericMethodDefinition) continue;
                            int score = Match(m.GetParameters(), value, out object[] a);
                            if (score > bestScore)
                            {
                                best = m;
                                bestScore = score;
                                args = a;
                            }
                        }
                    }
                    if (best == null) continue;
                    FrameDriver.Call(c, best, args);
                    // Only the first MonoBehaviour with a matching method is called here; Unity's
                    // SendMessage calls the method on every MonoBehaviour of the object.
                    return;
                }
            }
            Console.Error.WriteLine("SendMessage " + methodName + " has no receiver on " + name + (activeInHierarchy ? "" : " (inactive)"));
        }

        static int Match(ParameterInfo[] ps, object value, out object[] args)
        {
            args = new object[ps.Length];
            for (int i = 1; i < ps.Length; i++)
            {
                if (!ps[i].HasDefaultValue && !ps[i].IsDefined(typeof(ParamArrayAttribute))) return -1;
                args[i] = Default(ps[i]);
            }
            if (ps.Length == 0) return value == null ? 3 : 0;
            ParameterInfo p = ps[0];
            Type pt = p.ParameterType;
            if (value == null)
            {
                args[0] = Default(p);
                return p.HasDefaultValue || p.IsDefined(typeof(ParamArrayAttribute)) ? 3 : 1;
            }
            if (pt.IsInstanceOfType(value))
            {
                args[0] = value;
                return 3;
            }
            if (pt.IsArray && p.IsDefined(typeof(ParamArrayAttribute)) && pt.GetElementType().IsInstanceOfType(value))
            {
                var arr = Array.CreateInstance(pt.GetElementType(), 1);
                arr.SetValue(value, 0);
                args[0] = arr;
                return 3;
            }
            // Parsing a string into the parameter's type is a conversion Unity's SendMessage does
            // not make.
            if (value is string s)
            {
                try
                {
                    args[0] = pt.IsEnum ? Enum.Parse(pt, s, true) : Convert.ChangeType(s, pt, CultureInfo.InvariantCulture);
                    return 2;
                }
                catch (Exception)
                {
                }
            }
            return -1;
        }

        static object Default(ParameterInfo p)
        {
            if (p.HasDefaultValue && p.DefaultValue != null) return p.DefaultValue;
            if (p.IsDefined(typeof(ParamArrayAttribute))) return Array.CreateInstance(p.ParameterType.GetElementType(), 0);
            return p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
        }

        // OnDisable, then OnDestroy for the whole tree; then everything in it counts as destroyed.
        internal void DestroyTree()
        {
            if (destroying || destroyed) return;
            var all = new List<GameObject>();
            GatherTree(all);
            foreach (var g in all) g.destroying = true;
            foreach (var g in all)
            {
                foreach (var c in g.components.ToArray()) (c as MonoBehaviour)?.Disable();
            }
            foreach (var g in all)
            {
                foreach (var c in g.components.ToArray()) (c as MonoBehaviour)?.SendDestroy();
            }
            tr.Detach();
            foreach (var g in all)
            {
                foreach (var c in g.components) c.destroyed = true;
                g.destroyed = true;
            }
        }

        internal void GatherTree(List<GameObject> all)
        {
            all.Add(this);
            foreach (var child in tr.children) child.gameObject.GatherTree(all);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public override string name { get { return gameObject?.name; } set { if (gameObject != null) gameObject.name = value; } }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);

        internal virtual void DestroyComponent()
        {
            gameObject?.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && gameObject != null) mb.Sync();
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
    }
}

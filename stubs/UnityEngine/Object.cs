// Stand-in for Unity's UnityEngine.Object: names, the "fake null" of destroyed objects, Destroy and
// Instantiate (hierarchy cloning with references remapped). Plain replacement for the engine, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public class Object
    {
        string objName;
        internal bool destroyed;

        public virtual string name { get { return objName; } set { objName = value; } }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && destroyed);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => (name ?? "") + " (" + GetType().FullName + ")";

        // Takes effect at the end of the frame, or once t seconds of game time have passed.
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsNull(obj)) FrameDriver.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => DestroyNow(obj);

        // Keeps the object's root alive across FrameDriver.LoadScene.
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) go.transform.SetParent(null);
            go.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, position, rotation);

        internal static void DestroyNow(Object o)
        {
            if (IsNull(o)) return;
            if (o is GameObject go) go.DestroyTree();
            else if (o is Transform) Console.Error.WriteLine("Destroying the Transform component is not allowed (" + o.name + ")");
            else if (o is Component c) c.DestroyComponent();
            else o.destroyed = true;
        }

        static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // An object outside a hierarchy gets a shallow copy of all its fields here; Unity
                // copies only its serialized data into the new instance.
                var copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform)) CopySerialized(c, pair.Value, c.GetType(), map, 0);
            }
            if (parent != null) clone.transform.Attach(parent);
            else clone.transform.Attach(null, true);
            if (placed)
            {
                clone.transform.position = position;
                clone.transform.rotation = rotation;
            }
            FrameDriver.Activate(clone);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag };
            go.selfActive = src.selfActive;
            Transform st = src.transform, dt = go.transform;
            dt.localPosition = st.localPosition;
            dt.localScale = st.localScale;
            dt.localRotation = st.localRotation;
            ((RectTransform)dt).sizeDelta = ((RectTransform)st).sizeDelta;
            map[src] = go;
            map[st] = dt;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in st.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.parentT = dt;
                dt.children.Add(cc.transform);
            }
            return go;
        }

        // Fields Unity would serialize: public ones not [NonSerialized], private ones with [SerializeField];
        // declared on the type or its bases down to (not including) UnityEngine.Object.
        internal static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (Type k = t; k != null && k != typeof(Object) && k != typeof(object); k = k.BaseType)
            {
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
                }
            }
        }

        // A user class marked [Serializable] (copied by value by Instantiate, filled by JsonUtility).
        internal static bool IsSerializableClass(Type t) =>
            t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
            && !typeof(Object).IsAssignableFrom(t);

        static void CopySerialized(object src, object dst, Type t, Dictionary<object, object> map, int depth)
        {
            foreach (var f in SerializedFields(t))
            {
                if (TryCopy(f.GetValue(src), map, depth, out object v)) f.SetValue(dst, v);
            }
        }

        static bool TryCopy(object v, Dictionary<object, object> map, int depth, out object result)
        {
            result = v;
            if (v == null || v is string) return true;
            if (v is Object o)
            {
                if (map.TryGetValue(o, out object m)) result = m;
                return true;
            }
            Type t = v.GetType();
            if (t.IsValueType) return true;
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                var a = (Array)v;
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    if (TryCopy(a.GetValue(i), map, depth, out object e)) na.SetValue(e, i);
                }
                result = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v)
                {
                    nl.Add(TryCopy(item, map, depth, out object e) ? e : null);
                }
                result = nl;
                return true;
            }
            if (IsSerializableClass(t) && depth < 8)
            {
                object n = Activator.CreateInstance(t, true);
                CopySerialized(v, n, t, map, depth + 1);
                result = n;
                return true;
            }
            return false;
        }
    }
}

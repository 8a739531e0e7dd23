// Stand-in for the LeanTween tweening library: tweens advanced by the frame driver's Tick
// (plain replacement for the library, not LeanTween's code).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class LeanTween
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        FrameDriver.Tick += Update;
        FrameDriver.SceneLoading += Clear;
    }

    // Only the tweens that existed when the Tick began advance; newer ones start next frame.
    private static void Update()
    {
        float dt = Time.deltaTime;
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.removed)
            {
                continue;
            }
            if (d.hasTarget && d.target == null)
            {
                Remove(d);
                continue;
            }
            d.Advance(dt);
        }
    }

    private static void Clear()
    {
        foreach (LTDescr d in tweens)
        {
            d.removed = true;
        }
        tweens.Clear();
    }

    internal static void Remove(LTDescr d)
    {
        d.removed = true;
        tweens.Remove(d);
    }

    internal static LTDescr Add(GameObject target, float time)
    {
        LTDescr d = new LTDescr { target = target, hasTarget = !object.ReferenceEquals(target, null), duration = time };
        tweens.Add(d);
        return d;
    }

    private static float Lerp(float a, float b, float p)
    {
        return p >= 1f ? b : a + (b - a) * p;
    }

    // A float property from its value at the first tick to `to`.
    internal static LTDescr FloatTween(GameObject go, float time, Func<float> get, Action<float> set, float to)
    {
        LTDescr d = Add(go, time);
        float from = 0f;
        d.begin = () => from = get();
        d.apply = p =>
        {
            float v = Lerp(from, to, p);
            if (set != null)
            {
                set(v);
            }
            return v;
        };
        return d;
    }

    // A Vector3 property from its value at the first tick to target(start).
    internal static LTDescr VectorTween(GameObject go, float time, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> target)
    {
        LTDescr d = Add(go, time);
        Vector3 from = Vector3.zero, to = Vector3.zero;
        d.begin = () =>
        {
            from = get();
            to = target(from);
        };
        d.apply = p =>
        {
            set(p >= 1f ? to : from + (to - from) * p);
            return p;
        };
        return d;
    }

    // The alpha of each graphic from its own alpha at the first tick to `to`.
    private static LTDescr AlphaTween(GameObject go, float time, Func<List<Graphic>> collect, float to)
    {
        LTDescr d = Add(go, time);
        List<Graphic> graphics = null;
        float[] from = null;
        d.begin = () =>
        {
            graphics = collect();
            from = new float[graphics.Count];
            for (int i = 0; i < from.Length; i++)
            {
                from[i] = graphics[i].color.a;
            }
        };
        d.apply = p =>
        {
            for (int i = 0; i < graphics.Count; i++)
            {
                if (graphics[i] != null)
                {
                    Color c = graphics[i].color;
                    c.a = Lerp(from[i], to, p);
                    graphics[i].color = c;
                }
            }
            return Lerp(from.Length > 0 ? from[0] : to, to, p);
        };
        return d;
    }

    private static void CollectGraphics(Transform t, List<Graphic> list)
    {
        Graphic g = t.GetComponent<Graphic>();
        if (g != null)
        {
            list.Add(g);
        }
        for (int i = 0; i < t.childCount; i++)
        {
            CollectGraphics(t.GetChild(i), list);
        }
    }

    private static List<Graphic> One(Graphic g)
    {
        List<Graphic> list = new List<Graphic>();
        if (g != null)
        {
            list.Add(g);
        }
        return list;
    }

    public static LTDescr value(GameObject go, float from, float to, float time)
    {
        return FloatTween(go, time, () => from, null, to);
    }

    public static LTDescr value(GameObject go, Action<float> onUpdate, float from, float to, float time)
    {
        return value(go, from, to, time).setOnUpdate(onUpdate);
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        return VectorTween(go, time, () => go.transform.localScale, v => go.transform.localScale = v, s => to);
    }

    // localPosition.x (the core keeps a RectTransform's anchoredPosition in step with it).
    public static LTDescr moveX(GameObject go, float to, float time)
    {
        // Unity's LeanTween.moveX moves the world position's x (moveLocalX moves the local one),
        // but this stub always moves localPosition.x.
        return FloatTween(go, time, () => go.transform.localPosition.x, x =>
        {
            Vector3 p = go.transform.localPosition;
            p.x = x;
            go.transform.localPosition = p;
        }, to);
    }

    // Euler angles, each axis taking the shorter way round.
    public static LTDescr rotate(GameObject go, Vector3 to, float time)
    {
        return VectorTween(go, time, () => go.transform.eulerAngles, v => go.transform.eulerAngles = v,
            s => new Vector3(s.x + Delta(s.x, to.x), s.y + Delta(s.y, to.y), s.z + Delta(s.z, to.z)));
    }

    private static float Delta(float from, float to)
    {
        float d = (to - from) % 360f;
        if (d > 180f)
        {
            d -= 360f;
        }
        else if (d < -180f)
        {
            d += 360f;
        }
        return d;
    }

    // Every Graphic (Image, Text) on the object and its children.
    public static LTDescr alpha(GameObject go, float to, float time)
    {
        return AlphaTween(go, time, () =>
        {
            List<Graphic> list = new List<Graphic>();
            CollectGraphics(go.transform, list);
            return list;
        }, to);
    }

    // The Graphic on that object.
    public static LTDescr alpha(RectTransform rt, float to, float time)
    {
        return AlphaTween(rt.gameObject, time, () => One(rt.GetComponent<Graphic>()), to);
    }

    public static LTDescr alphaText(RectTransform rt, float to, float time)
    {
        return AlphaTween(rt.gameObject, time, () => One(rt.GetComponent<Text>()), to);
    }

    public static LTDescr delayedCall(float delay, Action action)
    {
        return delayedCall(null, delay, action);
    }

    public static LTDescr delayedCall(float delay, Action<object> action)
    {
        return delayedCall(null, delay, action == null ? (Action)null : () => action(null));
    }

    // With setRepeat the action runs at the end of every run (every `delay` seconds).
    public static LTDescr delayedCall(GameObject go, float delay, Action action)
    {
        LTDescr d = Add(go, delay);
        d.runEnd = action;
        return d;
    }

    // Removes the object's tweens without calling their onComplete.
    public static void cancel(GameObject go)
    {
        if (object.ReferenceEquals(go, null))
        {
            return;
        }
        foreach (LTDescr d in tweens.ToArray())
        {
            if (object.ReferenceEquals(d.target, go))
            {
                Remove(d);
            }
        }
    }

    public static bool isTweening(GameObject go)
    {
        return go != null && tweens.Exists(d => !d.removed && object.ReferenceEquals(d.target, go));
    }
}

public static class LeanTweenExt
{
    public static LTDescr LeanMoveLocal(this Transform t, Vector3 to, float time)
    {
        return LeanTween.VectorTween(t.gameObject, time, () => t.localPosition, v => t.localPosition = v, s => to);
    }

    public static LTDescr LeanScale(this Transform t, Vector3 to, float time)
    {
        return LeanTween.VectorTween(t.gameObject, time, () => t.localScale, v => t.localScale = v, s => to);
    }

    public static LTDescr LeanMoveLocalY(this GameObject go, float to, float time)
    {
        return LeanTween.FloatTween(go, time, () => go.transform.localPosition.y, y =>
        {
            Vector3 p = go.transform.localPosition;
            p.y = y;
            go.transform.localPosition = p;
        }, to);
    }
}

// Stand-in for LeanTween's LTDescr: one running tween and its fluent settings
// (plain replacement for the tweening library, not LeanTween's code).
using System;
using UnityEngine;

public class LTDescr
{
    internal GameObject target;
    internal bool hasTarget;      // a target was given, so its destruction drops the tween
    internal bool removed;
    internal float duration;
    internal Action begin;        // captures the start values on the first tick
    internal Func<float, float> apply; // eased progress 0..1 -> sets the property, gives the value for onUpdate
    internal Action runEnd;       // delayedCall's action, once per run

    private float elapsed;
    private bool started;
    private int runsLeft = 1;     // -1: forever
    private Func<float, float> ease = t => t;
    private Action<float> onUpdate;
    private Action onComplete;

    public LTDescr setOnUpdate(Action<float> action)
    {
        onUpdate = action;
        return this;
    }

    public LTDescr setOnComplete(Action action)
    {
        onComplete = action;
        return this;
    }

    // n runs (each from the start values again); -1 repeats forever. 0 counts as one run.
    public LTDescr setRepeat(int n)
    {
        runsLeft = n < 0 ? -1 : Math.Max(1, n);
        return this;
    }

    public LTDescr setEaseOutQuart()
    {
        ease = t => 1f - (1f - t) * (1f - t) * (1f - t) * (1f - t);
        return this;
    }

    // One frame of dt seconds. Any callback that throws is reported and ends the tween.
    internal void Advance(float dt)
    {
        if (!started)
        {
            started = true;
            if (begin != null && !Call(begin))
            {
                return;
            }
        }
        elapsed += dt;
        bool end = duration <= 0f || elapsed >= duration;
        float p = end ? 1f : ease(elapsed / duration);
        float value = p;
        if (apply != null && !Call(() => value = apply(p)))
        {
            return;
        }
        if (onUpdate != null && !Call(() => onUpdate(value)))
        {
            return;
        }
        if (!end)
        {
            return;
        }
        if (runEnd != null && !Call(runEnd))
        {
            return;
        }
        if (runsLeft < 0 || --runsLeft > 0)
        {
            elapsed = duration > 0f ? elapsed - duration : 0f;
            return;
        }
        LeanTween.Remove(this);
        if (onComplete != null)
        {
            Call(onComplete);
        }
    }

    // Runs a callback; false (and the tween removed) when it threw or cancelled this tween.
    private bool Call(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            FrameDriver.Report(e);
            LeanTween.Remove(this);
        }
        return !removed;
    }
}

// Stand-in for Unity's UnityEngine.MonoBehaviour, coroutines and yield instructions (plain replacement
// for the engine, not Unity's code). Messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) are
// found by reflection, private ones too; FrameDriver runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Subclasses (web requests) say when they are done.
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => false;
    }

    // A coroutine that yields one resumes once keepWaiting is false.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        double resumeAt;
        internal int lastFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready
        {
            get
            {
                switch (wait)
                {
                    case WaitForSeconds _: return Time.now + 1e-4 >= resumeAt;
                    case AsyncOperation op: return op.isDone;
                    case CustomYieldInstruction c: return !c.keepWaiting;
                    case Coroutine co: return co.done;
                    default: return true;
                }
            }
        }

        // Runs the routine up to its next yield; a yielded IEnumerator runs nested.
        internal void Advance()
        {
            lastFrame = FrameDriver.frame;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    FrameDriver.Report(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator inner && !(cur is CustomYieldInstruction))
                {
                    stack.Push(inner);
                    continue;
                }
                wait = cur;
                if (cur is WaitForSeconds w) resumeAt = Time.now + w.seconds;
                return;
            }
            done = true;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;

        // Brings the messages in line with the object's state: Awake once when first active, then
        // OnEnable/OnDisable as active-and-enabled changes.
        internal void Sync()
        {
            if (destroyed || gameObject == null) return;
            if (!awoken && gameObject.activeInHierarchy)
            {
                awoken = true;
                Send("Awake");
            }
            bool want = !destroyed && enabled && gameObject.activeInHierarchy;
            if (want && !onEnabled)
            {
                onEnabled = true;
                Send("OnEnable");
            }
            else if (!want && onEnabled)
            {
                onEnabled = false;
                Send("OnDisable");
            }
        }

        internal void Disable()
        {
            if (!onEnabled) return;
            onEnabled = false;
            Send("OnDisable");
        }

        internal void SendDestroy()
        {
            if (!awoken) return;
            awoken = false;
            Send("OnDestroy");
        }

        internal override void DestroyComponent()
        {
            Disable();
            SendDestroy();
            base.DestroyComponent();
        }

        internal object Send(string message)
        {
            MethodInfo m = FrameDriver.FindMethod(GetType(), message);
            return m == null ? null : FrameDriver.Call(this, m, null);
        }

        // Runs the first step at once, the rest in the frames that follow.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // There is no StopCoroutine or StopAllCoroutines in this stub, unlike Unity, where a
            // started coroutine can also be stopped through the behaviour.
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            FrameDriver.coroutines.Add(co);
            co.Advance();
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = FrameDriver.FindMethod(GetType(), methodName);
            if (m == null)
            {
                Console.Error.WriteLine("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return FrameDriver.Call(this, m, null) is IEnumerator e ? StartCoroutine(e) : null;
        }

        public void Invoke(string methodName, float time) => FrameDriver.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => FrameDriver.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => FrameDriver.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => FrameDriver.CancelInvokes(this, methodName);
        public bool IsInvoking(string methodName) => FrameDriver.IsInvoking(this, methodName);
    }
}

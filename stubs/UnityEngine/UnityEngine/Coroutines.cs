// Stand-in for the engine's coroutine scheduler and yield instructions: coroutines are stepped
// once a frame by the stand-in's loop and wait on time, on frames, on other coroutines and on
// asynchronous operations; nested enumerators run inside their parent.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_until = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        readonly float waitTime;

        public override bool keepWaiting
        {
            get
            {
                if (m_until < 0f)
                    m_until = Time.unscaledTime + waitTime;
                if (Time.unscaledTime < m_until)
                    return true;
                m_until = -1f;
                return false;
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_root;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_waitingOn;
        internal float m_resumeAt;
        internal bool m_done;
        internal int m_yieldFrame;

        internal Coroutine()
        {
        }
    }

    internal enum CoroutinePhase
    {
        Fixed,
        Update,
        EndOfFrame
    }

    internal static class CoroutineRunner
    {
        static readonly List<Coroutine> s_running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner?.name}' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_owner = owner, m_root = routine };
            co.m_stack.Push(routine);
            s_running.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.m_waitingOn = null;
            while (!co.m_done)
            {
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.m_owner);
                    Finish(co);
                    return;
                }
                if (co.m_done)
                    return;
                if (!more)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    co.m_stack.Push(nested);
                    continue;
                }
                if (current is CustomYieldInstruction custom)
                {
                    if (!custom.keepWaiting)
                        continue;
                }
                else if (current is WaitForSeconds wait)
                {
                    co.m_resumeAt = Time.time + wait.m_Seconds;
                }
                co.m_waitingOn = current ?? co;
                co.m_yieldFrame = Time.frameCount;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            co.m_stack.Clear();
        }

        static bool Ready(Coroutine co, CoroutinePhase phase)
        {
            object w = co.m_waitingOn;
            switch (w)
            {
                case WaitForEndOfFrame _:
                    return phase == CoroutinePhase.EndOfFrame;
                case WaitForFixedUpdate _:
                    return phase == CoroutinePhase.Fixed;
            }
            if (phase != CoroutinePhase.Update || co.m_yieldFrame == Time.frameCount)
                return false;
            switch (w)
            {
                case WaitForSeconds _:
                    return Time.time >= co.m_resumeAt;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                case Coroutine other when other != co:
                    return other.m_done;
                case AsyncOperation op:
                    return op.isDone;
            }
            return true;
        }

        internal static void Step(CoroutinePhase phase)
        {
            Coroutine[] snapshot = s_running.ToArray();
            foreach (Coroutine co in snapshot)
            {
                if (co.m_done)
                    continue;
                if (!co.m_owner)
                {
                    Finish(co);
                    continue;
                }
                if (Ready(co, phase))
                    Advance(co);
            }
            s_running.RemoveAll(c => c.m_done);
        }

        internal static void Stop(Coroutine co)
        {
            Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_running)
                if (ReferenceEquals(co.m_owner, owner))
                    Finish(co);
        }
    }
}

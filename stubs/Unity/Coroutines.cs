/*
 * Stand-in for Unity's coroutines and yield instructions. A coroutine runs at once up to its first
 * yield, then resumes in the stage its yield asks for: null and WaitForSeconds after Update (the
 * next frame at the earliest), WaitForEndOfFrame at the end
 * of the frame. A yielded IEnumerator (WaitUntil, WaitForSecondsRealtime, WWW, any nested routine) runs inside
 * the coroutine; a yielded Coroutine or AsyncOperation is waited for. A coroutine stops when its
 * behaviour's object is deactivated or destroyed, or by StopCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double m_waitUntil = -1;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_waitUntil < 0)
                    m_waitUntil = Time.s_realtime + waitTime;
                if (Time.s_realtime + 1e-6 < m_waitUntil)
                    return true;
                m_waitUntil = -1;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_predicate(); }
        }
    }

    /// <summary>
    /// Unlike Unity's AsyncOperation, this one has no progress, priority or allowSceneActivation,
    /// so a caller sees only isDone and completed.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        private volatile bool m_isDone;
        private bool m_fired;
        private Action<AsyncOperation> m_completed;

        public bool isDone
        {
            get { return m_isDone; }
        }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_fired)
                    value(this);
                else
                    m_completed += value;
            }
            remove { m_completed -= value; }
        }

        /// <summary>Marks the operation done; may be called from any thread, the completed event comes in the next frame.</summary>
        internal void SetDone()
        {
            m_isDone = true;
        }

        internal void Begin()
        {
            Engine.Track(this);
        }

        internal void FireCompleted()
        {
            if (m_fired)
                return;
            m_fired = true;
            m_completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_waitFor;
        internal double m_resumeAt;
        internal int m_yieldFrame;
        internal Engine.Stage m_yieldStage;
        internal bool m_done;
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> s_running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { m_owner = owner, m_routine = routine };
            coroutine.m_stack.Push(routine);
            s_running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in s_running.Where(c => c.m_owner == (object)owner && which(c)).ToList())
                Finish(c);
        }

        internal static void Clear()
        {
            s_running.Clear();
        }

        private static void Finish(Coroutine c)
        {
            c.m_done = true;
            s_running.Remove(c);
        }

        private static void Step(Coroutine c)
        {
            while (!c.m_done)
            {
                IEnumerator top = c.m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.m_done)
                    return;
                if (!more)
                {
                    c.m_stack.Pop();
                    if (c.m_stack.Count == 0)
                        Finish(c);
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    c.m_stack.Push(nested);
                    continue;
                }
                c.m_waitFor = yielded;
                c.m_yieldFrame = Time.frameCount;
                c.m_yieldStage = Engine.s_stage;
                if (yielded is WaitForSeconds wait)
                    c.m_resumeAt = Time.s_time + wait.m_Seconds;
                return;
            }
        }

        private static bool Ready(Coroutine c, Engine.Stage stage)
        {
            bool laterFrame = Time.frameCount > c.m_yieldFrame;
            switch (c.m_waitFor)
            {
                case WaitForEndOfFrame _:
                    return stage == Engine.Stage.EndOfFrame && (laterFrame || c.m_yieldStage < Engine.Stage.EndOfFrame);
                case WaitForSeconds _:
                    return stage == Engine.Stage.Update && laterFrame && Time.s_time + 1e-5 >= c.m_resumeAt;
                case Coroutine other:
                    return stage == Engine.Stage.Update && other.m_done;
                case AsyncOperation operation:
                    return stage == Engine.Stage.Update && operation.isDone;
                default:
                    return stage == Engine.Stage.Update && laterFrame;
            }
        }

        internal static void Resume(Engine.Stage stage)
        {
            foreach (Coroutine c in s_running.ToList())
            {
                if (c.m_done || c.m_owner.m_destroyed || !c.m_owner.gameObject.activeInHierarchy)
                    continue;
                if (Ready(c, stage))
                    Step(c);
            }
        }
    }
}

// Plain stand-in for part of the Unity engine, written for this project: coroutines, their yield
// instructions, and MonoBehaviour.Invoke's pending calls. UnityHost.Step resumes them each frame.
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
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>A running routine; yielding it waits for its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal class Invocation
        {
            internal MonoBehaviour m_Owner;
            internal string m_Method;
            internal double m_Time;
        }

        internal static readonly List<Coroutine> s_All = new List<Coroutine>();
        internal static readonly List<Invocation> s_Invokes = new List<Invocation>();

        private MonoBehaviour m_Owner;
        private IEnumerator m_Routine;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Wait;
        private double m_WaitTime;
        private int m_WaitFrame;
        private Coroutine m_Waiter;
        private bool m_Done;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                UnityHost.Trace("error: Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine };
            co.m_Stack.Push(routine);
            s_All.Add(co);
            co.Advance();
            return co;
        }

        /// <summary>Stops the owner's routine (all of them when routine is null).</summary>
        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_All)
            {
                if (ReferenceEquals(co.m_Owner, owner) && (routine == null || ReferenceEquals(co.m_Routine, routine)))
                {
                    co.m_Done = true;
                }
            }
        }

        /// <summary>Runs the routine (and the routines it yields directly) up to the next wait.</summary>
        private void Advance()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    UnityHost.ReportException(e);
                    more = false;
                    m_Stack.Clear();
                    m_Stack.Push(top);
                }
                if (m_Done)
                {
                    return;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        m_Done = true;
                        if (m_Waiter != null && !m_Waiter.m_Done)
                        {
                            m_Waiter.m_Wait = null;
                            m_Waiter.Advance();
                        }
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    m_Stack.Push((IEnumerator)y);
                    continue;
                }
                Coroutine other = y as Coroutine;
                if (other != null && other.m_Done)
                {
                    continue;
                }
                m_Wait = y is AsyncOperation || other != null ? y : null;
                m_WaitFrame = Time.frameCount + 1;
                m_WaitTime = y is WaitForSeconds ? Time.s_Time + ((WaitForSeconds)y).m_Seconds : 0;
                if (other != null)
                {
                    other.m_Waiter = this;
                }
                return;
            }
        }

        /// <summary>The frame's turn: resumes what is due, then fires the due Invokes.</summary>
        internal static void RunFrame()
        {
            foreach (Coroutine co in s_All.ToArray())
            {
                if (co.m_Done || co.m_Wait is Coroutine || Time.frameCount < co.m_WaitFrame || Time.s_Time < co.m_WaitTime
                    || (co.m_Wait is AsyncOperation && !((AsyncOperation)co.m_Wait).isDone))
                {
                    continue;
                }
                co.Advance();
            }
            s_All.RemoveAll(c => c.m_Done);
            foreach (Invocation i in s_Invokes.ToArray())
            {
                if (i.m_Time <= Time.s_Time && s_Invokes.Remove(i) && i.m_Owner != null)
                {
                    UnityHost.Call(i.m_Owner, i.m_Method);
                }
            }
        }
    }
}

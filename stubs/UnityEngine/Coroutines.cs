// Stand-in for Unity's engine (headless): coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    /// <summary>A running coroutine; also the scheduler that resumes them each frame.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { NextFrame, Seconds, EndOfFrame, Custom, Other }

        static readonly List<Coroutine> s_All = new List<Coroutine>();
        const int MaxStepsPerResume = 1000000;

        internal readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        Wait m_Wait;
        double m_ResumeTime;
        int m_YieldFrame;
        long m_YieldStamp;
        static long s_Stamp;
        CustomYieldInstruction m_Custom;
        Coroutine m_Other;
        bool m_Running;

        Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            s_All.Add(c);
            c.Step();
            return c;
        }

        internal void Stop()
        {
            m_Done = true;
            m_Stack.Clear();
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_All.ToArray())
                if ((object)c.m_Owner == owner) c.Stop();
        }

        internal static void Clear() => s_All.Clear();

        /// <summary>Runs the coroutine until it yields something that waits, or ends.</summary>
        void Step()
        {
            if (m_Running) return;
            m_Running = true;
            try
            {
                for (int steps = 0; !m_Done; steps++)
                {
                    if (steps > MaxStepsPerResume)
                    {
                        Debug.LogError($"Coroutine on '{m_Owner.name}' did not yield a wait after {MaxStepsPerResume} steps; resuming it next frame.");
                        SetWait(Wait.NextFrame);
                        return;
                    }
                    IEnumerator top = m_Stack.Peek();
                    bool moved;
                    try
                    {
                        moved = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Stop();
                        Engine.ReportException(e);
                        break;
                    }
                    if (m_Done) break;
                    if (!moved)
                    {
                        m_Stack.Pop();
                        if (m_Stack.Count == 0) { m_Done = true; break; }
                        continue;
                    }
                    object y = top.Current;
                    switch (y)
                    {
                        case null:
                            SetWait(Wait.NextFrame);
                            return;
                        case WaitForSeconds w:
                            SetWait(Wait.Seconds);
                            m_ResumeTime = Time.s_Time + w.m_Seconds;
                            return;
                        case WaitForEndOfFrame _:
                            SetWait(Wait.EndOfFrame);
                            return;
                        case Coroutine other:
                            if (other.m_Done) continue;
                            SetWait(Wait.Other);
                            m_Other = other;
                            return;
                        case CustomYieldInstruction cy:
                            bool keep;
                            try { keep = cy.keepWaiting; }
                            catch (Exception e) { Stop(); Engine.ReportException(e); return; }
                            if (!keep) continue;
                            SetWait(Wait.Custom);
                            m_Custom = cy;
                            return;
                        case IEnumerator nested:
                            m_Stack.Push(nested);
                            continue;
                        case AsyncOperation _:
                            // Yielding an AsyncOperation resumes the routine at once in the same
                            // step, whereas Unity waits until the operation is done.
                            continue;
                        default:
                            SetWait(Wait.NextFrame);
                            return;
                    }
                }
            }
            finally
            {
                m_Running = false;
            }
            if (m_Done) OnFinished();
        }

        void SetWait(Wait w)
        {
            m_Wait = w;
            m_YieldFrame = Engine.s_FrameIndex;
            m_YieldStamp = s_Stamp;
            m_Custom = null;
            m_Other = null;
        }

        void OnFinished()
        {
            // Parents waiting on this coroutine resume at once.
            foreach (Coroutine c in s_All.ToArray())
                if (!c.m_Done && c.m_Wait == Wait.Other && c.m_Other == this && !c.m_Running) c.Step();
        }

        /// <summary>Resumes coroutines waiting on null, WaitForSeconds, custom instructions (after Update).</summary>
        internal static void RunUpdatePhase()
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done || c.m_Running || c.m_YieldFrame >= Engine.s_FrameIndex) continue;
                if (c.m_Owner.m_Destroyed) { c.Stop(); continue; }
                switch (c.m_Wait)
                {
                    case Wait.NextFrame:
                        c.Step();
                        break;
                    case Wait.Seconds:
                        if (Time.s_Time >= c.m_ResumeTime - 1e-5) c.Step();
                        break;
                    case Wait.Custom:
                        bool keep;
                        try { keep = c.m_Custom.keepWaiting; }
                        catch (Exception e) { c.Stop(); Engine.ReportException(e); break; }
                        if (!keep) c.Step();
                        break;
                    case Wait.Other:
                        if (c.m_Other.m_Done) c.Step();
                        break;
                }
            }
            s_All.RemoveAll(c => c.m_Done);
        }

        /// <summary>Resumes coroutines waiting on WaitForEndOfFrame.</summary>
        internal static void RunEndOfFramePhase()
        {
            long stamp = ++s_Stamp;
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done || c.m_Running) continue;
                if (c.m_Owner.m_Destroyed) { c.Stop(); continue; }
                if (c.m_Wait == Wait.EndOfFrame && c.m_YieldStamp < stamp) c.Step();
            }
            s_All.RemoveAll(c => c.m_Done);
        }
    }
}

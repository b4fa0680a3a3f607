// Stand-in for the Unity engine: Coroutine and the yield instructions (WaitForSeconds in scaled time,
// WaitUntil, nested IEnumerator, waiting on another Coroutine).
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
        internal readonly float vSeconds;
        public WaitForSeconds(float parSeconds) { vSeconds = parSeconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float vSeconds;
        public WaitForSecondsRealtime(float parSeconds) { vSeconds = parSeconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> vPredicate;
        public WaitUntil(Func<bool> parPredicate) { vPredicate = parPredicate; }
    }

    public sealed class WaitWhile : YieldInstruction
    {
        internal readonly Func<bool> vPredicate;
        public WaitWhile(Func<bool> parPredicate) { vPredicate = parPredicate; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour vOwner;
        internal readonly IEnumerator vRoot;
        private readonly Stack<IEnumerator> vStack = new Stack<IEnumerator>();
        private object vWait;
        private double vResumeAt;
        private int vYieldFrame;
        internal bool vDone;

        internal Coroutine(MonoBehaviour parOwner, IEnumerator parRoutine)
        {
            vOwner = parOwner;
            vRoot = parRoutine;
            vStack.Push(parRoutine);
        }

        internal void Stop()
        {
            vDone = true;
            vStack.Clear();
            vOwner.vCoroutines.Remove(this);
        }

        private bool IsWaiting()
        {
            if (vWait == null)
            {
                return false;
            }
            if (vWait is WaitForSeconds)
            {
                return Time.vTime + 1e-6 < vResumeAt;
            }
            if (vWait is WaitForSecondsRealtime)
            {
                return Time.vRealTime + 1e-6 < vResumeAt;
            }
            if (vWait is WaitUntil)
            {
                return !((WaitUntil)vWait).vPredicate();
            }
            if (vWait is WaitWhile)
            {
                return ((WaitWhile)vWait).vPredicate();
            }
            if (vWait is Coroutine)
            {
                return !((Coroutine)vWait).vDone;
            }
            return false;
        }

        // Advances the routine; every yield waits at least until the next frame, except a nested
        // IEnumerator, which runs at once.
        internal void Step(bool parFirst)
        {
            if (vDone || (!parFirst && (vYieldFrame >= Time.frameCount || IsWaiting())))
            {
                return;
            }
            vWait = null;
            while (!vDone && vStack.Count > 0)
            {
                IEnumerator locTop = vStack.Peek();
                bool locHasNext;
                try
                {
                    locHasNext = locTop.MoveNext();
                }
                catch (Exception locException)
                {
                    Engine.LogException(locException);
                    Stop();
                    return;
                }
                if (vDone)
                {
                    return;
                }
                if (!locHasNext)
                {
                    vStack.Pop();
                    continue;
                }
                object locCurrent = locTop.Current;
                if (locCurrent is IEnumerator)
                {
                    vStack.Push((IEnumerator)locCurrent);
                    continue;
                }
                vWait = locCurrent;
                vYieldFrame = Time.frameCount;
                if (locCurrent is WaitForSeconds)
                {
                    vResumeAt = Time.vTime + ((WaitForSeconds)locCurrent).vSeconds;
                }
                else if (locCurrent is WaitForSecondsRealtime)
                {
                    vResumeAt = Time.vRealTime + ((WaitForSecondsRealtime)locCurrent).vSeconds;
                }
                return;
            }
            if (!vDone)
            {
                Stop();
            }
        }
    }
}

// Stand-in for the Unity engine: Coroutine and the yield instructions (WaitForSeconds in scaled time,
// WaitUntil, nested IEnumerator).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A yielded Coroutine resumes on the next frame here, as does any value other than
    /// WaitForSeconds, WaitUntil or an IEnumerator, whereas Unity waits for a yielded Coroutine to
    /// finish.
    /// </summary>
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float vSeconds;
        public WaitForSeconds(float parSeconds) { vSeconds = parSeconds; }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> vPredicate;
        public WaitUntil(Func<bool> parPredicate) { vPredicate = parPredicate; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour vOwner;
        private readonly Stack<IEnumerator> vStack = new Stack<IEnumerator>();
        private object vWait;
        private double vResumeAt;
        private int vYieldFrame;
        private bool vDone;

        internal Coroutine(MonoBehaviour parOwner, IEnumerator parRoutine)
        {
            vOwner = parOwner;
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
            if (vWait is WaitUntil)
            {
                return !((WaitUntil)vWait).vPredicate();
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
                return;
            }
            if (!vDone)
            {
                Stop();
            }
        }
    }
}

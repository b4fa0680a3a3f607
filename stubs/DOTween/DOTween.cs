// Stand-in for DOTween (DG.Tweening): Sequence (AppendInterval, AppendCallback, Join, Kill), Tweener
// (From) and AudioSource.DOFade, timed by the engine frame loop (EngineHost.OnTweenUpdate).
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        // Absorbs float drift of the summed frame times, so a 1 s tween ends on the 60th frame.
        internal const float Epsilon = 1e-4f;

        internal bool vKilled;
        internal bool vComplete;
        internal bool vNested;
        private float vElapsed;

        internal abstract float Duration { get; }

        // Brings the tween to parTime seconds after its start.
        internal abstract void Goto(float parTime);

        internal void Advance(float parDeltaTime)
        {
            vElapsed += parDeltaTime;
            Goto(vElapsed);
        }

        // A killed tween stops where it is, or first jumps to its end when parComplete is true.
        public void Kill(bool parComplete = false)
        {
            if (parComplete && !vKilled && !vComplete)
            {
                Goto(Duration);
            }
            vKilled = true;
        }
    }

    public class Tweener : Tween
    {
        private readonly Object vTarget;
        private readonly System.Func<float> vGetter;
        private readonly System.Action<float> vSetter;
        private readonly float vDuration;
        private float vStart;
        private float vEnd;
        private bool vStarted;

        internal Tweener(Object parTarget, System.Func<float> parGetter, System.Action<float> parSetter, float parEndValue, float parDuration)
        {
            vTarget = parTarget;
            vGetter = parGetter;
            vSetter = parSetter;
            vEnd = parEndValue;
            vDuration = parDuration;
        }

        internal override float Duration { get { return vDuration; } }

        // Goes from the end value to the current one instead; the target jumps to the end value now.
        public Tweener From()
        {
            vStart = vEnd;
            vEnd = vGetter();
            vStarted = true;
            vSetter(vStart);
            return this;
        }

        internal override void Goto(float parTime)
        {
            // A destroyed target kills its tween, as in DOTween's safe mode.
            if (vTarget == null)
            {
                vKilled = true;
                return;
            }
            if (!vStarted)
            {
                vStart = vGetter();
                vStarted = true;
            }
            float locX = parTime >= vDuration - Epsilon ? 1f : parTime / vDuration;
            // DOTween's default ease, OutQuad.
            vSetter(vStart + (vEnd - vStart) * (1f - (1f - locX) * (1f - locX)));
            vComplete = locX >= 1f;
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<float> vStarts = new List<float>();
        // Each item is a Tween or a TweenCallback; a callback fires once.
        private readonly List<object> vItems = new List<object>();
        private float vDuration;
        private float vLastStart;

        internal override float Duration { get { return vDuration; } }

        public Sequence AppendInterval(float parInterval)
        {
            vLastStart = vDuration;
            vDuration += Mathf.Max(0f, parInterval);
            return this;
        }

        public Sequence AppendCallback(TweenCallback parCallback)
        {
            vLastStart = vDuration;
            vStarts.Add(vDuration);
            vItems.Add(parCallback);
            return this;
        }

        // Runs parTween from where the last interval or callback was appended (0 when none was).
        public Sequence Join(Tween parTween)
        {
            parTween.vNested = true;
            vStarts.Add(vLastStart);
            vItems.Add(parTween);
            vDuration = Mathf.Max(vDuration, vLastStart + parTween.Duration);
            return this;
        }

        internal override void Goto(float parTime)
        {
            for (int i = 0; i < vItems.Count && !vKilled; i++)
            {
                if (parTime + Epsilon < vStarts[i])
                {
                    continue;
                }
                Tween locTween = vItems[i] as Tween;
                if (locTween == null)
                {
                    TweenCallback locCallback = (TweenCallback)vItems[i];
                    vItems[i] = null;
                    if (locCallback != null)
                    {
                        try
                        {
                            locCallback();
                        }
                        catch (System.Exception locException)
                        {
                            Engine.LogException(locException);
                        }
                    }
                }
                else if (!locTween.vKilled && !locTween.vComplete)
                {
                    locTween.Goto(parTime - vStarts[i]);
                }
            }
            vComplete = parTime >= vDuration - Epsilon;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> vActive = new List<Tween>();

        static DOTween()
        {
            EngineHost.OnTweenUpdate += Update;
            EngineHost.OnReset += vActive.Clear;
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        internal static T Add<T>(T parTween) where T : Tween
        {
            vActive.Add(parTween);
            return parTween;
        }

        // Tweens created during this update start on the next one; nested tweens run in their sequence.
        private static void Update(float parDeltaTime)
        {
            foreach (Tween locTween in vActive.ToArray())
            {
                if (!locTween.vKilled && !locTween.vNested && !locTween.vComplete)
                {
                    locTween.Advance(parDeltaTime);
                }
            }
            vActive.RemoveAll(locTween => locTween.vKilled || locTween.vNested || locTween.vComplete);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this AudioSource parTarget, float parEndValue, float parDuration)
        {
            return DOTween.Add(new Tweener(parTarget, () => parTarget.volume, locValue => parTarget.volume = locValue, parEndValue, parDuration));
        }
    }
}

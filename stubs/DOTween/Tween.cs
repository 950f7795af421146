// Stand-in for DOTween (DG.Tweening): the tween types and the runner that advances them on the engine frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal bool autoKill = true;
        internal TweenCallback onComplete;
        internal bool killed;
        private bool started;
        private bool completed;
        private double elapsed;

        public void Kill(bool complete = false)
        {
            if (killed)
            {
                return;
            }
            killed = true;
            if (complete && !completed)
            {
                Finish();
            }
        }

        // Reads the start value from the getter.
        internal abstract void Begin();

        // Sets the value at an unclamped position: 0 = start, 1 = end, 2 = end + (end - start), ...
        internal abstract void Apply(float position);

        internal void Advance(float deltaTime)
        {
            if (killed || completed)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            elapsed += deltaTime;
            if (duration <= 0f || (loops > 0 && elapsed >= (double)duration * loops - 1e-5))
            {
                if (autoKill)
                {
                    killed = true;
                }
                Finish();
                return;
            }
            long loop = (long)Math.Floor(elapsed / duration);
            float frac = (float)((elapsed - loop * (double)duration) / duration);
            if (loopType == LoopType.Yoyo)
            {
                Apply(loop % 2 == 1 ? 1f - frac : frac);
            }
            else if (loopType == LoopType.Incremental)
            {
                Apply(loop + frac);
            }
            else
            {
                Apply(frac);
            }
        }

        private void Finish()
        {
            if (!started)
            {
                started = true;
                Begin();
            }
            int count = loops > 0 ? loops : 1;
            if (loopType == LoopType.Yoyo)
            {
                Apply(count % 2 == 0 ? 0f : 1f);
            }
            else if (loopType == LoopType.Incremental)
            {
                Apply(count);
            }
            else
            {
                Apply(1f);
            }
            completed = true;
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly T endValue;
        private readonly Func<T, T, float, T> lerp;
        private T startValue;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            TweenRunner.Add(this);
        }

        internal override void Begin()
        {
            startValue = getter();
        }

        internal override void Apply(float position)
        {
            setter(lerp(startValue, endValue, position));
        }
    }

    // Lives on the "[DOTween]" GameObject; its Update advances every live tween.
    internal sealed class TweenRunner : MonoBehaviour
    {
        private static readonly List<Tween> live = new List<Tween>();
        private static TweenRunner instance;

        internal static void Add(Tween tween)
        {
            live.Add(tween);
            if (instance == null)
            {
                // Unlike DOTween's own object, this one is not kept with DontDestroyOnLoad, so a
                // scene load destroys it and tweens stop advancing until the next Add makes
                // another.
                instance = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            }
        }

        private void Update()
        {
            Tween[] snapshot = live.ToArray();
            foreach (Tween tween in snapshot)
            {
                tween.Advance(Time.deltaTime);
            }
            live.RemoveAll(t => t.killed);
        }
    }
}
